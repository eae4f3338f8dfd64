/// <summary>
/// A scene singleton holding the user count, which starts at one.
/// </summary>
public class SessionManager : GameObjectSingleton<SessionManager>
{
	private int m_userCount = 1;

	public int GetUserCount()
	{
		return m_userCount;
	}

	public void SetUserCount(int count)
	{
		m_userCount = count;
	}
}
