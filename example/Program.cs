using System;
using MIVIRO;
using UnityEngine;

/// <summary>
/// The host's part: builds a small scene from the game's own components, runs the engine
/// stand-in's loop for one game day and prints what the scene does each game hour.
/// </summary>
public static class Program
{
	public static void Main(string[] args)
	{
		// This host plays a desktop player.
		Application.platform = RuntimePlatform.WindowsPlayer;

		if (args.Length > 0)
		{
			// The boot scene: GetDevice reads the command line, then checks the device's licence.
			new GameObject("Boot").AddComponent<GetDevice>();
			Host.Step();
			Console.WriteLine("Quit requested: " + (Application.quitCount > 0));
			return;
		}

		// A zone whose clock runs a game hour every second, from midnight.
		GameObject zone = new GameObject("Zone");
		EnvironmentManager clock = zone.AddComponent<EnvironmentManager>();
		clock.m_timeOfDay = 0.0f;
		clock.m_secondsPerHour = 1.0f;
		ZoneManager.Instance.ActiveZoneObject = zone.AddComponent<Zone>();

		// Fog that is white at 6 and night blue at 18, blended between.
		FogTransitions fog = zone.AddComponent<FogTransitions>();
		fog.m_keyframes = new[] { 6.0f, 18.0f };
		fog.m_dataObjects = new[] { Color.white, new Color(0.1f, 0.1f, 0.3f) };

		// A sun whose colour follows the same hours and whose intensity peaks at noon.
		LightingTransitionObject sun = new GameObject("Sun").AddComponent<LightingTransitionObject>();
		sun.m_keyframes = new[] { 6.0f, 18.0f };
		sun.m_dataObjects = new[] { new Color(1.0f, 0.8f, 0.6f), new Color(0.3f, 0.3f, 0.6f) };
		sun.m_lightIntensity = new AnimationCurve(new Keyframe(0, 0), new Keyframe(12, 1), new Keyframe(24, 0));

		// A water surface 20 by 20 wide with its top at 0: a rippling mesh of 128 by 128 vertices.
		GameObject water = new GameObject("Water");
		water.AddComponent<BoxCollider>().isTrigger = true;
		water.transform.localScale = new Vector3(20, 4, 20);
		water.transform.position = new Vector3(0, -2, 0);
		water.AddComponent<SurfaceEffectReceiver>().m_surfaceType = SurfaceEffectTable.SurfaceType.Water;
		Vector3[] vertices = new Vector3[128 * 128];
		for (int i = 0; i < vertices.Length; ++i)
		{
			vertices[i] = new Vector3(i % 128 / 127.0f - 0.5f, 0.5f, i / 128 / 127.0f - 0.5f);
		}
		water.AddComponent<MeshFilter>().sharedMesh = new Mesh { vertices = vertices };
		water.AddComponent<WaterRippleSurface>();

		// A crate dropped into it, that floats and ripples the surface.
		GameObject crate = new GameObject("Crate");
		crate.transform.position = new Vector3(0, 2, 0);
		crate.AddComponent<BoxCollider>();
		crate.AddComponent<WaterBuoyancyController>();
		crate.AddComponent<WaterRippleSurfacePerturber>();
		crate.GetComponent<WaterDetectionController>().WaterEnterHandlers += (sender, e) => Console.WriteLine("Crate entered " + e.WaterCollider.name);
		Time.fixedDeltaTime = 0.005f;

		// The main camera, with the device set-up and the FPS display shown.
		GameObject camera = new GameObject("Main Camera");
		camera.tag = "MainCamera";
		camera.AddComponent<Camera>();
		camera.AddComponent<FPLForwardCamera>();
		camera.AddComponent<HUDFPS>();
		GamestateManager.Instance.ShowFPSCounter = true;

		for (int hour = 1; hour <= 24; ++hour)
		{
			Host.RunFor(1.0f);
			Console.WriteLine(string.Format("hour {0,4:F1}  fog {1}  light {2:F2}  crate at {3:F2}  HUD: {4}",
				clock.GetTimeOfDay(), RenderSettings.fogColor, sun.GetComponent<Light>().intensity,
				crate.transform.position.y, GUI.labels.Count > 0 ? GUI.labels[0].text : ""));
		}
	}
}
