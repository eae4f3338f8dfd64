// Host side of the engine stand-in: not in Unity. It plays the engine's part, calling the scene's
// messages frame by frame (Start, FixedUpdate and physics, Update, coroutines, LateUpdate, camera
// rendering, OnGUI, end of frame, destroys), and lets the host reset the scene between runs.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;

namespace UnityEngine
{
	public static class Host
	{
		internal class Routine
		{
			public MonoBehaviour owner;
			public IEnumerator body;
			public Coroutine coroutine;
			public int frame;
			public string methodName;
		}

		internal static readonly List<Object> s_destroyQueue = new List<Object>();
		static readonly Dictionary<string, MethodInfo> s_methods = new Dictionary<string, MethodInfo>();
		static float s_fixedTime;

		// Runs frames of deltaTime seconds each.
		public static void Run(int frames, float deltaTime = 1f / 60f)
		{
			for (int i = 0; i < frames; i++)
				Step(deltaTime);
		}

		// Runs frames until the given number of seconds of game time has passed.
		public static void RunFor(float seconds, float deltaTime = 1f / 60f)
		{
			Run((int)Math.Ceiling(seconds / deltaTime - 1e-4), deltaTime);
		}

		public static void Step(float deltaTime = 1f / 60f)
		{
			Time.frameCount++;
			Time.realtimeSinceStartup += deltaTime;
			Time.deltaTime = deltaTime * Time.timeScale;
			Time.time += Time.deltaTime;

			foreach (var b in Behaviours())
			{
				if (!b.m_started)
				{
					b.m_started = true;
					Send(b, "Start", true);
				}
			}

			float frameDelta = Time.deltaTime;
			while (s_fixedTime + Time.fixedDeltaTime <= Time.time + 1e-5f)
			{
				s_fixedTime += Time.fixedDeltaTime;
				Time.deltaTime = Time.fixedDeltaTime;
				Broadcast("FixedUpdate");
				Physics.Simulate(Time.fixedDeltaTime);
			}
			Time.deltaTime = frameDelta;

			Broadcast("Update");
			Resume(false, w => w == null || (w is WaitForSeconds && Time.time >= ((WaitForSeconds)w).m_until) || (w is Coroutine && ((Coroutine)w).m_done));
			Broadcast("LateUpdate");
			Camera.RenderAll();
			GUI.s_labels.Clear();
			Broadcast("OnGUI");
			Resume(true, w => w is WaitForEndOfFrame);

			// Objects that OnDestroy destroys go too.
			while (s_destroyQueue.Count > 0)
			{
				var batch = s_destroyQueue.ToList();
				s_destroyQueue.Clear();
				foreach (var obj in batch)
					obj.DestroyNow();
			}
			Input.EndFrame();
		}

		// Sends OnApplicationPause(paused) to the scene, as the engine does when the app is paused.
		public static void PauseApplication(bool paused)
		{
			Broadcast("OnApplicationPause", paused);
		}

		// Calls OnDrawGizmos on the scene, as the editor does, and returns what was drawn.
		public static List<string> DrawGizmos()
		{
			Gizmos.drawn.Clear();
			Broadcast("OnDrawGizmos");
			return Gizmos.drawn;
		}

		// Destroys every object and puts time, input and the device facts back to their defaults.
		public static void Reset()
		{
			foreach (var obj in Object.s_objects.OfType<GameObject>().ToList())
				obj.DestroyNow();
			foreach (var obj in Object.s_objects.ToList())
				obj.DestroyNow();
			s_destroyQueue.Clear();
			s_fixedTime = 0;
			Time.Reset();
			Input.Reset();
			Application.Reset();
			Screen.Reset();
			SystemInfo.Reset();
			RenderSettings.Reset();
			Resources.s_assets.Clear();
			Debug.messages.Clear();
			Debug.isDebugBuild = true;
			GUI.s_labels.Clear();
			RenderTexture.active = null;
			LightmapSettings.lightmaps = new LightmapData[0];
			Physics.gravity = new Vector3(0, -9.81f, 0);
		}

		internal static List<Behaviour> Behaviours()
		{
			return Object.s_objects.OfType<Behaviour>().Where(b => !b.m_destroyed && b.enabled && b.gameObject.activeInHierarchy).ToList();
		}

		internal static void Broadcast(string message, params object[] args)
		{
			foreach (var b in Behaviours())
				Send(b, message, true, args);
		}

		// Calls the named method, public or private, if the component's class has it.
		// With whenEnabled, only an enabled behaviour of an active object gets it.
		internal static void Send(Component c, string message, bool whenEnabled, params object[] args)
		{
			var b = c as Behaviour;
			if (b == null || (whenEnabled && !(b.enabled && b.m_awoken && !b.m_destroyed && b.gameObject.activeInHierarchy)))
				return;
			var method = Find(c.GetType(), message, args.Length);
			if (method == null)
				return;
			try
			{
				method.Invoke(c, args);
			}
			catch (TargetInvocationException e)
			{
				System.Runtime.ExceptionServices.ExceptionDispatchInfo.Capture(e.InnerException).Throw();
			}
		}

		static MethodInfo Find(Type type, string message, int argCount)
		{
			string key = type.FullName + ":" + message + ":" + argCount;
			MethodInfo method;
			if (!s_methods.TryGetValue(key, out method))
			{
				for (var t = type; t != null && method == null; t = t.BaseType)
					method = t.GetMethods(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly)
						.FirstOrDefault(m => m.Name == message && m.GetParameters().Length == argCount);
				s_methods[key] = method;
			}
			return method;
		}

		// Sends OnEnable/OnDisable (and Awake on first activation) through a hierarchy whose
		// active state changed.
		internal static void Propagate(GameObject obj, bool active)
		{
			foreach (var c in obj.GetComponents<Behaviour>())
			{
				if (active)
					c.Activate();
				else
				{
					Send(c, "OnDisable", false);
					if (c is MonoBehaviour)
						((MonoBehaviour)c).m_routines.Clear();
				}
			}
			foreach (Transform child in obj.transform)
			{
				if (child.gameObject.activeSelf)
					Propagate(child.gameObject, active);
			}
		}

		// A routine that yielded during this frame waits for the next one, except for the end of
		// the frame, which comes in the same frame.
		static void Resume(bool endOfFrame, Func<object, bool> ready)
		{
			foreach (var mb in Object.s_objects.OfType<MonoBehaviour>().ToList())
			{
				foreach (var r in mb.m_routines.ToList())
				{
					if (!mb.m_destroyed && mb.gameObject.activeInHierarchy && (endOfFrame || r.frame < Time.frameCount) && ready(r.body.Current))
						Advance(r);
				}
			}
		}

		internal static void Advance(Routine r)
		{
			r.frame = Time.frameCount;
			if (!r.body.MoveNext())
			{
				r.coroutine.m_done = true;
				r.owner.m_routines.Remove(r);
				return;
			}
			var wait = r.body.Current as WaitForSeconds;
			if (wait != null)
				wait.m_until = Time.time + wait.m_seconds;
		}
	}
}
