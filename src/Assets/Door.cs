using UnityEngine;

public class Door : MonoBehaviour {

	public NTSF openCurve;
	public float targetAngle;
	public float timeToOpen;
	public bool open = false;
	float startTime;
	
	// Use this for initialization
	void Start () {
	}
	
	public void Open()
	{
		startTime = Time.time;
		open = true;
	}
	
	// Update is called once per frame
	void Update () {
		if (open) {
			var rot = transform.rotation.eulerAngles;
			rot.y = openCurve.f((Time.time - startTime) / timeToOpen);
			transform.rotation = Quaternion.Euler(rot);
		}
	}
}
