/// <summary>
/// Holds the active Zone reference, which any caller may read or replace.
/// </summary>
public class ZoneManager : GameObjectSingleton<ZoneManager>
{
	private Zone m_activeZone;

	public Zone ActiveZoneObject
	{
		get { return m_activeZone; }
		set { m_activeZone = value; }
	}
}
