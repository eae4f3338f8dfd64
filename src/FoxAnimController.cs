using UnityEngine;

public class FoxAnimController : AnimController
{
	/// <summary>
	/// Signed speed along the fox's facing direction.
	/// </summary>
	public float CurrentSpeed
	{
		get { return IsForwardDirection ? Velocity.magnitude : -Velocity.magnitude; }
	}

	public float CurrentAbsSpeed
	{
		get { return Mathf.Abs(CurrentSpeed); }
	}

	public Vector3 Velocity
	{
		get { return GetComponent<CharacterVelocity>().GetVelocity(); }
	}
}
