using System;
using System.Collections.Generic;
using UnityEngine;

public class Game
{
	private static Dictionary<Type, object> s_services = new Dictionary<Type, object>();

	/// <summary>
	/// The scene's component for a component type (null when the scene has none); any other
	/// service is made on first use and kept.
	/// </summary>
	public static T Acquire<T>() where T : class, new()
	{
		if (typeof(Component).IsAssignableFrom(typeof(T)))
		{
			return UnityEngine.Object.FindObjectOfType(typeof(T)) as T;
		}

		object service;
		if (!s_services.TryGetValue(typeof(T), out service))
		{
			service = new T();
			s_services[typeof(T)] = service;
		}
		return (T)service;
	}
}
