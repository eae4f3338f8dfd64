/*
 * Builds a slash-separated path of names from the root down to the given transform, e.g.
 * "Root/Arm/Hand"; a null transform returns an empty string.
 */
using UnityEngine;

public class FPLUtils {
	public const char CHILDREN_SEPARATOR = '/';

	public static string GetHierarchyPath (Transform transform)
	{
		var name = "";
		while(transform != null)
		{
			name = name != "" ? transform.name + CHILDREN_SEPARATOR + name : transform.name;
			transform = transform.parent;
		} 
		return name;
	}

	
}
