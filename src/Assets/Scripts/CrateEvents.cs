/*
 * Reacts once per crate to a hit from anything not tagged Floor; floor contacts play a bump sound
 * instead.
 */
using UnityEngine;

public class CrateEvents : MonoBehaviour {
	Animator animator;
	public PhysicMaterial slipperyMaterial;
	public bool realMode = false;
	bool attacked = false;
	
	void OnCollisionEnter(Collision c) {
		if (c.gameObject.tag != "Floor")
		{
			// In fake mode any hit turns off the large child collider, swaps in the slippery
			// material and pushes the crate up; in real mode only WeaponRound hits start the break
			// animation.
			if (realMode == false)
			{
				if (attacked == false)
				{
					attacked = true;
					transform.FindChild("LargeCollider").gameObject.collider.enabled = false;
					collider.material = slipperyMaterial;
					rigidbody.AddForce(new Vector3(0, 200, 0));
				}
			}
			if (realMode == true)
			{
				if (c.gameObject.tag == "WeaponRound")
				{
					if (attacked == false)
					{
						animator.state = Animator.StateID.eCrateBreak;
						attacked = true;
						transform.FindChild("LargeCollider").gameObject.collider.enabled = false;
					}
				}
			}
		}
		else
			GameAudio._.Bump();
	}
	void Start () {
		animator = GetComponent<Animator>();
	}
}
