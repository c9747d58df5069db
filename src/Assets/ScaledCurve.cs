/*
 * Holds an AnimationCurve, linear from 0 to 1 by default, with a scale.
 */
using UnityEngine;
using System;

[Serializable]
public class ScaledCurve {
	public float scale = 1.0f;
	public AnimationCurve curve = AnimationCurve.Linear(0.0f, 0.0f, 1.0f, 1.0f);
}
