/*
 * Rewrites this UILabel every frame with the local date as day/month/year, and below it the time
 * in the culture's long time pattern.
 */
using UnityEngine;
using System;

public class DisplayCameraTimeInfo : MonoBehaviour
{
	private UILabel SelfLabel;

	private void Awake()
	{
		SelfLabel = GetComponent<UILabel>();
	}

	private void Update()
	{
		DateTime TheDate = DateTime.Now;
		
		SelfLabel.text = TheDate.ToString("dd/MM/yyyy") + "\n" + TheDate.ToString("T");
	}
}
