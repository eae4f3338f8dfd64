using UnityEngine;

public class Zone : MonoBehaviour
{
	/// <summary>
	/// The zone's clock, on the zone's object or below it.
	/// </summary>
	public EnvironmentManager EnvironmentManager
	{
		get { return GetComponentInChildren<EnvironmentManager>(); }
	}
}
