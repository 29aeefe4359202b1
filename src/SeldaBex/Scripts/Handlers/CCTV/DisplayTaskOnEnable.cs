/*
 * Writes a bold "Task:" prefix plus the current level's Task text into this UILabel each time the
 * object is enabled.
 */
using UnityEngine;

public class DisplayTaskOnEnable : MonoBehaviour
{
	private UILabel SelfLabel;

	private void Awake()
	{
		SelfLabel = GetComponent<UILabel>();
	}

	private void OnEnable()
	{
		SelfLabel.text = "[b]Task:[/b] " + LevelManager.Instance.LevelData[LevelManager.Instance.CurrentLevel].Task;
	}
}
