/*
 * Maps an input range to an output range through a configurable curve. The input is clamped into
 * min..max and normalized to -1..1, optionally skewed by insplit, bent symmetrically by k, and
 * optionally skewed by outsplit. It is then scaled into outmin..outmax, reversed when flip is set.
 * The instance f records its last input and output, raw and normalized, in the test fields.
 */
using UnityEngine;
using System;

[Serializable]
public class NTSF
{
    public float min = -1;
    public float max =  1;
    public float k   =  5;
    public float outmin= -1;
    public float outmax= 1;
	public float insplit=0;
	public float outsplit=0;
	public bool flip;
	
	public float testInput;
	public float testOutput;
	public float testInputN;
	public float testOutputN;
	
	public bool bypass;
	
	public NTSF(float _min, float _max, float _k, float _outmin, float _outmax, float _insplit, float _outsplit, bool _flip)
	{
	    min = _min;
    	max = _max;
    	k = _k;
    	outmin= _outmin;
    	outmax= _outmax;
		insplit=_insplit;
		outsplit=_outsplit;
		flip = _flip;
	}
	
	public static float f(float x, float min, float max, float k,
	 float outmin, float outmax, float insplit, float outsplit, bool flip)
	{
		float ked = 1.0f / k;
		if (ked < 0)
			ked--;
		
		float ins = 1.0f / insplit;
		if (ins < 0)
			ins--;
			
		float os = 1.0f / outsplit;
		if (os < 0)
			os--;
		
		// For example, with min -1 and max 1, x 0 gives r 0.5, which becomes 0 on the -1..1 scale.
		float r = Mathf.Clamp01((x - min) / (max - min));
		
		if (insplit != 0)
			r = 2.0f * r * ins / (1.0f - r + ins) - 1.0f;
		else
			r = 2.0f * r - 1.0f;
		
		  
		if (k != 0)
		{
			if (r > 0)
				r = r * ked / (1.0f - r + ked); // half sigmoid 1
			else
				// mirrored version for negatives
				r = -( -r * ked / (1.0f - -r + ked));
			
		}
		
		if (outsplit != 0)
		{
			r = r / 2.0f + 0.5f;
			r = 2.0f * r * os / (1.0f - r + os) - 1.0f;
		}
		if(!flip)
			return outmin + ((r / 2.0f + 0.5f) * (outmax - outmin));
		else
			return outmin + ((-r / 2.0f + 0.5f) * (outmax - outmin));
	}
	
	public float f(float x)
	{
		// Bypass skips clamping and the curve and maps linearly, so inputs outside min..max
		// extrapolate.
		if (bypass)
			return ((x - min) / (max - min)) * (outmax - outmin) + outmin; 
	
		testInput = x;
		testInputN = Mathf.Clamp(2.0f * (x - min) / (max - min) - 1.0f, -1.0f, 1.0f);
		testOutput = f(x, min, max, k, outmin, outmax, insplit, outsplit, flip);
		testOutputN = 2.0f * (testOutput - outmin) / (outmax - outmin) - 1.0f;
		return testOutput;
	}
};
