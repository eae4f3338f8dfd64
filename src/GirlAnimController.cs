/*
 * The girl's wind-grab state as properties, plus named Animator float reads and bool writes on the
 * same object.
 */
using UnityEngine;

public class GirlAnimController : AnimController
{
	public Transform WindGrabObject { get; set; }
	public bool WindGrabSpun { get; set; }
	public bool InWindCoverPosition { get; set; }

	public float GetAnimFloat(string name)
	{
		return GetComponent<Animator>().GetFloat(name);
	}

	public void SetAnimFlag(string name, bool value)
	{
		GetComponent<Animator>().SetBool(name, value);
	}
}
