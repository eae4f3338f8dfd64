using UnityEngine;

public enum ActorType
{
	Girl,
	Fox
}

public class PlayerManager
{
	/// <summary>
	/// The scene's character of that type, or null.
	/// </summary>
	public static GameObject GetPlayer(ActorType actor)
	{
		System.Type controller = actor == ActorType.Girl ? typeof(GirlAnimController) : typeof(FoxAnimController);
		Component found = Object.FindObjectOfType(controller) as Component;
		return found != null ? found.gameObject : null;
	}
}
