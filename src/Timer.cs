using UnityEngine;

/// <summary>
/// Measures game time (Time.time) from StartTiming; a timer that is not timing reads 0 elapsed.
/// </summary>
public class Timer
{
	private float m_startTime = 0.0f;
	private bool m_isTiming = false;

	public void StartTiming()
	{
		m_startTime = Time.time;
		m_isTiming = true;
	}

	public void StopTiming()
	{
		m_isTiming = false;
	}

	public bool IsTiming()
	{
		return m_isTiming;
	}

	public float GetElapsed()
	{
		return m_isTiming ? Time.time - m_startTime : 0.0f;
	}

	public bool HasElapsed(float seconds)
	{
		return GetElapsed() >= seconds;
	}

	/// <summary>
	/// Moves the start forward by one period, so the remainder carries over.
	/// </summary>
	public void AddPeriod(float seconds)
	{
		m_startTime += seconds;
	}
}
