/*
 * Event data for a cover change: the cover object and two flags, wind grab and entering, fixed at
 * construction.
 */
using UnityEngine;

public class WindCoverArgs : System.EventArgs
{
	public WindCoverArgs(GameObject coverObject, bool isWindGrab, bool isEntering)
	{
		CoverObject = coverObject;
		IsWindGrab = isWindGrab;
		IsEntering = isEntering;
	}

	public GameObject CoverObject { get; private set; }
	public bool IsWindGrab { get; private set; }
	public bool IsEntering { get; private set; }
}
