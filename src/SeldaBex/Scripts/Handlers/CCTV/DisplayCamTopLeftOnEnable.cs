/*
 * Fills this object's UILabel with the current level's CutsceneTopLeftText each time the object is
 * enabled; Awake caches the label first.
 */
using UnityEngine;

public class DisplayCamTopLeftOnEnable : MonoBehaviour
{
	private UILabel SelfLabel;

	private void Awake()
	{
		SelfLabel = GetComponent<UILabel>();
	}

	private void OnEnable()
	{
		SelfLabel.text = LevelManager.Instance.LevelData[LevelManager.Instance.CurrentLevel].CutsceneTopLeftText;
	}
}
