// Stand-in for the Unity engine's object model (Object, GameObject, Component, Behaviour,
// MonoBehaviour, Transform): a plain replacement so the project's scripts run outside the engine.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;

namespace UnityEngine
{
	/// <summary>
	/// DontSave and HideAndDontSave are 4 and 13 in this stub, unlike Unity, where they are 52 and
	/// 61 and more flags exist.
	/// </summary>
	public enum HideFlags { None = 0, HideInHierarchy = 1, HideInInspector = 2, DontSave = 4, NotEditable = 8, HideAndDontSave = 13 }

	public enum PrimitiveType { Sphere, Capsule, Cylinder, Cube, Plane, Quad }

	public class Object
	{
		// Every live object, in creation order; what FindObjectsOfType searches.
		internal static readonly List<Object> s_objects = new List<Object>();
		internal bool m_destroyed;
		string m_name = "";

		public HideFlags hideFlags;

		public Object()
		{
			s_objects.Add(this);
		}

		public virtual string name
		{
			get { return m_name; }
			set { m_name = value; }
		}

		public override string ToString()
		{
			return name + " (" + GetType().FullName + ")";
		}

		public override bool Equals(object other)
		{
			return ReferenceEquals(this, other) || (other == null && m_destroyed);
		}

		public override int GetHashCode()
		{
			return base.GetHashCode();
		}

		public static bool operator ==(Object a, Object b)
		{
			bool aNull = (object)a == null || a.m_destroyed;
			bool bNull = (object)b == null || b.m_destroyed;
			if (aNull || bNull)
				return aNull && bNull;
			return ReferenceEquals(a, b);
		}

		public static bool operator !=(Object a, Object b)
		{
			return !(a == b);
		}

		public static implicit operator bool(Object o)
		{
			return o != null;
		}

		// Takes effect at the end of the frame.
		public static void Destroy(Object obj)
		{
			// The queue is emptied in Host.Step after rendering, OnGUI and end-of-frame
			// coroutines, which is later than Unity, where destruction comes after Update but
			// before rendering.
			if (obj != null && !Host.s_destroyQueue.Contains(obj))
				Host.s_destroyQueue.Add(obj);
		}

		public static void DestroyImmediate(Object obj, bool allowDestroyingAssets = false)
		{
			if (obj != null)
				obj.DestroyNow();
		}

		internal virtual void DestroyNow()
		{
			m_destroyed = true;
			s_objects.Remove(this);
		}

		// Components and game objects are found only on active objects; other objects always.
		public static Object[] FindObjectsOfType(Type type)
		{
			var found = s_objects.Where(o => type.IsInstanceOfType(o) && !o.m_destroyed && o.IsFindable()).ToList();
			var result = (Object[])Array.CreateInstance(type, found.Count);
			for (int i = 0; i < found.Count; i++)
				result[i] = found[i];
			return result;
		}

		public static Object FindObjectOfType(Type type)
		{
			return FindObjectsOfType(type).FirstOrDefault();
		}

		internal virtual bool IsFindable()
		{
			return true;
		}
	}

	public class Component : Object
	{
		internal GameObject m_gameObject;

		public GameObject gameObject { get { return m_gameObject; } }
		public Transform transform { get { return m_gameObject.transform; } }
		public override string name { get { return m_gameObject.name; } set { m_gameObject.name = value; } }
		public string tag { get { return m_gameObject.tag; } set { m_gameObject.tag = value; } }

		public Camera camera { get { return GetComponent<Camera>(); } }
		public AudioSource audio { get { return GetComponent<AudioSource>(); } }
		public Renderer renderer { get { return GetComponent<Renderer>(); } }
		public Collider collider { get { return GetComponent<Collider>(); } }
		public Rigidbody rigidbody { get { return GetComponent<Rigidbody>(); } }

		public T GetComponent<T>() where T : class { return m_gameObject.GetComponent<T>(); }
		public Component GetComponent(Type type) { return m_gameObject.GetComponent(type); }
		public T[] GetComponents<T>() where T : class { return m_gameObject.GetComponents<T>(); }
		public T GetComponentInChildren<T>() where T : class { return m_gameObject.GetComponentInChildren<T>(); }
		public T[] GetComponentsInChildren<T>() where T : class { return m_gameObject.GetComponentsInChildren<T>(); }

		internal override bool IsFindable()
		{
			return m_gameObject.activeInHierarchy;
		}

		internal override void DestroyNow()
		{
			if (m_destroyed)
				return;
			Host.Send(this, "OnDisable", true);
			if (!(this is Behaviour) || ((Behaviour)this).m_awoken)
				Host.Send(this, "OnDestroy", false);
			// A Transform is removed here like any other component, whereas Unity refuses to
			// destroy a Transform on its own and logs an error.
			m_gameObject.m_components.Remove(this);
			base.DestroyNow();
		}
	}

	public class Behaviour : Component
	{
		bool m_enabled = true;
		internal bool m_awoken;
		internal bool m_started;

		public bool enabled
		{
			get { return m_enabled; }
			set
			{
				if (m_enabled == value)
					return;
				m_enabled = value;
				if (m_awoken && gameObject.activeInHierarchy)
					Host.Send(this, value ? "OnEnable" : "OnDisable", false);
			}
		}

		// Awake once the object is first active, then OnEnable while enabled.
		internal void Activate()
		{
			if (!m_awoken)
			{
				m_awoken = true;
				Host.Send(this, "Awake", false);
			}
			if (m_enabled && !m_destroyed)
				Host.Send(this, "OnEnable", false);
		}
	}

	public class MonoBehaviour : Behaviour
	{
		internal readonly List<Host.Routine> m_routines = new List<Host.Routine>();

		public Coroutine StartCoroutine(IEnumerator routine)
		{
			return StartCoroutine(routine, null);
		}

		Coroutine StartCoroutine(IEnumerator routine, string methodName)
		{
			// The first step runs at once even when the object is inactive; Unity will not start a
			// coroutine on an inactive object and logs an error.
			var r = new Host.Routine { owner = this, body = routine, coroutine = new Coroutine(), methodName = methodName };
			m_routines.Add(r);
			Host.Advance(r);
			return r.coroutine;
		}

		public Coroutine StartCoroutine(string methodName)
		{
			// A name with no such method leaves method null, so Invoke throws
			// NullReferenceException, whereas Unity logs that the coroutine couldn't be started.
			var method = GetType().GetMethod(methodName, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic);
			return StartCoroutine((IEnumerator)method.Invoke(this, null), methodName);
		}

		// Stops the routines that StartCoroutine(string) started with this name.
		public void StopCoroutine(string methodName)
		{
			m_routines.RemoveAll(r => r.methodName == methodName);
		}

		public void StopAllCoroutines()
		{
			m_routines.Clear();
		}
	}

	public sealed class GameObject : Object
	{
		internal readonly List<Component> m_components = new List<Component>();
		bool m_activeSelf = true;
		Transform m_transform;

		/// <summary>
		/// Any string is accepted as a tag in this stub; Unity throws when a tag that is not
		/// defined in the project is set.
		/// </summary>
		public string tag = "Untagged";
		public int layer;

		public GameObject() : this("New Game Object") { }

		public GameObject(string name)
		{
			this.name = name;
			m_transform = new Transform();
			m_transform.m_gameObject = this;
			m_components.Add(m_transform);
		}

		public Transform transform { get { return m_transform; } }
		public GameObject gameObject { get { return this; } }
		public bool activeSelf { get { return m_activeSelf; } }

		public bool activeInHierarchy
		{
			get { return m_activeSelf && !m_destroyed && (m_transform.parent == null || m_transform.parent.gameObject.activeInHierarchy); }
		}

		public Camera camera { get { return GetComponent<Camera>(); } }
		public AudioSource audio { get { return GetComponent<AudioSource>(); } }
		public Renderer renderer { get { return GetComponent<Renderer>(); } }
		public Collider collider { get { return GetComponent<Collider>(); } }
		public Rigidbody rigidbody { get { return GetComponent<Rigidbody>(); } }

		internal override bool IsFindable()
		{
			return activeInHierarchy;
		}

		public T AddComponent<T>() where T : Component
		{
			return (T)AddComponent(typeof(T));
		}

		public Component AddComponent(Type type)
		{
			// [RequireComponent] adds the concrete components this one needs first.
			foreach (RequireComponent req in type.GetCustomAttributes(typeof(RequireComponent), true))
			{
				foreach (var needed in new[] { req.m_Type0, req.m_Type1, req.m_Type2 })
				{
					if (needed != null && !needed.IsAbstract && GetComponent(needed) == null)
						AddComponent(needed);
				}
			}
			var component = (Component)Activator.CreateInstance(type, true);
			component.m_gameObject = this;
			m_components.Add(component);
			if (activeInHierarchy && component is Behaviour)
				((Behaviour)component).Activate();
			return component;
		}

		public T GetComponent<T>() where T : class
		{
			return m_components.FirstOrDefault(c => c is T && !c.m_destroyed) as T;
		}

		public Component GetComponent(Type type)
		{
			return m_components.FirstOrDefault(c => type.IsInstanceOfType(c) && !c.m_destroyed);
		}

		public T[] GetComponents<T>() where T : class
		{
			return m_components.Where(c => !c.m_destroyed).OfType<T>().ToArray();
		}

		// Like the engine: only active objects are searched, starting with this one.
		public T GetComponentInChildren<T>() where T : class
		{
			return GetComponentsInChildren<T>().FirstOrDefault();
		}

		public T[] GetComponentsInChildren<T>() where T : class
		{
			var result = new List<T>();
			Collect(this, result);
			return result.ToArray();
		}

		static void Collect<T>(GameObject obj, List<T> result) where T : class
		{
			if (!obj.activeInHierarchy)
				return;
			result.AddRange(obj.GetComponents<T>());
			foreach (var child in obj.m_transform.m_children.ToList())
				Collect(child.gameObject, result);
		}

		public void SetActive(bool value)
		{
			if (m_activeSelf == value)
				return;
			bool wasActive = activeInHierarchy;
			m_activeSelf = value;
			if (wasActive != activeInHierarchy)
				Host.Propagate(this, value);
		}

		/// <summary>
		/// Every primitive type gets a cube mesh and a BoxCollider in this stub, unlike Unity,
		/// which gives each primitive its own mesh and, for example, a SphereCollider to a sphere.
		/// </summary>
		public static GameObject CreatePrimitive(PrimitiveType type)
		{
			var obj = new GameObject(type.ToString());
			obj.AddComponent<MeshFilter>().sharedMesh = Mesh.Cube();
			obj.AddComponent<Renderer>();
			obj.AddComponent<BoxCollider>();
			return obj;
		}

		internal override void DestroyNow()
		{
			if (m_destroyed)
				return;
			foreach (var child in m_transform.m_children.ToList())
				child.gameObject.DestroyNow();
			foreach (var component in m_components.ToList())
				component.DestroyNow();
			if (m_transform.m_parent != null)
				m_transform.m_parent.m_children.Remove(m_transform);
			base.DestroyNow();
		}
	}

	public class Transform : Component, IEnumerable
	{
		internal Transform m_parent;
		internal readonly List<Transform> m_children = new List<Transform>();

		public Vector3 localPosition;
		public Quaternion localRotation = Quaternion.identity;
		public Vector3 localScale = Vector3.one;

		public Transform parent
		{
			get { return m_parent; }
			set
			{
				// Like the engine, the world position, rotation and scale are kept.
				Vector3 pos = position;
				Quaternion rot = rotation;
				Vector3 scale = lossyScale;
				if (m_parent != null)
					m_parent.m_children.Remove(this);
				m_parent = value;
				if (value != null)
					value.m_children.Add(this);
				position = pos;
				rotation = rot;
				Vector3 parentScale = value == null ? Vector3.one : value.lossyScale;
				localScale = new Vector3(scale.x / parentScale.x, scale.y / parentScale.y, scale.z / parentScale.z);
			}
		}

		public int childCount { get { return m_children.Count; } }
		public Transform GetChild(int index) { return m_children[index]; }
		public IEnumerator GetEnumerator() { return m_children.ToList().GetEnumerator(); }

		public Vector3 position
		{
			get { return m_parent == null ? localPosition : m_parent.TransformPoint(localPosition); }
			set { localPosition = m_parent == null ? value : m_parent.InverseTransformPoint(value); }
		}

		public Quaternion rotation
		{
			get { return m_parent == null ? localRotation : m_parent.rotation * localRotation; }
			set { localRotation = m_parent == null ? value : Quaternion.Inverse(m_parent.rotation) * value; }
		}

		public Vector3 lossyScale
		{
			get { return m_parent == null ? localScale : Vector3.Scale(m_parent.lossyScale, localScale); }
		}

		public Vector3 eulerAngles
		{
			get { return rotation.eulerAngles; }
			set { rotation = Quaternion.Euler(value); }
		}

		/// <summary>
		/// Read-only in this stub, whereas Unity's up, forward and right can be set to turn the
		/// transform.
		/// </summary>
		public Vector3 up { get { return rotation * Vector3.up; } }
		public Vector3 forward { get { return rotation * Vector3.forward; } }
		public Vector3 right { get { return rotation * Vector3.right; } }

		public Vector3 TransformPoint(Vector3 point)
		{
			Vector3 local = localPosition + localRotation * Vector3.Scale(localScale, point);
			return m_parent == null ? local : m_parent.TransformPoint(local);
		}

		public Vector3 InverseTransformPoint(Vector3 point)
		{
			Vector3 local = (m_parent == null ? point : m_parent.InverseTransformPoint(point)) - localPosition;
			local = Quaternion.Inverse(localRotation) * local;
			return new Vector3(local.x / localScale.x, local.y / localScale.y, local.z / localScale.z);
		}

		public Vector3 TransformDirection(Vector3 direction)
		{
			return rotation * direction;
		}

		public void RotateAround(Vector3 point, Vector3 axis, float angle)
		{
			Quaternion q = Quaternion.AngleAxis(angle, axis);
			position = point + q * (position - point);
			rotation = q * rotation;
		}
	}

	[AttributeUsage(AttributeTargets.Class, AllowMultiple = true)]
	public sealed class RequireComponent : Attribute
	{
		public Type m_Type0, m_Type1, m_Type2;
		public RequireComponent(Type requiredComponent) { m_Type0 = requiredComponent; }
		public RequireComponent(Type requiredComponent, Type requiredComponent2) : this(requiredComponent) { m_Type1 = requiredComponent2; }
		public RequireComponent(Type requiredComponent, Type requiredComponent2, Type requiredComponent3) : this(requiredComponent, requiredComponent2) { m_Type2 = requiredComponent3; }
	}

	[AttributeUsage(AttributeTargets.Class)]
	public sealed class ExecuteInEditMode : Attribute { }

	[AttributeUsage(AttributeTargets.Class)]
	public sealed class AddComponentMenu : Attribute
	{
		public AddComponentMenu(string menuName) { }
	}

	[AttributeUsage(AttributeTargets.Method)]
	public sealed class ImageEffectOpaque : Attribute { }

	[AttributeUsage(AttributeTargets.Field)]
	public sealed class SerializeField : Attribute { }

	[AttributeUsage(AttributeTargets.Field)]
	public sealed class RangeAttribute : Attribute
	{
		/// <summary>
		/// The limits are dropped in this stub; Unity's RangeAttribute keeps them in its min and
		/// max fields.
		/// </summary>
		public RangeAttribute(float min, float max) { }
	}
}
