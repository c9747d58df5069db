using UnityEngine;

public class NoFrictionWithFloor : MonoBehaviour {

    GameObject otherObject;

	void Start () {
		Physics.IgnoreCollision(collider, otherObject.collider);
	}
}
