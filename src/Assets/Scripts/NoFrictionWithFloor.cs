/*
 * Turns off physics contact between this collider and otherObject's collider.
 */
using UnityEngine;

public class NoFrictionWithFloor : MonoBehaviour {

    public GameObject otherObject;

	void Start () {
		Physics.IgnoreCollision(collider, otherObject.collider);
	}
}
