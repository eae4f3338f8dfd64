using System;
using UnityEngine;

/// <summary>
/// The host's part: builds a small scene from the game's own components, runs the engine
/// stand-in's loop and prints what the scene does.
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

		// A zone whose clock runs an hour every half second.
		GameObject zone = new GameObject("Zone");
		zone.AddComponent<Zone>();
		EnvironmentManager clock = zone.AddComponent<EnvironmentManager>();
		clock.m_timeOfDay = 4.0f;
		clock.m_secondsPerHour = 0.5f;
		ZoneManager.Instance.ActiveZoneObject = zone.GetComponent<Zone>();

		// Fog that is white at 6 and night blue at 18, blended between.
		FogTransitions fog = new GameObject("Fog").AddComponent<FogTransitions>();
		fog.m_keyframes = new[] { 6.0f, 18.0f };
		fog.m_dataObjects = new[] { Color.white, new Color(0.1f, 0.1f, 0.3f) };

		// A water volume and a crate dropped into it.
		GameObject water = new GameObject("Water");
		water.AddComponent<BoxCollider>().isTrigger = true;
		water.transform.localScale = new Vector3(20, 4, 20);
		water.transform.position = new Vector3(0, -2, 0);
		water.AddComponent<SurfaceEffectReceiver>().m_surfaceType = SurfaceEffectTable.SurfaceType.Water;

		GameObject crate = new GameObject("Crate");
		crate.transform.position = new Vector3(0, 2, 0);
		crate.AddComponent<BoxCollider>();
		crate.AddComponent<MIVIRO.WaterBuoyancyController>();
		crate.GetComponent<MIVIRO.WaterDetectionController>().WaterEnterHandlers += (sender, e) => Console.WriteLine("Crate entered " + e.WaterCollider.name);
		Time.fixedDeltaTime = 0.005f;

		for (int second = 1; second <= 8; ++second)
		{
			Host.RunFor(1.0f);
			Console.WriteLine(string.Format("{0}s: hour {1:F1}, fog {2}, crate at height {3:F2}",
				second, clock.GetTimeOfDay(), RenderSettings.fogColor, crate.transform.position.y));
		}
	}
}
