// Stand-in for NGUI's UILabel and UISprite: widgets that only hold what they show.
using UnityEngine;

public class UILabel : MonoBehaviour
{
    public string text = "";
}

public class UISprite : MonoBehaviour
{
    public string spriteName = "";
    public Color color = Color.white;
}
