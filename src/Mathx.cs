/*
 * Small helpers: a dead zone that shifts values toward zero, and a random sign.
 */
using UnityEngine;


public static class Mathx
{
	public static float Berrier(float value, float barier)
	{
		// For example, Berrier(5, 2) returns 3 and Berrier(-1, 2) returns 0.
		if(value > barier)
			return value - barier;

		if(value < -barier)
			return value + barier;

		return 0;
	}//Berrier
	
	public static int RandomSign
	{
		get
		{
			// The int Range gives -999..999, so 999 of 1999 values return +1.
			return UnityEngine.Random.Range(-999, +1000) > 0 ? 1 : -1;
		}
	}//RandomSign
}//Mathx
