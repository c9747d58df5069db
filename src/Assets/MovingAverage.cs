/*
 * Exponential moving averages of Vector3 and float: each Next blends the new value into the stored
 * average at weight 1/steps, and Get returns that average.
 */
using UnityEngine;
using System;

[Serializable]
public class MovingAverage_Vector3 
{
	public Vector3 average = new Vector3(0, 0, 0);
	public int steps = 10;
	
	public Vector3 Next(Vector3 value)
	{
		return average = ((average * (float)(steps-1)) + value) / (float)steps;
	}
	
	public Vector3 Get()
	{
		return average;
	}
};

[Serializable]
public class MovingAverage_float 
{
	public float average = 0;
	public int steps = 10;
	
	public float Next(float value)
	{
		// With steps 10 and average 0, Next(10) gives 1.
		return average = ((average * (float)(steps-1)) + value) / (float)steps;
	}
	
	public float Get()
	{
		return average;
	}
};
