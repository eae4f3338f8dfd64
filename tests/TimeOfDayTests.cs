using System.Collections.Generic;
using UnityEngine;
using Xunit;
using E = TimeOfDayEventType;

public class TimeOfDayTests : SceneTest
{
	static readonly float[] Hours = { 6, 12, 18 };
	static readonly Color[] Rgb = { Color.red, Color.green, Color.blue };

	/// <summary>
	/// Puts a clock in a new active zone; auto lets time pass with frames.
	/// </summary>
	static EnvironmentManager Clock(float hour, bool auto = false)
	{
		var env = new GameObject("Zone").AddComponent<EnvironmentManager>();
		env.m_timeOfDay = hour;
		env.m_autoTimePassage = auto;
		ZoneManager.Instance.ActiveZoneObject = env.gameObject.AddComponent<Zone>();
		return env;
	}

	/// <summary>
	/// Keyframe hours pair with data objects by index, so both arrays need the same length.
	/// </summary>
	static T Curve<T, D>(float[] hours, params D[] data) where T : MultistepKeyframeCurve<D>
	{
		var c = new GameObject(typeof(T).Name).AddComponent<T>();
		c.m_keyframes = hours;
		c.m_dataObjects = data;
		return c;
	}

	static void Near(Color expected, Color actual)
	{
		Assert.True(expected == actual, expected + " != " + actual);
	}

	[Fact]
	public void ClockAdvancesWrapsRaisesEventsDamagesAndFollowsGirl()
	{
		var env = Clock(23, true);
		env.m_secondsPerHour = 2;
		var events = new List<E>();
		env.TimeOfDayEventOccurred += a => events.Add(a.TimeOfDay);
		env.m_timeOfDayAttrition = new AnimationCurve(new Keyframe(0, 2));
		var health = new[] { new GameObject().AddComponent<Health>(), new GameObject().AddComponent<Health>() };
		var girl = new GameObject("Girl").AddComponent<GirlAnimController>();
		girl.transform.position = new Vector3(1, 2, 3);
		env.m_orbitRoot = new GameObject("Orbit");
		// 50 s at 2 s per hour is 25 hours. Starting at 23 the clock crosses midnight twice and
		// wraps to 0, raising midnight, sunrise, noon, sunset and midnight. Both Health components
		// take the same attrition, and the orbit root follows the girl.
		Host.Run(50, 1f);
		Assert.Equal(new[] { E.Midnight, E.Sunrise, E.Noon, E.Sunset, E.Midnight }, events);
		Assert.Equal(0f, env.GetTimeOfDay());
		Assert.Equal(3, env.GetDayCount());
		Assert.All(health, h => Assert.Equal(50f, h.m_health));
		Assert.Equal(girl.transform.position, env.m_orbitRoot.transform.position);
		Assert.False(env.IsDayTime);
		// Suspended effects stop attrition for the step.
		env.SuspendTimeOfDayEffects = true;
		Host.Step(1f);
		Assert.Equal(50f, health[0].m_health);
		env.SuspendTimeOfDayEffects = false;

		env.m_timeOfDayAttrition = new AnimationCurve(new Keyframe(0, -2));
		// Setting the time raises only Reset, not Sunrise, and counts a new day.
		env.SetTimeOfDay(6);
		Assert.Equal(4, env.GetDayCount());
		Host.Step(1f);
		Assert.True(env.IsDayTime);
		Assert.Equal(E.Reset, events[5]);
		Assert.Equal(6, events.Count);
		Assert.Equal(50f, health[0].m_health);
		// With a second argument of 0 the day count stays 4. Half an hour at 2 s per hour passes
		// within the 1 s step, so sunset fires.
		env.SetTimeOfDay(17.5f, 0);
		Host.Step(1f);
		Assert.Equal(E.Sunset, events[7]);
		Assert.Equal(4, env.GetDayCount());
		Assert.False(env.IsDayTime);
	}

	[Fact]
	public void FogFollowsKeyframesAndCurvesUnlessSuspended()
	{
		var env = Clock(15);
		var fog = Curve<FogTransitions, Color>(Hours, Rgb);
		fog.m_fogDensity = AnimationCurve.Linear(0, 0, 24, 0.24f);
		fog.m_linearFogStart = AnimationCurve.Linear(0, 0, 24, 24);
		fog.m_linearFogEnd = AnimationCurve.Linear(0, 0, 24, 240);
		Host.Run(2);
		// 15 is halfway from green at 12 to blue at 18, giving (0, 0.5, 0.5). The curves run from
		// 0 to 24, so density is 0.24 × 15/24 = 0.15, start 15 and end 150.
		Near(new Color(0, 0.5f, 0.5f), RenderSettings.fogColor);
		Assert.Equal(0.15f, RenderSettings.fogDensity, 4);
		Assert.Equal(15f, RenderSettings.fogStartDistance, 4);
		Assert.Equal(150f, RenderSettings.fogEndDistance, 4);

		// While suspended, fog keeps its last values when the time changes.
		env.SuspendTimeOfDayEffects = true;
		env.SetTimeOfDay(9);
		Host.Run(2);
		Near(new Color(0, 0.5f, 0.5f), RenderSettings.fogColor);
		Assert.Equal(15f, RenderSettings.fogStartDistance, 4);
	}

	[Fact]
	public void FogSetBackPastKeyframeBlendsFromEarlierColour()
	{
		var env = Clock(15);
		Curve<FogTransitions, Color>(Hours, Rgb);
		Host.Run(2);
		// Moving back before the current span must pick the earlier span. 9 is then halfway from
		// red at 6 to green at 12.
		env.SetTimeOfDay(6);
		Host.Run(2);
		Near(Color.red, RenderSettings.fogColor);
		env.SetTimeOfDay(9);
		Host.Run(2);
		Near(new Color(0.5f, 0.5f, 0), RenderSettings.fogColor);
	}

	[Fact]
	public void LightBlendsColourAndIntensityAndStopsWithoutZone()
	{
		var env = Clock(15);
		var light = Curve<LightingTransitionObject, Color>(Hours, Rgb);
		light.m_lightIntensity = AnimationCurve.Linear(0, 0, 24, 2.4f);
		Host.Run(2);
		var l = light.GetComponent<Light>();
		Near(new Color(0, 0.5f, 0.5f), l.color);
		// 2.4 × 15/24 = 1.5.
		Assert.Equal(1.5f, l.intensity, 4);

		// Without an active zone the light logs instead of updating and keeps its colour.
		ZoneManager.Instance.ActiveZoneObject = null;
		env.SetTimeOfDay(9);
		Host.Run(2);
		Near(new Color(0, 0.5f, 0.5f), l.color);
		Assert.Contains(Debug.messages, m => m.StartsWith("Zone not found"));
	}

	[Fact]
	public void CurveJumpsSeveralSpansEitherWay()
	{
		var env = Clock(3);
		var c = new[] { Color.black, Color.red, Color.green, Color.blue };
		var l = Curve<LightingTransitionObject, Color>(new float[] { 0, 6, 12, 18 }, c).GetComponent<Light>();
		Host.Run(2);
		// 3 is halfway from black at 0 to red at 6. 15 is two spans on, and going back to 3 jumps
		// two spans back.
		Near(new Color(0.5f, 0, 0), l.color);
		env.SetTimeOfDay(15);
		Host.Run(2);
		Near(new Color(0, 0.5f, 0.5f), l.color);
		env.SetTimeOfDay(3);
		Host.Run(2);
		Near(new Color(0.5f, 0, 0), l.color);
	}

	[Fact]
	public void ZoneWithoutClockIsLoggedNotThrown()
	{
		ZoneManager.Instance.ActiveZoneObject = new GameObject("Zone").AddComponent<Zone>();
		Curve<FogTransitions, Color>(Hours, Rgb);
		Curve<LightingTransitionObject, Color>(Hours, Rgb).m_lightIntensity = AnimationCurve.Linear(0, 0, 24, 1);
		Host.Step();
		// Fog and light each log once when the zone has no EnvironmentManager; nothing throws.
		Assert.Equal(2, Debug.messages.FindAll(m => m.StartsWith("EnvironmentManager not found")).Count);
	}

	[Fact]
	public void GameObjectsStartOffAndCrossFade()
	{
		var objs = new GameObject[3];
		for (int i = 0; i < 3; i++)
		{
			objs[i] = new GameObject("O" + i);
			var m = new Material(Shader.Find("Fade"));
			m.SetColor("_Color", Color.white);
			m.SetColor("_TintColor", Color.gray);
			objs[i].AddComponent<Renderer>().sharedMaterial = m;
		}
		Curve<GameObjectTransitionObject, GameObject>(Hours, objs);
		Host.Step();
		// Before any clock exists, every object is switched off.
		Assert.All(objs, o => Assert.False(o.activeSelf));
		System.Func<int, float> alpha = i => objs[i].GetComponent<Renderer>().sharedMaterial.color.a;

		var env = Clock(15);
		Host.Step();
		Assert.False(objs[0].activeSelf);
		Assert.True(objs[1].activeSelf && objs[2].activeSelf);
		// At 15 the 12 h and 18 h objects fade between each other, each at alpha 0.5.
		Assert.Equal(0.5f, alpha(1), 4);
		Assert.Equal(0.5f, alpha(2), 4);

		env.SetTimeOfDay(3);
		Host.Step();
		Assert.False(objs[1].activeSelf);
		Assert.True(objs[0].activeSelf);
		// At 3 the span wraps from 18 to 6 with 9 of its 12 hours gone. The 6 h object is at 0.75
		// and the 18 h one at 0.25, and the tint alpha follows.
		Assert.Equal(0.25f, alpha(2), 4);
		Assert.Equal(0.75f, alpha(0), 4);
		Assert.Equal(0.75f, objs[0].GetComponent<Renderer>().sharedMaterial.GetColor("_TintColor").a, 4);

		env.SetTimeOfDay(15);
		Host.Step();
		Assert.False(objs[0].activeSelf);
		Assert.True(objs[1].activeSelf && objs[2].activeSelf);
	}

	[Fact]
	public void LightingTriggerBlendsLightmapsWhenCharacterEnters()
	{
		var original = new LightmapData[] { new LightmapData { lightmapNear = new Texture2D(2, 2), lightmapFar = new Texture2D(2, 2) }, new LightmapData() };
		LightmapSettings.lightmaps = original;
		Time.fixedDeltaTime = 0.125f;
		var trig = new GameObject("Trigger");
		trig.AddComponent<BoxCollider>().isTrigger = true;
		var lt = trig.AddComponent<LightingTrigger>();
		lt.m_lightmapNear = new Texture2D(4, 4);
		lt.m_lightmapFar = new Texture2D(8, 8);
		lt.m_blendShaderNear = new Material(Shader.Find("Blend"));
		lt.m_blendShaderFar = new Material(Shader.Find("Blend"));
		lt.duration = 0.5f;
		lt.m_skippedActorTypes = new[] { ActorType.Fox };
		new GameObject("Rock").AddComponent<BoxCollider>();
		new GameObject("Fox").AddComponent<FoxAnimController>().gameObject.AddComponent<BoxCollider>();
		var girl = new GameObject("Girl");
		girl.AddComponent<GirlAnimController>();
		girl.AddComponent<BoxCollider>();
		girl.transform.position = new Vector3(10, 0, 0);
		// The girl is outside the trigger, the rock has no actor and the fox is a skipped type, so
		// nothing blends.
		Host.Run(2, 0.125f);
		Assert.Same(original, LightmapSettings.lightmaps);

		girl.transform.position = Vector3.zero;
		Host.Step(0.125f);
		// A 0.5 s blend advances 0.25 per 0.125 s step and ends after four steps. Slot 0 takes the
		// trigger's maps and slot 1 is kept.
		Assert.Equal(0.25f, lt.m_blendShaderNear.GetFloat("_Blend"));
		Assert.Equal(4, LightmapSettings.lightmaps[0].lightmapNear.width);
		Assert.Equal(8, LightmapSettings.lightmaps[0].lightmapFar.height);
		int textures = Object.FindObjectsOfType(typeof(Texture)).Length;
		Host.Run(3, 0.125f);
		Assert.Equal(1f, lt.m_blendShaderFar.GetFloat("_Blend"));
		// The blend leaves no extra textures behind.
		Assert.Equal(textures, Object.FindObjectsOfType(typeof(Texture)).Length);
		Assert.Same(original[1], LightmapSettings.lightmaps[1]);
		var last = LightmapSettings.lightmaps;
		// Once done, the lightmap array is not reassigned on each step.
		Host.Step(0.125f);
		Assert.Same(last, LightmapSettings.lightmaps);

		Input.PressKey(KeyCode.Space);
		Host.Step(0.125f);
		Assert.NotSame(last, LightmapSettings.lightmaps);
	}

	[Fact]
	public void GamestateFollowerEnablesOnceFromLoadLevelComplete()
	{
		var target = Inactive("Target");
		// Enables the target once, on LoadLevelComplete; later states never enable it again.
		new GameObject("Follower").AddComponent<GamestateFollower>().m_objectToEnable = target;
		Host.Step();
		GamestateManager.Instance.SetGamestate(GamestateManager.Gamestate.LoadingLevel);
		Host.Step();
		Assert.False(target.activeSelf);
		GamestateManager.Instance.SetGamestate(GamestateManager.Gamestate.LoadLevelComplete);
		Host.Step();
		Assert.True(target.activeSelf);
		GamestateManager.Instance.SetGamestate(GamestateManager.Gamestate.Boot);
		Host.Step();
		Assert.True(target.activeSelf);
		target.SetActive(false);
		GamestateManager.Instance.SetGamestate(GamestateManager.Gamestate.Playing);
		Host.Step();
		Assert.False(target.activeSelf);
	}
}
