/// <summary>
/// Event data naming a time-of-day point, from midnight through sunset, or a reset.
/// </summary>
public enum TimeOfDayEventType
{
	Midnight,
	Sunrise,
	Noon,
	Sunset,
	Reset
}

public class TimeOfDayEventArgs : System.EventArgs
{
	public TimeOfDayEventArgs(TimeOfDayEventType timeOfDay)
	{
		TimeOfDay = timeOfDay;
	}

	public TimeOfDayEventType TimeOfDay { get; private set; }
}
