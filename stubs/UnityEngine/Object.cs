// Part of the stand-in of the Unity engine (UnityEngine.dll).
// Covers the object model: Object, GameObject, Component, Behaviour, Transform, and the HideInInspector and
// RequireComponent attributes. The lifecycle work (Awake, OnEnable, Destroy, Instantiate) is in Engine.cs.
using System;
using System.Collections;
using System.Collections.Generic;

namespace UnityEngine
{
	public class Object
	{
		internal string m_name = "";
		internal bool destroyed;

		public string name
		{
			get
			{
				Component c = this as Component;
				if ((object)c != null && (object)c.m_gameObject != null) return c.m_gameObject.m_name;
				return m_name;
			}
			set
			{
				Component c = this as Component;
				if ((object)c != null && (object)c.m_gameObject != null) c.m_gameObject.m_name = value;
				else m_name = value;
			}
		}

		// Unity: a destroyed object compares equal to null
		public static bool operator ==(Object a, Object b)
		{
			bool aNull = (object)a == null, bNull = (object)b == null;
			if (aNull && bNull) return true;
			if (bNull) return a.destroyed;
			if (aNull) return b.destroyed;
			return ReferenceEquals(a, b);
		}

		public static bool operator !=(Object a, Object b) { return !(a == b); }

		public override bool Equals(object other)
		{
			Object o = other as Object;
			if ((object)o == null && other != null) return false;
			return this == o;
		}

		public override int GetHashCode() { return System.Runtime.CompilerServices.RuntimeHelpers.GetHashCode(this); }

		public static implicit operator bool(Object exists) { return (object)exists != null && !exists.destroyed; }

		internal Object MemberwiseCopy() { return (Object)MemberwiseClone(); }

		public static Object Instantiate(Object original) { return Engine.Instantiate(original, false, Vector3.zero, Quaternion.identity); }

		public static Object Instantiate(Object original, Vector3 position, Quaternion rotation)
		{
			return Engine.Instantiate(original, true, position, rotation);
		}

		public static void Destroy(Object obj) { Engine.Destroy(obj, 0f); }

		public static void Destroy(Object obj, float t) { Engine.Destroy(obj, t); }

		public static void DontDestroyOnLoad(Object target)
		{
			GameObject go = target as GameObject;
			if ((object)go == null && target is Component) go = ((Component)target).m_gameObject;
			if ((object)go == null) return;
			go.transform.Root.gameObject.persistent = true;
		}

		public static Object FindObjectOfType(Type type)
		{
			Object[] found = FindObjectsOfType(type);
			return found.Length > 0 ? found[0] : null;
		}

		public static Object[] FindObjectsOfType(Type type)
		{
			List<Object> found = new List<Object>();
			if (type == typeof(GameObject))
			{
				foreach (GameObject go in Engine.gameObjects)
				{
					if (go.InScene && go.m_active) found.Add(go);
				}
			}
			else
			{
				foreach (Component c in Engine.components)
				{
					if (!c.destroyed && type.IsInstanceOfType(c) && c.m_gameObject.InScene && c.m_gameObject.m_active) found.Add(c);
				}
			}
			Array result = Array.CreateInstance(type, found.Count);
			for (int i = 0; i < found.Count; i++) result.SetValue(found[i], i);
			return (Object[])result;
		}
	}

	public sealed class GameObject : Object
	{
		internal List<Component> components = new List<Component>();
		Transform m_transform;
		internal bool m_active = true;
		internal bool isPrefab;     // an asset root made by Host.NewPrefab
		internal bool persistent;   // DontDestroyOnLoad
		int m_layer;
		string m_tag = "Untagged";

		public GameObject(string name) : this(name, false) { }

		internal GameObject(string name, bool prefab)
		{
			m_name = name;
			isPrefab = prefab;
			m_transform = new Transform();
			AttachComponent(m_transform);
			Engine.gameObjects.Add(this);
		}

		public Transform transform { get { return m_transform; } }

		// an asset: its root was made by Host.NewPrefab
		internal bool IsAsset { get { return m_transform.Root.gameObject.isPrefab; } }

		// a live object of the scene
		internal bool InScene { get { return !destroyed && !IsAsset; } }

		/// <summary>
		/// Unity accepts only layers 0 to 31 and reports an error for any other value; this setter
		/// stores any integer without a check.
		/// </summary>
		public int layer { get { return m_layer; } set { m_layer = value; } }

		/// <summary>
		/// Unity rejects a tag that is not defined in its tag manager with an error, in this setter
		/// and in CompareTag. This stub stores any string, and CompareTag only compares the
		/// strings.
		/// </summary>
		public string tag { get { return m_tag; } set { m_tag = value; } }

		public bool active
		{
			get { return m_active; }
			set
			{
				if (m_active == value) return;
				m_active = value;
				if (!InScene) return;
				if (value) Engine.Activated(this);
				else Engine.Deactivated(this);
			}
		}

		public void SetActiveRecursively(bool state)
		{
			active = state;
			foreach (Transform child in m_transform.children.ToArray()) child.gameObject.SetActiveRecursively(state);
		}

		public Animation animation { get { return GetComponent<Animation>(); } }
		public Camera camera { get { return GetComponent<Camera>(); } }
		public Renderer renderer { get { return GetComponent<Renderer>(); } }
		public Rigidbody rigidbody { get { return GetComponent<Rigidbody>(); } }

		/// <summary>
		/// Empty body: Unity poses the object as the clip would at that time, but this stub leaves
		/// every transform unchanged.
		/// </summary>
		public void SampleAnimation(AnimationClip animation, float time) { }

		public T AddComponent<T>() where T : Component { return (T)AddComponent(typeof(T)); }

		public Component AddComponent(Type componentType)
		{
			foreach (RequireComponent req in componentType.GetCustomAttributes(typeof(RequireComponent), true))
			{
				if (req.m_Type0 != null && (object)GetComponent(req.m_Type0) == null) AddComponent(req.m_Type0);
			}
			Component c = CreateComponent(componentType);
			// as Unity, a collider added to an object with a mesh takes its shape from the mesh
			Collider collider = c as Collider;
			MeshFilter filter = GetComponent<MeshFilter>();
			if ((object)collider != null && filter && filter.m_Mesh) collider.Fit(filter.m_Mesh);
			Engine.Added(c);
			return c;
		}

		// a component on this object, no messages
		internal Component CreateComponent(Type componentType)
		{
			Component c = (Component)Activator.CreateInstance(componentType, true);
			AttachComponent(c);
			return c;
		}

		void AttachComponent(Component c)
		{
			c.m_gameObject = this;
			components.Add(c);
			Engine.components.Add(c);
		}

		internal Component GetComponent(Type type)
		{
			foreach (Component c in components)
			{
				if (!c.destroyed && type.IsInstanceOfType(c)) return c;
			}
			return null;
		}

		public T GetComponent<T>()
		{
			foreach (Component c in components)
			{
				if (!c.destroyed && c is T) return (T)(object)c;
			}
			return default(T);
		}

		// self first, then depth first; components of inactive objects are skipped (each object by its own flag, as Unity 3)
		public T GetComponentInChildren<T>()
		{
			T found = m_active ? GetComponent<T>() : default(T);
			if (found != null) return found;
			foreach (Transform child in m_transform.children)
			{
				found = child.gameObject.GetComponentInChildren<T>();
				if (found != null) return found;
			}
			return default(T);
		}

		public T[] GetComponentsInChildren<T>() { return GetComponentsInChildren<T>(false); }

		internal T[] GetComponentsInChildren<T>(bool includeInactive)
		{
			List<T> found = new List<T>();
			CollectInChildren(found, includeInactive);
			return found.ToArray();
		}

		void CollectInChildren<T>(List<T> found, bool includeInactive)
		{
			if (includeInactive || m_active)
			{
				foreach (Component c in components)
				{
					if (!c.destroyed && c is T) found.Add((T)(object)c);
				}
			}
			foreach (Transform child in m_transform.children) child.gameObject.CollectInChildren(found, includeInactive);
		}

		// by name among active scene objects, or by path "a/b" (a trailing part of the path), or "/a/b" from a root
		public static GameObject Find(string name)
		{
			if (name == null) return null;
			bool fromRoot = name.StartsWith("/");
			string[] parts = (fromRoot ? name.Substring(1) : name).Split('/');
			foreach (GameObject go in Engine.gameObjects)
			{
				if (!go.InScene || !go.m_active) continue;
				Transform t = go.m_transform;
				bool match = true;
				for (int i = parts.Length - 1; i >= 0; i--)
				{
					if ((object)t == null || t.gameObject.m_name != parts[i])
					{
						match = false;
						break;
					}
					t = t.m_parent;
				}
				if (match && (!fromRoot || (object)t == null)) return go;
			}
			return null;
		}

		public static GameObject[] FindGameObjectsWithTag(string tag)
		{
			List<GameObject> found = new List<GameObject>();
			foreach (GameObject go in Engine.gameObjects)
			{
				if (go.InScene && go.m_active && go.m_tag == tag) found.Add(go);
			}
			return found.ToArray();
		}
	}

	public class Component : Object
	{
		internal GameObject m_gameObject;
		internal bool awoken;

		public GameObject gameObject { get { return m_gameObject; } }
		public Transform transform { get { return m_gameObject.transform; } }

		public string tag { get { return m_gameObject.tag; } set { m_gameObject.tag = value; } }

		public bool CompareTag(string tag) { return m_gameObject.tag == tag; }

		public T GetComponent<T>() { return m_gameObject.GetComponent<T>(); }
		public T GetComponentInChildren<T>() { return m_gameObject.GetComponentInChildren<T>(); }
		public T[] GetComponentsInChildren<T>() { return m_gameObject.GetComponentsInChildren<T>(false); }
		public T[] GetComponentsInChildren<T>(bool includeInactive) { return m_gameObject.GetComponentsInChildren<T>(includeInactive); }

		public Animation animation { get { return GetComponent<Animation>(); } }
		public AudioSource audio { get { return GetComponent<AudioSource>(); } }
		public Camera camera { get { return GetComponent<Camera>(); } }
		public Collider collider { get { return GetComponent<Collider>(); } }
		public GUITexture guiTexture { get { return GetComponent<GUITexture>(); } }
		public Renderer renderer { get { return GetComponent<Renderer>(); } }
		public Rigidbody rigidbody { get { return GetComponent<Rigidbody>(); } }

		// engine side of the messages
		internal virtual void EngineAwake() { }
		internal virtual void EngineDestroy() { }
	}

	public class Behaviour : Component
	{
		internal bool m_enabled = true;
		internal bool live;   // OnEnable has run and OnDisable not since

		public bool enabled
		{
			get { return m_enabled; }
			set
			{
				if (m_enabled == value) return;
				m_enabled = value;
				Engine.Refresh(this);
			}
		}

		internal virtual void EngineEnable() { }
		internal virtual void EngineDisable() { }
	}

	public class Transform : Component, IEnumerable
	{
		internal Vector3 m_localPosition = Vector3.zero;
		internal Quaternion m_localRotation = Quaternion.identity;
		internal Vector3 m_localScale = Vector3.one;
		internal Transform m_parent;
		internal List<Transform> children = new List<Transform>();

		internal Transform() { }

		internal Transform Root
		{
			get
			{
				Transform t = this;
				while ((object)t.m_parent != null) t = t.m_parent;
				return t;
			}
		}

		public Transform parent
		{
			get { return m_parent; }
			set
			{
				if (ReferenceEquals(value, m_parent)) return;
				Vector3 worldPosition = position;
				Quaternion worldRotation = rotation;
				Vector3 worldScale = lossyScale;
				if ((object)m_parent != null) m_parent.children.Remove(this);
				m_parent = value;
				if ((object)value != null) value.children.Add(this);
				position = worldPosition;
				rotation = worldRotation;
				m_localScale = (object)m_parent == null ? worldScale : Vector3.Divide(worldScale, m_parent.lossyScale);
			}
		}

		public Vector3 localPosition { get { return m_localPosition; } set { m_localPosition = value; } }
		public Quaternion localRotation { get { return m_localRotation; } set { m_localRotation = value; } }
		public Vector3 localScale { get { return m_localScale; } set { m_localScale = value; } }

		public Vector3 position
		{
			get { return (object)m_parent == null ? m_localPosition : m_parent.TransformPoint(m_localPosition); }
			set { m_localPosition = (object)m_parent == null ? value : m_parent.InverseTransformPoint(value); }
		}

		public Quaternion rotation
		{
			get { return (object)m_parent == null ? m_localRotation : m_parent.rotation * m_localRotation; }
			set { m_localRotation = (object)m_parent == null ? value : Quaternion.Inverse(m_parent.rotation) * value; }
		}

		public Vector3 eulerAngles
		{
			get { return rotation.eulerAngles; }
			set { rotation = Quaternion.Euler(value); }
		}

		public Vector3 localEulerAngles
		{
			get { return m_localRotation.eulerAngles; }
			set { m_localRotation = Quaternion.Euler(value); }
		}

		public Vector3 lossyScale
		{
			get { return (object)m_parent == null ? m_localScale : Vector3.Scale(m_parent.lossyScale, m_localScale); }
		}

		public Vector3 forward { get { return Quaternion.Rotate(rotation, Vector3.forward); } }

		public Vector3 TransformPoint(Vector3 position)
		{
			Vector3 p = Quaternion.Rotate(m_localRotation, Vector3.Scale(position, m_localScale)) + m_localPosition;
			return (object)m_parent == null ? p : m_parent.TransformPoint(p);
		}

		internal Vector3 InverseTransformPoint(Vector3 position)
		{
			Vector3 p = (object)m_parent == null ? position : m_parent.InverseTransformPoint(position);
			return Vector3.Divide(Quaternion.Rotate(Quaternion.Inverse(m_localRotation), p - m_localPosition), m_localScale);
		}

		public Vector3 TransformDirection(Vector3 direction) { return Quaternion.Rotate(rotation, direction); }

		public Vector3 InverseTransformDirection(Vector3 direction) { return Quaternion.Rotate(Quaternion.Inverse(rotation), direction); }

		public void Rotate(Vector3 eulerAngles) { m_localRotation = m_localRotation * Quaternion.Euler(eulerAngles); }

		public int childCount { get { return children.Count; } }

		public Transform GetChild(int index) { return children[index]; }

		// a child by name, or a descendant by path "a/b"
		public Transform Find(string name)
		{
			Transform t = this;
			foreach (string part in name.Split('/'))
			{
				Transform next = null;
				foreach (Transform child in t.children)
				{
					if (child.gameObject.m_name == part)
					{
						next = child;
						break;
					}
				}
				if ((object)next == null) return null;
				t = next;
			}
			return t;
		}

		public Transform FindChild(string name) { return Find(name); }

		public IEnumerator GetEnumerator() { return children.ToArray().GetEnumerator(); }
	}

	[AttributeUsage(AttributeTargets.Field)]
	public sealed class HideInInspector : Attribute
	{
		public HideInInspector() { }
	}

	[AttributeUsage(AttributeTargets.Class, AllowMultiple = true)]
	public sealed class RequireComponent : Attribute
	{
		/// <summary>
		/// Unity's RequireComponent also takes two or three types and keeps them in public fields.
		/// This stub keeps one internal type, which AddComponent adds first when the object lacks
		/// it.
		/// </summary>
		internal Type m_Type0;

		public RequireComponent(Type requiredComponent) { m_Type0 = requiredComponent; }
	}
}
