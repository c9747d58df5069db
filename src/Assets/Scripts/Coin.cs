/*
 * Each frame, keeps a coin inside a fixed box by clamping its position, and plays a bounce sound
 * on hard impacts.
 */
using UnityEngine;

public class Coin : MonoBehaviour {
	
	public float borderX;
	public float borderZMin;
	public float borderZMax; 
	public float borderYMax;
	
	void OnCollisionEnter(Collision c)
	{
		if (c.impactForceSum.magnitude > 20.0f)
			GameAudio._.CoinBounce();
	}	
	
	// Use this for initialization
	void Start () {
		
	}
	
	// Update is called once per frame
	void Update () {
	
		var p = transform.position;
		const float offsetX = 8.3f;
		const float offsetZ = 36.0f;
		const float width = 238;
		const float length = 148;
		// x ends up between -238+borderX and -8.3-borderX, so each border shrinks the box from its
		// side.
		p.x = Mathf.Clamp(p.x, -width+borderX, -offsetX-borderX);
		p.y = Mathf.Clamp(p.y, 0, borderYMax);
		p.z = Mathf.Clamp(p.z, -length+borderZMin, -offsetZ-borderZMax);
		transform.position = p;
		
	}
}
