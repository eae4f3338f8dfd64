/*
 * Runs the game clock and the effects tied to it. Each frame Update adds Time.deltaTime /
 * m_secondsPerHour to the hour, wraps it at 24 and counts a day. While effects are not suspended
 * and an attrition curve is set, it damages every Health in the scene by the curve's value at that
 * hour. It then compares the hour before and after the step and raises at most one event per frame
 * through TimeOfDayEventOccurred; Start subscribes a logging handler to it. Because Update records
 * the previous hour before stepping, a jump made by Reset or SetTimeOfDay between frames raises
 * only a Reset event, never a crossing.
 */
using UnityEngine;

/// <summary>
/// Game clock that advances hours, counts days, raises Midnight, Sunrise, Noon and Sunset events
/// once per crossing, and applies attrition damage to every Health each frame unless time-of-day
/// effects are suspended.
/// </summary>
public class EnvironmentManager : MonoBehaviour
{
    public delegate void TimeOfDayEventHandler(TimeOfDayEventArgs args);

    public bool m_suspendTimeOfDayEffects = false;

    public bool m_showDebugTime = false;   
    /// <summary>
    /// Update overwrites this with the hour from before its step at the start of every frame, so
    /// the crossing tests compare this frame's hour with last frame's.
    /// </summary>
    float m_prevTimeOfDay = -1f;
    int m_dayCount = 1;

    public AnimationCurve m_timeOfDayAttrition;


    // values expected between 0.0001 and 24
    public bool m_autoTimePassage = true;
    public float m_timeOfDay = 12;
    /// <summary>
    /// Real seconds per in-game hour; at 10 a full day lasts 240 seconds.
    /// </summary>
    public float m_secondsPerHour = 10f;
    public float m_sunriseTime = 6;
    public float m_sunsetTime = 18;

    public GUIStyle m_debugTextStyle;

    public GameObject m_orbitRoot;

    public EnvironmentManager.TimeOfDayEventHandler TimeOfDayEventOccurred;

    public float GetTimeOfDay()
    {
        return m_timeOfDay;
    }

    public int GetDayCount()
    {
        return m_dayCount;
    }

    public void SetDayCount(int day)
    {
        m_dayCount = day;
    }

    public bool SuspendTimeOfDayEffects
    {
        set { m_suspendTimeOfDayEffects = value; }
        get { return m_suspendTimeOfDayEffects; }
    }

    public void SetTimeOfDay(float time, int addDays = 1)
    {
        Reset(time, addDays);
    }

    public void Start()
    {
        TimeOfDayEventOccurred += new TimeOfDayEventHandler(LogTimeOfDayChange);
    }

    public void Update()
    {
        m_prevTimeOfDay = m_timeOfDay;
        if (m_autoTimePassage)
        {
            // At 60 fps with 10 seconds per hour each frame adds about 0.0167 / 10 = 0.00167
            // hours; Abs keeps the result non-negative.
            m_timeOfDay = Mathf.Abs(m_timeOfDay + (Time.deltaTime / m_secondsPerHour));

            if (m_timeOfDay >= 24f)
            {
                // The modulo keeps the fractional carry, so 24.003 becomes 0.003 rather than 0,
                // and the day count rises by one.
                m_timeOfDay = m_timeOfDay % 24f;
                m_dayCount = m_dayCount + 1;
            }
        }

        if (m_timeOfDayAttrition != null && !m_suspendTimeOfDayEffects)
        {
            Health[] healths = FindObjectsOfType(typeof(Health)) as Health[];
            // The attrition curve gives damage per in-game hour, scaled to the part of an hour
            // this frame covers. For example, a curve value of 2 with deltaTime 0.02 and 10
            // seconds per hour gives 2 * 0.002 = 0.004 damage; negative curve values clamp to 0,
            // so the curve cannot heal.
            float damage = m_timeOfDayAttrition.Evaluate(m_timeOfDay) * (Time.deltaTime / m_secondsPerHour);
            damage = damage < 0 ? 0 : damage;

            foreach(Health health in healths)
            {
                health.ApplyDamage(damage);
            }
        }

        // The midnight test detects the wrap: the previous hour was above 23 and the new one is
        // below 1. The else-if chain lets only one event fire per frame.
        if (m_timeOfDay >= 0 && m_timeOfDay < 1 && m_prevTimeOfDay > 23)
        {
            TimeOfDayEventOccurred(new TimeOfDayEventArgs(TimeOfDayEventType.Midnight));
        }
        else if (m_timeOfDay >= m_sunriseTime && m_prevTimeOfDay < m_sunriseTime)
        {
            TimeOfDayEventOccurred(new TimeOfDayEventArgs(TimeOfDayEventType.Sunrise));
        }
        else if (m_timeOfDay >= 12 && m_prevTimeOfDay < 12)
        {
            TimeOfDayEventOccurred(new TimeOfDayEventArgs(TimeOfDayEventType.Noon));
        }
        else if (m_timeOfDay >= m_sunsetTime && m_prevTimeOfDay < m_sunsetTime)
        {
            TimeOfDayEventOccurred(new TimeOfDayEventArgs(TimeOfDayEventType.Sunset));
        }

        if (m_orbitRoot != null)
        {
            // Keeps the orbit root on the Girl player's position each frame when both exist.
            GameObject player = PlayerManager.GetPlayer(ActorType.Girl);

            if (player != null)
            {
                m_orbitRoot.transform.position = player.transform.position;
            }
        }
    }

    public bool IsDayTime
    {
        get
        {
            // The range is half-open: with sunrise 6 and sunset 18, hour 6.0 counts as day and
            // 18.0 as night.
            return m_timeOfDay >= m_sunriseTime && m_timeOfDay < m_sunsetTime;
        }
    }

    public void Reset(float time, int addDays = 1)
    {
        m_timeOfDay = time;
        m_prevTimeOfDay = time;
        // addDays defaults to 1, so SetTimeOfDay(6) also moves to the next day; pass 0 to keep the
        // current day.
        m_dayCount = m_dayCount + addDays;

        if (TimeOfDayEventOccurred != null)
        {
            TimeOfDayEventOccurred(new TimeOfDayEventArgs(TimeOfDayEventType.Reset));
        }
    }

    private void LogTimeOfDayChange(TimeOfDayEventArgs args)
    {
        Logging.Log("Time of Day Event: " + args.TimeOfDay, false);
    }
} 
