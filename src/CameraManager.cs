using UnityEngine;

public class CameraManager : GameObjectSingleton<CameraManager>
{
	/// <summary>
	/// The main camera's object, or null.
	/// </summary>
	public GameObject ActiveCameraObject
	{
		get { return Camera.main != null ? Camera.main.gameObject : null; }
	}
}
