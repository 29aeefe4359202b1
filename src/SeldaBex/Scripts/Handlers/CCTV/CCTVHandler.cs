/*
 * Aims this object at a point 5 units above LookAtTransform, snapping on enable and re-aiming
 * every frame.
 */
using UnityEngine;

public class CCTVHandler : MonoBehaviour
{
	public Transform LookAtTransform;

	private void OnEnable()
	{
		Quaternion LookRotation = Quaternion.LookRotation((LookAtTransform.position + Vector3.up * 5) - transform.position);
		transform.rotation = LookRotation;
	}

	private void Update()
	{
		Quaternion LookRotation = Quaternion.LookRotation((LookAtTransform.position + Vector3.up * 5) - transform.position);
		transform.rotation = LookRotation;
	}
}
