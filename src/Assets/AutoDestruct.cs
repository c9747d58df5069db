/*
 * Schedules its game object's destruction at Start and, when timeToStopEmission is positive, turns
 * off particle emission on each direct child once that many seconds pass.
 */
using UnityEngine;

public class AutoDestruct : MonoBehaviour {
	public float time;
	public float timeToStopEmission;
	float startTime;

	bool done = false;
	
	// Use this for initialization
	void Start () {
		Destroy(gameObject, time);
		startTime = Time.time;
	}
	
	void StopParticleEmission() {
		for (var i = 0; i < transform.childCount; i++) {
			var g = transform.GetChild(i).gameObject;
			g.particleEmitter.emit = false;
		}
	}
	
	// Update is called once per frame
	void Update () {
	
		if(!done) {
		
			if (timeToStopEmission > 0) {
				if(Time.time - startTime > timeToStopEmission) {
					StopParticleEmission();
					
					// Makes the emission stop run only once.
					done = true;
				}
			}
		}
	}
}
