using UnityEngine;

/// <summary>
/// The scene's one T, found in the scene or made on a new object on first use.
/// </summary>
public class GameObjectSingleton<T> : MonoBehaviour where T : MonoBehaviour
{
	private static T s_instance;

	public static bool HasInstance()
	{
		return FindInstance() != null;
	}

	public static T Instance
	{
		get
		{
			if (FindInstance() == null)
			{
				s_instance = new GameObject(typeof(T).Name).AddComponent<T>();
			}
			return s_instance;
		}
	}

	private static T FindInstance()
	{
		if (s_instance == null)
		{
			s_instance = Object.FindObjectOfType(typeof(T)) as T;
		}
		return s_instance;
	}
}
