using UnityEngine;

/// <summary>
/// An object of its own whose OnGUI calls the proxied object's OnGUIProxy.
/// </summary>
public class MonoBehaviourProxy : MonoBehaviour
{
	private IMonoBehaviourProxy m_object;

	public static MonoBehaviourProxy Create()
	{
		return new GameObject("MonoBehaviourProxy").AddComponent<MonoBehaviourProxy>();
	}

	public static void Destroy(MonoBehaviourProxy proxy)
	{
		Object.Destroy(proxy.gameObject);
	}

	public void SetObject(IMonoBehaviourProxy obj)
	{
		m_object = obj;
	}

	private void OnGUI()
	{
		if (m_object != null)
		{
			m_object.OnGUIProxy();
		}
	}
}
