/*
 * Pulls the body back toward its starting horizontal position each physics step, easing rotation
 * back meanwhile, and plays a sound while it moves fast.
 */
using UnityEngine;

[RequireComponent(typeof(Collider)) ]

public class SelfRighting : MonoBehaviour {

	Vector3 startPos;
	Quaternion startRot;
	
	void Start () {
		startPos = transform.position;
		startRot = rigidbody.rotation;
	}
	
	void FixedUpdate () {

		Vector3 toStart = startPos - transform.position;
		// Height is ignored, so gravity still acts freely.
		toStart.y = 0;
		
		if (toStart.magnitude>0.01f) {
			rigidbody.AddForce(toStart * 1000);
			transform.rotation = Quaternion.Slerp(transform.rotation, startRot, 0.1f);
		}
		
		Debug.DrawLine(startPos, transform.position);
		
		if (rigidbody.velocity.magnitude>1f)
			GameAudio._.BookcaseMove();
	
	}
}
