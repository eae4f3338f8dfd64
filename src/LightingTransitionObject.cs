/*
 * Drives a Light's colour and, optionally, its intensity from keyframe data. The inherited
 * keyframe logic passes colours in through SetNextObject and SetPrevObject and a blend amount
 * through Blend, which stores the result in m_currColor. Update copies that colour to the Light
 * and, when an intensity curve is assigned, samples the curve at the active zone's time of day.
 */
using UnityEngine;

[RequireComponent(typeof(Light))]
public class LightingTransitionObject : MultistepKeyframeCurve<Color>
    , IMultistepKeyframeGameObject<Color>
{
    private Color m_prevColor;
    private Color m_nextColor;
    private Color m_currColor;

    public AnimationCurve m_lightIntensity;

    private float m_currIntensity = 1.0f;
    private Light m_light;

    public override void Start()
    {
        m_prevColor = Color.white;
        m_nextColor = Color.white;
        m_light = GetComponent<Light>();
        base.Start();
    }

    public override void Update()
    {
        // Applies the colour from the most recent Blend call, before base.Update runs.
        m_light.color = m_currColor;

        if (m_lightIntensity != null)
        {
            Zone currentZone = ZoneManager.Instance.ActiveZoneObject;
            if (currentZone == null)
            {
                Logging.LogError("Zone not found");
                // Returning here also skips base.Update for this frame.
                return;
            }

            EnvironmentManager environmentManager = currentZone.EnvironmentManager;
            if (environmentManager == null)
            {
                Logging.LogError("EnvironmentManager not found");
                return;
            }

            float time = environmentManager.GetTimeOfDay();

            m_currIntensity = m_lightIntensity.Evaluate(time);
            m_light.intensity = m_currIntensity;
        }
        
        base.Update();
    }

    /// <summary>
    /// Blends between the colors using linear interpolation
    /// </summary>
    public override void Blend(float amount)
    {
        // Color.Lerp clamps amount to 0..1, so white to black at 0.25 gives grey (0.75, 0.75,
        // 0.75, 1).
        m_currColor = Color.Lerp(m_prevColor, m_nextColor, amount);
    }

    public override void SetNextObject(Color c)
    {
        // Shifts the pair forward. After Start both ends are white, so SetNextObject(red) gives
        // white to red, and a following SetNextObject(blue) gives red to blue.
        m_prevColor = m_nextColor;
        m_nextColor = c;
    }

    public override void SetPrevObject(Color c)
    {
        m_nextColor = m_prevColor;
        m_prevColor = c;
    }
}
