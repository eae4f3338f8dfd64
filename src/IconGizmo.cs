/*
 * Draws an editor icon at the object's position, picked from its point flags, unless drawGizmo is
 * off.
 */
using UnityEngine;

public class IconGizmo : MonoBehaviour
{
	public bool isControlPoint;
	public bool isJunctionPoint;
	public bool hasModifier;
	public bool inError;

	public bool drawGizmo = true;

	public void Reset()
	{
		isControlPoint = false;
		isJunctionPoint = false;
		hasModifier = false;
		inError = false;
	}

	public void SetInError(bool error)
	{
		inError = error;
	}

	public void DrawGizmo(bool value)
	{
		drawGizmo = value;
	}

	void OnDrawGizmos()
	{
		if (drawGizmo == false) return;

		// Error wins over every other flag. A control point draws the plain icon even if it is
		// also a junction or has a modifier, while junction or modifier points that are not
		// control points draw nothing.
		if (inError)
			Gizmos.DrawIcon(transform.position, "icons_utility_curvePoint_error.png", false);
		else if (isControlPoint)
			Gizmos.DrawIcon(transform.position, "icons_utility_curvePoint.png", false);
		else if (isJunctionPoint)
			// too much visual clutter at junctions
			return;
		else if (hasModifier)
			// too much visual clutter with modifiers
			return;
		else
			Gizmos.DrawIcon(transform.position, "icons_utility_curvePointMain.png", false);
	}
}
