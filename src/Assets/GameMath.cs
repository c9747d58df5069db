/*
 * Provides curve shaping that is mirrored for negative inputs, and clamped normalisation of a
 * value into 0..1 between min and max.
 */
using UnityEngine;

public class GameMath {
	static float sigmoid1(float t, float k) {
		return (k * (0.5f*(-Mathf.Sign(k)+1)) - 1)*t /
			(k*t - 1 - k * (0.5f*(Mathf.Sign(k)+1)));
	}

	public static float NTSF(float t, float k) {
		if (t < 0)
			return -sigmoid1(-t, k);
		return sigmoid1(t, k);
	}
	
	public static float NormRange(float v, float min, float max) {
		return Mathf.Clamp01((v - min)/(max - min));
	}
}
