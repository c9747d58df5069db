using UnityEngine;

public class EaseMaster : MonoBehaviour {

	public bool reverse = false;

	public float lifeTime;		// how long until you ease out
	public float easeOutTime;
	
	
	float startTime;
	
	// Use this for initialization
	void Start () {
		startTime = Time.time;
	}
	
	void OnDestroy() {
	}
	
	void Update () {
		if (Time.time - startTime > lifeTime) {
			reverse = true;
			// ease out lifetime is equal to ease speed
			Destroy(gameObject, easeOutTime);
			
		}
	}
}
