using UnityEngine;

/// <summary>
/// Keyframe hours (ascending, the last span wrapping past midnight to the first) with one data
/// object each. Each Update reads the active zone's time of day, steps the pair with
/// SetNextObject / SetPrevObject when the hour moves into the next / previous span, and blends by
/// the fraction of the span passed.
/// </summary>
public abstract class MultistepKeyframeCurve<T> : MonoBehaviour
{
	public float[] m_keyframes = new float[0];
	public T[] m_dataObjects = new T[0];

	private int m_span = -1;

	public abstract void Blend(float amount);
	public abstract void SetNextObject(T obj);
	public abstract void SetPrevObject(T obj);

	public virtual void Start()
	{
	}

	public virtual void Update()
	{
		Zone zone = ZoneManager.Instance.ActiveZoneObject;
		EnvironmentManager clock = zone != null ? zone.EnvironmentManager : null;
		if (clock == null || m_keyframes.Length < 2)
		{
			return;
		}

		float hour = clock.GetTimeOfDay();
		int span = FindSpan(hour);
		if (m_span < 0)
		{
			m_span = span;
			SetNextObject(m_dataObjects[span]);
			SetNextObject(m_dataObjects[NextSpan(span)]);
		}

		while (m_span != span)
		{
			if (span == PrevSpan(m_span))
			{
				m_span = span;
				SetPrevObject(m_dataObjects[span]);
			}
			else
			{
				m_span = NextSpan(m_span);
				SetNextObject(m_dataObjects[NextSpan(m_span)]);
			}
		}

		float start = m_keyframes[span];
		float end = span == m_keyframes.Length - 1 ? m_keyframes[0] + 24.0f : m_keyframes[span + 1];
		float passed = hour < start ? hour + 24.0f : hour;
		Blend((passed - start) / (end - start));
	}

	private int FindSpan(float hour)
	{
		int span = m_keyframes.Length - 1;
		for (int i = 0; i < m_keyframes.Length - 1; ++i)
		{
			if (hour >= m_keyframes[i] && hour < m_keyframes[i + 1])
			{
				span = i;
			}
		}
		return span;
	}

	private int NextSpan(int span)
	{
		return (span + 1) % m_keyframes.Length;
	}

	private int PrevSpan(int span)
	{
		return (span + m_keyframes.Length - 1) % m_keyframes.Length;
	}
}
