/*
 * Scene tests for the girl's idle highlight, her wind grab and the fox inspector, each driving
 * frames through Host at fixed steps and checking components and the logged messages.
 * HighlightScene builds the common setup of the first three tests and keeps the glow components in
 * fields for their asserts.
 */
using System.Collections.Generic;
using System.Linq;
using Miviro;
using UnityEngine;
using Xunit;

public class CharacterTests : SceneTest
{
	OutlineGlowEffectScript m_glow;
	OutlineGlowRenderer m_girlGlow;

	/// <summary>
	/// The ignored-input flag is static, so it is cleared here in case a test stops with it still
	/// on.
	/// </summary>
	public override void Dispose()
	{
		base.Dispose();
		InputSystem.SetPlayerInputIgnored(false);
	}

	// A main camera with the glow effect, the girl with her glow renderer, and the highlight idling after 1 s.
	GameObject HighlightScene()
	{
		var cam = new GameObject("cam");
		cam.tag = "MainCamera";
		cam.AddComponent<Camera>();
		m_glow = cam.AddComponent<OutlineGlowEffectScript>();
		var girl = new GameObject("girl");
		girl.AddComponent<GirlAnimController>();
		m_girlGlow = girl.AddComponent<OutlineGlowRenderer>();
		m_girlGlow.enabled = false;
		// Kept inactive until its private fields are set, so it starts with the 1 s idle period
		// and the three curves already in place.
		var h = Inactive("h");
		var b = h.AddComponent<PrototypePlayerIdleHighlightBehavior>();
		Set(b, "m_idlePeriod", 1f);
		Set(b, "m_glowStrengthEnter", new AnimationCurve(new Keyframe(0, 0), new Keyframe(1, 1)));
		Set(b, "m_glowStrengthStay", new AnimationCurve(new Keyframe(0, 1), new Keyframe(1, 1)));
		Set(b, "m_glowStrengthLeave", new AnimationCurve(new Keyframe(0, 1), new Keyframe(1, 0)));
		h.SetActive(true);
		Input.SetJoystickNames("pad");
		return h;
	}

	[Fact]
	public void IdleGirlGlowsInByEnterCurveAndFadesOutOnInput()
	{
		HighlightScene();
		// 0.75 s is short of the 1 s idle period; the next step reaches 1 s and turns the glow on.
		Host.Run(3, 0.25f);
		Assert.False(m_girlGlow.enabled);
		Host.Step(0.25f);
		Assert.True(m_girlGlow.enabled);
		Host.Step(0.25f);
		// 0.25 s into the enter curve from 0 to 1 with flat ends: 3t² − 2t³ at t = 0.25 gives
		// 0.1875 − 0.03125 = 0.15625.
		Assert.Equal(0.15625f, m_glow.OutlineStrength);
		Host.Run(3, 0.25f);
		Assert.Equal(1f, m_glow.OutlineStrength);
		// One frame of axis input starts the leave curve; a step later it is 0.25 s in, giving 1 −
		// 0.15625 = 0.84375.
		Input.SetAxis("Horizontal", 1);
		Host.Step(0.25f);
		Input.SetAxis("Horizontal", 0);
		Host.Step(0.25f);
		Assert.Equal(0.84375f, m_glow.OutlineStrength);
		Host.Run(3, 0.25f);
		Assert.Equal(0f, m_glow.OutlineStrength);
		Assert.False(m_girlGlow.enabled);
	}

	[Fact]
	public void IgnoredInputOrSwappedCharacterStopsTheGlowAtOnce()
	{
		HighlightScene();
		// 2 s: the 1 s idle period plus the whole enter curve.
		Host.Run(8, 0.25f);
		InputSystem.SetPlayerInputIgnored(true);
		Host.Step(0.25f);
		Assert.Equal(0f, m_glow.OutlineStrength);
		Assert.False(m_girlGlow.enabled);
		InputSystem.SetPlayerInputIgnored(false);
		Host.Run(8, 0.25f);
		Assert.Equal(1f, m_glow.OutlineStrength);
		// A fox as the active player plus a key press ends the glow within one step, with no leave
		// curve.
		new GameObject("fox").AddComponent<FoxAnimController>();
		GamestateManager.Instance.SetActivePlayer(ActorType.Fox);
		Input.PressKey(KeyCode.Space);
		Host.Step(0.25f);
		Assert.Equal(0f, m_glow.OutlineStrength);
		Assert.False(m_girlGlow.enabled);
	}

	[Fact]
	public void HighlightWaitsForOneUserAndDisablingClearsTheGlow()
	{
		var h = HighlightScene();
		SessionManager.Instance.SetUserCount(2);
		Host.Run(8, 0.25f);
		Assert.False(m_girlGlow.enabled);
		SessionManager.Instance.SetUserCount(1);
		// 1.25 s after dropping to one user: 1 s idle plus 0.25 s of glow.
		Host.Run(5, 0.25f);
		Assert.True(m_girlGlow.enabled && m_glow.OutlineStrength > 0);
		h.SetActive(false);
		Assert.Equal(0f, m_glow.OutlineStrength);
		Assert.False(m_girlGlow.enabled);
	}

	[Fact]
	public void WindGrabHoldsGirlSpinsHerOnTailwindAndEndsOnStopRequest()
	{
		var girl = new GameObject("girl");
		var ctrl = girl.AddComponent<GirlAnimController>();
		var anim = girl.AddComponent<Animator>();
		var path = girl.AddComponent<PathController>();
		var wg = girl.AddComponent<WindGrabBehavior>();
		wg.enabled = false;
		var trigger = new GameObject("t").AddComponent<InteractionTrigger>();
		trigger.m_windGrabPoint = new GameObject("p").transform;
		trigger.m_windGrabPoint.position = new Vector3(1, 0, 0);
		var events = new List<bool>();
		wg.WindGrabOccurred = (g, a) => events.Add(a.IsWindGrab && a.IsEntering);
		var none = new GameObject("n").AddComponent<WindGrabBehavior>();
		none.WindGrabOccurred = wg.WindGrabOccurred;
		// Without a GirlAnimController on its object, Begin returns false and leaves the behaviour
		// disabled.
		Assert.False(none.Begin(trigger.gameObject, trigger) || none.enabled);
		Assert.True(wg.Begin(trigger.gameObject, trigger));
		Assert.True(anim.GetBool("WindGrab") && ctrl.InWindCoverPosition);
		Assert.Same(trigger.m_windGrabPoint, ctrl.WindGrabObject);
		anim.SetFloat("WindSpeed", -0.8f);
		Host.Step(1 / 64f);
		Assert.True(path.enabled);
		anim.SetFloat("WindSpeed", -1f);
		Host.Step(1 / 64f);
		Assert.False(path.enabled);
		// 16 steps of 1/64 s, 0.25 s in all, have run since the wind speed went to -1.
		Host.Run(15, 1 / 64f);
		Assert.True(ctrl.IsForwardDirection && !path.enabled);
		Vector3 p = girl.transform.position;
		// The girl started at the origin, on the -x side of the grab point; her offset is now
		// turned 168.75° from there, checked to two decimals, with z below zero.
		Assert.Equal(168.75f, Vector3.Angle(new Vector3(-1, 0, 0), p - new Vector3(1, 0, 0)), 2);
		Assert.True(p.z < 0);
		Host.Step(1 / 64f);
		Assert.True(!ctrl.IsForwardDirection && path.enabled);
		ctrl.InputProxy.RequestInteractStop();
		Host.Step();
		Assert.Equal(new[] { true, false }, events);
		Assert.False(anim.GetBool("WindGrab") || ctrl.InWindCoverPosition || wg.enabled);
	}

	[Fact]
	public void FoxInspectorLogsTheFoxEachFrame()
	{
		var fox = new GameObject("fox");
		fox.AddComponent<Animator>();
		fox.AddComponent<PathController>();
		fox.AddComponent<CharacterVelocity>();
		fox.AddComponent<ActorControllerRootMotion>();
		fox.AddComponent<FoxAnimController>();
		fox.AddComponent<CompanionAI>();
		fox.AddComponent<FPLFoxInspector>();
		Host.Step();
		fox.transform.position = new Vector3(1, 0, 0);
		Host.Step(0.5f);
		// One log line per frame; the second follows a 1 unit move in 0.5 s, so the velocity is 1
		// / 0.5 = 2 along x.
		var logs = Debug.messages.Where(m => m.StartsWith("name = fox")).ToList();
		Assert.Equal(2, logs.Count);
		foreach (string s in new[] { "anim enabled = True", "char vel = (2.0, 0.0, 0.0)", "CurrentSpeed = 2", "AllowRootRotation = True", "IsInFollowState = True" })
			Assert.Contains(s, logs[1]);
	}
}
