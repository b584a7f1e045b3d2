using UnityEngine;

/// <summary>
/// Turns to face its target every frame; CrossHair sets the target.
/// </summary>
public class MyLookAtTarget : MonoBehaviour {

	public Transform target;

	void Update () {
		if (target != null) {
			transform.LookAt(target.position);
		}
	}
}
