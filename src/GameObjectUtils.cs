/*
 * Copies component state between GameObjects by reflection, finds a component by walking up a
 * hierarchy, and dumps every active object to a text file. The copy methods need T on both objects
 * already. The *InChild variants find a U in each hierarchy, then run the plain copy on the
 * GameObjects that own those U components. Each field or property is copied inside its own try, so
 * one failing member is logged and the rest still copy.
 */
using System.IO;
using System;
using System.Reflection;
using System.Text;
using UnityEngine;

public class GameObjectUtils
{
	/// <summary>
	/// Starts at obj itself and walks up the parents to the root, returning the first T found.
	/// </summary>
	public static T GetComponentInParents<T>(Transform obj) where T : Component
	{
		if (obj == null)
		{
			return null;
		}

		while (obj != null)
		{
			var component = obj.GetComponent<T>();
			if (component != null)
			{
				return component;
			}
			// Returns null once the root is passed, since the root's parent is null.
			obj = obj.parent;
		}

		return null;
	}

	/// <summary>
	/// Copies every public field, then every public property, of the source's T onto the
	/// destination's T. T is never added, so nothing happens unless the destination already has
	/// one. Reference-typed fields end up pointing at the same objects as the source's.
	/// </summary>
	public static void CopyComponent<T>(GameObject obj, GameObject source) where T : Component
	{
		if (obj == null)
			return;

		if (source == null)
			return;

		T component = obj.GetComponent<T>();
		T source_component = source.GetComponent<T>();

		if (component == null)
		{
			return;
		}

		// Unity defers Destroy to the end of the frame, so the component is still found by
		// GetComponent for the rest of this frame.
		if (source_component == null)
		{
			// remove component if source does not contain one
			GameObject.Destroy(component);
			return;
		}

		// disable the new component if source component is not enabled
		if (component is Behaviour && source_component is Behaviour)
		{
			var source_behaviour = source_component as Behaviour;
			// Enabled state is only ever turned off here: a disabled destination stays disabled
			// even when the source is enabled.
			if (!source_behaviour.enabled)
			{
				var behaviour = component as Behaviour;
				behaviour.enabled = false;
			}
		}

		// copy fields
		foreach (var field in source_component.GetType().GetFields())
		{
			try
			{
				// GetFields() with no flags returns public fields only, both instance and static,
				// taken from the source's runtime type.
				field.SetValue(component, field.GetValue(source_component));
			}
			catch (System.Exception e)
			{
				Logging.Log("" + e);
			}
		}

		// copy properties
		foreach (var pInfo in source_component.GetType().GetProperties())
		{
			try
			{
				// Read-only properties throw here and are logged, and the loop carries on with the
				// next one.
				pInfo.SetValue(component, pInfo.GetValue(source_component, null), null);
			}
			catch (System.Exception e)
			{
				Logging.Log(e.ToString());
			}
		}
	}

	/// <summary>
	/// Same steps as CopyComponent, including removal and disabling, but only fields are copied, no
	/// properties.
	/// </summary>
	public static void CopyComponentValues<T>(GameObject obj, GameObject source) where T : Component
	{
		if (obj == null)
			return;

		if (source == null)
			return;

		T component = obj.GetComponent<T>();
		T source_component = source.GetComponent<T>();

		if (component == null)
		{
			return;
		}

		if (source_component == null)
		{
			// remove component if source does not contain one
			GameObject.Destroy(component);
			return;
		}

		// disable the new component if source component is not enabled
		if (component is Behaviour && source_component is Behaviour)
		{
			var source_behaviour = source_component as Behaviour;
			if (!source_behaviour.enabled)
			{
				var behaviour = component as Behaviour;
				behaviour.enabled = false;
			}
		}

		// copy fields
		foreach (var field in source_component.GetType().GetFields())
		{
			try
			{
				field.SetValue(component, field.GetValue(source_component));
			}
			catch (System.Exception e)
			{
				Logging.Log("" + e);
			}
		}
	}

	/// <summary>
	/// Copies only the property whose name matches propertyName ignoring case, so "Enabled" matches
	/// "enabled". Unlike the other copies, a missing source component leaves the destination
	/// untouched.
	/// </summary>
	public static void CopyComponentPropertyValue<T>(string propertyName, GameObject obj, GameObject source) where T : Component
	{
		if (obj == null)
			return;

		if (source == null)
			return;

		T component = obj.GetComponent<T>();
		T source_component = source.GetComponent<T>();

		if (component == null)
		{
			return;
		}

		if (source_component == null)
		{
			return;
		}

		// copy properties
		foreach (var pInfo in source_component.GetType().GetProperties())
		{
			try
			{
				int cmp = String.Compare(pInfo.Name, propertyName, true);
				if (cmp == 0)
				{
					pInfo.SetValue(component, pInfo.GetValue(source_component, null), null);
				}
			}
			catch (System.Exception e)
			{
				Logging.Log(e.ToString());
			}
		}
	}

	/// <summary>
	/// U only picks the GameObjects: the first U found in each hierarchy, the object itself
	/// included, decides which two objects T's property is copied between. With U = Renderer, for
	/// example, T is copied between the GameObjects holding those renderers.
	/// </summary>
	public static void CopyComponentPropertyValueInChild<T, U>(string propertyName, GameObject dst, GameObject source)
		where T : Component
		where U : Component
	{
		if (dst == null)
			return;

		if (source == null)
			return;

		Component cmp = dst.GetComponentInChildren<U>();
		if (cmp == null)
		{
			Logging.LogError("Could not find component " + typeof(U).ToString() + " in destination object!");
			return;
		}

		Component src_cmp = source.GetComponentInChildren<U>();
		if (src_cmp == null)
		{
			Logging.LogError("Could not find component " + typeof(U).ToString() + " in source object!");
			return;
		}

		CopyComponentPropertyValue<T>(propertyName, cmp.gameObject, src_cmp.gameObject);
	}

	public static void CopyComponentValuesInChild<T, U>(GameObject dst, GameObject src) where T : Component where U : Component
	{
		if (dst == null)
			return;

		if (src == null)
			return;

		Component cmp = dst.GetComponentInChildren<U>();
		if (cmp == null)
		{
			Logging.LogError("Could not find component " + typeof(U).ToString() + " in destination object!");
			return;
		}

		Component src_cmp = src.GetComponentInChildren<U>();
		if (src_cmp == null)
		{
			Logging.LogError("Could not find component " + typeof(U).ToString() + " in source object!");
			return;
		}

		CopyComponentValues<T>(cmp.gameObject, src_cmp.gameObject);
	}

	/// <summary>
	/// Writes an indexed block per active GameObject with its name, world position, each
	/// component's type (tagged Enabled or Disabled for Behaviours) and all public and private
	/// instance fields with their values. An existing file is overwritten, not appended.
	/// </summary>
	public static void DumpObjectsToFile(string filename)
	{
		var objs = GameObject.FindObjectsOfType(typeof(GameObject)) as GameObject[];

		StringBuilder info = new StringBuilder();
		info.Append(objs.Length + " active objects...").Append("\n");
		int i = 0;
		foreach (GameObject obj in objs)
		{
			info.Append("[" + i + "]-------------------------------").Append("\n");
			info.Append(obj.name + " Pos: " + obj.transform.position.ToString()).Append("\n");
			Component[] components = obj.GetComponents<Component>();
			foreach (Component component in components)
			{
				// the type ID is a string representation union'd with enabled/disabled status
				// if this is a monobehaviour derived class
				string type_id = string.Empty;
				if (component is Behaviour)
				{
					Behaviour behaviour = component as Behaviour;
					if (behaviour.enabled)
					{
						type_id = " - Enabled";
					}
					else
					{
						type_id = " - Disabled";
					}
				}

				// A destroyed component compares equal to null in Unity, so it gets a placeholder
				// line instead of its fields.
				if (component != null && component.GetType() != null)
				{
					info.Append("  [" + component.GetType().ToString() + "]" + type_id).Append("\n");

					foreach (var field in component.GetType().GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic))
					{
						try
						{
							info.Append("    " + field.Name +
						" [" + field.FieldType + "] " +
						field.GetValue(component)
						).Append("\n");
						}
						catch (System.Exception e)
						{
							Logging.LogError(string.Empty + e);
						}
					}
				}
				else
				{
					info.Append(" [null behavior type]");
				}
			}

			i++;
		}

		using (StreamWriter outfile = new StreamWriter(filename))
		{
			outfile.Write(info.ToString());
		}
	}
}
