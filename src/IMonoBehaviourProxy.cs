/// <summary>
/// Implemented by objects that a MonoBehaviourProxy calls from its OnGUI.
/// </summary>
public interface IMonoBehaviourProxy
{
	void OnGUIProxy();
}
