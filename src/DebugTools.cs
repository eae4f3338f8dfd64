/*
 * A failed assertion only logs an error, and execution carries on.
 */
using UnityEngine;

public class DebugTools
{
	public static void Assert(bool condition)
	{
		if (!condition)
		{
			Debug.LogError("Assertion failed");
		}
	}
}
