/*
 * Rounds to a number of decimals, e.g. Round(3.14159f, 2) gives 3.14.
 */
using UnityEngine;

public class SAMath
{
	public static float Round(float value, int digit)
	{
		float rate = Mathf.Pow(10, digit);
		return Mathf.Round(value * rate) / rate;
	}
}
