/*
 * A serializable record of one animation's settings; Level.Sheet fills material, frame count,
 * rate, one-shot flag and end state, and Level.Character adds syncMotion, feetSync and speed.
 */
using UnityEngine;
using System;

// One entry of Animator.animations: a sprite sheet and how it plays.
[Serializable]
public class Anim
{
	public Material mat;
	public int columns;
	public int rows;
	public int numFrames;
	public int loopStart;
	public int loopFrames;
	public float speed;
	public bool syncMotion;
	public float feetSync;
	public float rate;
	public bool oneShot;
	public Animator.StateID endSwitchState = Animator.StateID.eVoid;
	public float maxTime;
	public GameObject particles;
	public GameObject particlesInstance;
	public Vector3 particlesOffset;
	public Vector3 offset;
	public float scale;
}
