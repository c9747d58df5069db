/*
 * Moves an object from an offset start position to its scene position, then back out once the
 * EaseMaster on masterObject sets reverse. Each move waits its delay, then either jumps or follows
 * a curve over easeInTime or easeOutTime. Start records both end points, so the scene position is
 * always the resting place.
 */
using UnityEngine;

public class Ease : MonoBehaviour {

	public Vector3 startOffset;
	
	public float kIn = 1.0f;
	public float kOut = 1.0f;
	
	Vector3 savePos;

	public float inDelay;
	public float outDelay;
	public float easeInTime = 1.0f;
	public float easeOutTime = 1.0f;
	public bool jumpIn;
	public bool jumpOut;
	float startTime;
	
	Vector3 originalStart;

	public GameObject masterObject;
	EaseMaster master;
	
	int state;
	
	// transform from (0..1) to (0..1)
	float ntsf(float x, float k) {
		// Maps 0 to 0 and 1 to 1, and k sets the shape; with k 1 and x 0.5 it gives 0.5 / 1.5,
		// about 0.33, so the motion starts slowly.
		return k * x / (1 + k - x);
	}
	
	Vector3 sinterp(Vector3 from, Vector3 to, float x, float k) {

		float y = ntsf(x, k);
		return from + (to - from) * y;
	}
	
	// Use this for initialization
	void Start () {
		state = 0;
		startTime = Time.time;
		savePos = transform.position;
		originalStart = transform.position + startOffset;
	
		transform.position = transform.position + startOffset;
	
		master = masterObject.GetComponent<EaseMaster>();
	}
	
	// Update is called once per frame
	void Update () {
	
		switch(state) {
			
		// The first frame that sees reverse restarts the timer, so outDelay counts from the
		// reverse and not from Start.
		case 0:		// offsetted in
			
				if (master.reverse) {
					// switch to reverse state
					state = 1;
					startTime = Time.time;
				}
				if (Time.time - startTime > inDelay) {
					if (jumpIn) {
						transform.position = savePos;
					}
					else {
						// time to ease in...
						var x = Mathf.Clamp01((Time.time - startTime - inDelay) / easeInTime);
						transform.position = sinterp(originalStart, savePos, x, kIn);
					}
				}
			
				break;
			
		case 1:
			if (Time.time - startTime > outDelay) {
				if (jumpOut) {
					transform.position = originalStart;
				} else {
					var x = Mathf.Clamp01((Time.time - startTime - outDelay) / easeOutTime);
					transform.position = sinterp(savePos, originalStart, x, kOut);
				}
			}
			break;	
		}
	}
}
