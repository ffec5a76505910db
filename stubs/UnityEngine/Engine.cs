// Part of the stand-in of the Unity engine (UnityEngine.dll).
// Covers the engine's inner work (internal only): the object lists, the lifecycle (Awake, OnEnable, OnDisable,
// OnDestroy), Instantiate, Destroy, scene loading, coroutines and Invoke, the contacts the player keeps up (their
// Stay messages), and one frame in Unity's order.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Reflection;

namespace UnityEngine
{
	internal static class Engine
	{
		// every GameObject and Component not destroyed, in creation order (scene objects and assets)
		internal static List<GameObject> gameObjects = new List<GameObject>();
		internal static List<Component> components = new List<Component>();

		internal static int frame;
		internal static int fixedStep;
		static float fixedAccumulator;
		internal static bool inOnGUI;

		// a scene is being built: Awake/OnEnable wait until it is done
		internal static bool building;
		static List<Component> builtComponents = new List<Component>();

		static List<Coroutine> coroutines = new List<Coroutine>();
		static List<PendingInvoke> invokes = new List<PendingInvoke>();
		static List<PendingDestroy> destroys = new List<PendingDestroy>();
		static List<PendingLoad> loads = new List<PendingLoad>();

		class PendingInvoke
		{
			internal MonoBehaviour owner;
			internal string method;
			internal float due;
		}

		class PendingDestroy
		{
			internal Object target;
			internal float due;
		}

		// a contact the player keeps up: its Stay message goes to the target at each physics step, as Unity sends
		// OnTriggerStay/OnCollisionStay while two objects touch
		internal class Contact
		{
			internal GameObject target, other;
			internal string message;
			internal object with;
		}

		internal static List<Contact> contacts = new List<Contact>();

		class PendingLoad
		{
			internal string name;
			internal int index;
			internal bool additive;
		}

		internal static bool LoadPending { get { return loads.Count > 0; } }

		// ---- lifecycle ----

		// a component was added by AddComponent
		internal static void Added(Component c)
		{
			GameObject go = c.m_gameObject;
			if (go.IsAsset) return;
			if (building) builtComponents.Add(c);
			else if (go.m_active) Awake(c);
		}

		internal static void Awake(Component c)
		{
			if (c.awoken || c.destroyed) return;
			c.awoken = true;
			c.EngineAwake();
			Behaviour b = c as Behaviour;
			if ((object)b != null) Refresh(b);
		}

		// OnEnable/OnDisable as the behaviour's state now asks
		internal static void Refresh(Behaviour b)
		{
			GameObject go = b.m_gameObject;
			bool want = b.awoken && !b.destroyed && b.m_enabled && go.m_active && go.InScene;
			if (want && !b.live)
			{
				b.live = true;
				b.EngineEnable();
			}
			else if (!want && b.live)
			{
				b.live = false;
				b.EngineDisable();
			}
		}

		internal static void Activated(GameObject go)
		{
			if (building)
			{
				builtComponents.AddRange(go.components);
				return;
			}
			foreach (Component c in go.components.ToArray())
			{
				if (!go.m_active) return;
				if (!c.awoken) Awake(c);
				else if (c is Behaviour) Refresh((Behaviour)c);
			}
		}

		internal static void Deactivated(GameObject go)
		{
			foreach (Component c in go.components.ToArray())
			{
				if (c is Behaviour) Refresh((Behaviour)c);
				if (c is MonoBehaviour) StopCoroutines((MonoBehaviour)c, null);
			}
		}

		// ---- destroy ----

		internal static void Destroy(Object obj, float t)
		{
			if ((object)obj == null) return;
			GameObject go = obj as GameObject ?? (obj is Component ? ((Component)obj).m_gameObject : null);
			if ((object)go != null && go.IsAsset)
			{
				Debug.LogError("Destroying assets is not permitted to avoid data loss.");
				return;
			}
			destroys.Add(new PendingDestroy { target = obj, due = Time.s_time + t });
		}

		internal static void DestroyNow(Object obj)
		{
			if (obj.destroyed) return;
			GameObject go = obj as GameObject;
			if ((object)go != null)
			{
				DestroyGameObject(go, true);
				return;
			}
			Component c = obj as Component;
			if ((object)c != null)
			{
				if (c is Transform)
				{
					Debug.LogError("Can't destroy Transform component of '" + c.name + "'. If you want to destroy the game object, please call 'Destroy' on the game object instead. Destroying the transform component is not allowed.");
					return;
				}
				DestroyComponent(c, true);
				return;
			}
			obj.destroyed = true;
		}

		static void DestroyGameObject(GameObject go, bool messages)
		{
			if (go.destroyed) return;
			foreach (Component c in go.components.ToArray())
			{
				if (!(c is Transform)) DestroyComponent(c, messages);
			}
			foreach (Transform child in go.transform.children.ToArray()) DestroyGameObject(child.m_gameObject, messages);
			Transform t = go.transform;
			if ((object)t.m_parent != null) t.m_parent.children.Remove(t);
			t.m_parent = null;
			DestroyComponent(t, false);
			go.destroyed = true;
			gameObjects.Remove(go);
		}

		static void DestroyComponent(Component c, bool messages)
		{
			if (c.destroyed) return;
			if (messages)
			{
				Behaviour b = c as Behaviour;
				if ((object)b != null && b.live)
				{
					b.live = false;
					b.EngineDisable();
				}
				if (c.awoken) c.EngineDestroy();
			}
			if (c is MonoBehaviour) StopCoroutines((MonoBehaviour)c, null);
			c.destroyed = true;
			c.m_gameObject.components.Remove(c);
			components.Remove(c);
		}

		// ---- instantiate ----

		internal static Object Instantiate(Object original, bool placed, Vector3 position, Quaternion rotation)
		{
			if ((object)original == null) throw new ArgumentException("The Object you want to instantiate is null.");
			GameObject source = original as GameObject;
			if ((object)source == null && original is Component) source = ((Component)original).m_gameObject;
			if ((object)source == null)
			{
				Object copy = original.MemberwiseCopy();
				copy.destroyed = false;
				copy.m_name = original.m_name + "(Clone)";
				return copy;
			}

			Dictionary<object, object> map = new Dictionary<object, object>(ReferenceEqualityComparer.Instance);
			List<KeyValuePair<Component, Component>> pairs = new List<KeyValuePair<Component, Component>>();
			GameObject root = CloneTree(source, map, pairs);
			root.m_name = source.m_name + "(Clone)";
			Transform rt = root.transform;
			rt.m_localPosition = placed ? position : source.transform.position;
			rt.m_localRotation = placed ? rotation : source.transform.rotation;
			rt.m_localScale = source.transform.m_localScale;
			foreach (KeyValuePair<Component, Component> pair in pairs) CopyFields(pair.Key, pair.Value, map);

			// a live object: Awake and OnEnable now (or when the scene being built is done)
			foreach (KeyValuePair<Component, Component> pair in pairs)
			{
				Component c = pair.Value;
				if (building) builtComponents.Add(c);
				else if (c.m_gameObject.m_active && !c.m_gameObject.destroyed) Awake(c);
			}
			object result;
			map.TryGetValue(original, out result);
			return (Object)result;
		}

		static GameObject CloneTree(GameObject source, Dictionary<object, object> map, List<KeyValuePair<Component, Component>> pairs)
		{
			GameObject clone = new GameObject(source.m_name, false);
			clone.m_active = source.m_active;
			clone.layer = source.layer;
			clone.tag = source.tag;
			map[source] = clone;
			Transform st = source.transform, ct = clone.transform;
			map[st] = ct;
			ct.m_localPosition = st.m_localPosition;
			ct.m_localRotation = st.m_localRotation;
			ct.m_localScale = st.m_localScale;
			foreach (Component c in source.components.ToArray())
			{
				if (c is Transform || c.destroyed) continue;
				Component copy = clone.CreateComponent(c.GetType());
				map[c] = copy;
				pairs.Add(new KeyValuePair<Component, Component>(c, copy));
			}
			foreach (Transform child in st.children.ToArray())
			{
				GameObject childClone = CloneTree(child.m_gameObject, map, pairs);
				childClone.transform.m_parent = ct;
				ct.children.Add(childClone.transform);
			}
			return clone;
		}

		static readonly Assembly engineAssembly = typeof(Object).Assembly;

		// the serialized fields: all fields of the engine's own components (but their [NonSerialized] runtime state),
		// the public ones of the game's scripts
		static void CopyFields(Component source, Component copy, Dictionary<object, object> map)
		{
			Behaviour sb = source as Behaviour;
			if ((object)sb != null) ((Behaviour)copy).m_enabled = sb.m_enabled;
			for (Type t = source.GetType(); t != null; t = t.BaseType)
			{
				if (t == typeof(MonoBehaviour) || t == typeof(Behaviour) || t == typeof(Component) || t == typeof(Object)) break;
				bool engineType = t.Assembly == engineAssembly;
				foreach (FieldInfo f in t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
				{
					if (f.IsDefined(typeof(NonSerializedAttribute), false) || f.IsInitOnly) continue;
					// The game's private fields are skipped even with [SerializeField], which
					// Unity does copy, so only public fields of serializable types carry over to
					// the clone.
					if (!engineType && (!f.IsPublic || !Serializable(f.FieldType))) continue;
					f.SetValue(copy, Remap(f.GetValue(source), map));
				}
			}
		}

		static bool Serializable(Type type)
		{
			if (type.IsPrimitive || type.IsEnum || type == typeof(string)) return true;
			if (typeof(Object).IsAssignableFrom(type)) return true;
			if (type.IsArray) return type.GetArrayRank() == 1 && Serializable(type.GetElementType());
			if (type.IsGenericType) return type.GetGenericTypeDefinition() == typeof(List<>) && Serializable(type.GetGenericArguments()[0]);
			if (type.Assembly == engineAssembly) return true;
			if (typeof(Delegate).IsAssignableFrom(type) || type.IsInterface || type.IsAbstract) return false;
			return type.IsDefined(typeof(SerializableAttribute), false) && !(type.Namespace ?? "").StartsWith("System", StringComparison.Ordinal);
		}

		static object Remap(object value, Dictionary<object, object> map)
		{
			if (value == null) return null;
			object mapped;
			if (value is Object) return map.TryGetValue(value, out mapped) ? mapped : value;
			Array array = value as Array;
			if (array != null)
			{
				Array copy = Array.CreateInstance(array.GetType().GetElementType(), array.Length);
				for (int i = 0; i < array.Length; i++) copy.SetValue(Remap(array.GetValue(i), map), i);
				return copy;
			}
			Type type = value.GetType();
			if (type.IsGenericType && type.GetGenericTypeDefinition() == typeof(List<>))
			{
				IList list = (IList)value;
				IList copy = (IList)Activator.CreateInstance(type);
				foreach (object item in list) copy.Add(Remap(item, map));
				return copy;
			}
			// a [Serializable] class of the game's: a copy of its own, as Unity serializes it by value
			if (type.IsClass && type != typeof(string) && type.Assembly != engineAssembly && Serializable(type))
			{
				object copy = Activator.CreateInstance(type, true);
				// Only public fields are copied, so a private [SerializeField] field of a nested
				// class comes out at its default, unlike Unity.
				foreach (FieldInfo f in type.GetFields(BindingFlags.Instance | BindingFlags.Public))
				{
					if (!f.IsDefined(typeof(NonSerializedAttribute), false) && !f.IsInitOnly && Serializable(f.FieldType)) f.SetValue(copy, Remap(f.GetValue(value), map));
				}
				return copy;
			}
			return value;
		}

		// ---- scenes ----

		internal static void RequestLoad(string name, int index, bool additive)
		{
			loads.Add(new PendingLoad { name = name, index = index, additive = additive });
		}

		internal static int SceneIndex(string name)
		{
			return Host.Scenes == null ? -1 : Array.IndexOf(Host.Scenes, name);
		}

		internal static void LoadNow(string name, int index, bool additive)
		{
			if (index < 0 || Host.Scenes == null || index >= Host.Scenes.Length)
			{
				Debug.LogError("Level '" + name + "' (" + index + ") couldn't be loaded because it has not been added to the build settings.\n"
					+ "To add a level to the build settings use the menu File->Build Settings...");
				return;
			}
			name = Host.Scenes[index];
			if (!additive)
			{
				foreach (GameObject go in gameObjects.ToArray())
				{
					if (!go.destroyed && (object)go.transform.m_parent == null && !go.isPrefab && !go.persistent) DestroyGameObject(go, true);
				}
				Application.s_loadedLevel = index;
				Application.s_loadedLevelName = name;
				Time.s_timeSinceLevelLoad = 0f;
			}
			building = true;
			builtComponents = new List<Component>();
			try
			{
				// The scene is whatever the Host.BuildScene callback creates, not a loaded scene
				// file, so with no callback set a non-additive load just empties the scene.
				if (Host.BuildScene != null) Host.BuildScene(name);
			}
			catch (Exception e)
			{
				Debug.LogException(e);
			}
			finally
			{
				building = false;
			}
			foreach (Component c in builtComponents.ToArray())
			{
				if (c.destroyed || !c.m_gameObject.m_active || !c.m_gameObject.InScene) continue;
				if (!c.awoken) Awake(c);
				else if (c is Behaviour) Refresh((Behaviour)c);
			}
			builtComponents = new List<Component>();
			if (!additive)
			{
				foreach (Component c in components.ToArray())
				{
					MonoBehaviour mb = c as MonoBehaviour;
					if ((object)mb != null && mb.live && !mb.destroyed) Messages.Send(mb, "OnLevelWasLoaded", index);
				}
			}
		}

		// ---- coroutines and Invoke ----

		internal static Coroutine StartCoroutine(MonoBehaviour owner, IEnumerator routine, string methodName)
		{
			if (routine == null) return null;
			if (!owner.m_gameObject.m_active || owner.destroyed)
			{
				Debug.LogError("Coroutine couldn't be started because the the game object '" + owner.name + "' is inactive!");
				return null;
			}
			Coroutine co = new Coroutine { owner = owner, routine = routine, methodName = methodName };
			coroutines.Add(co);
			Advance(co);
			return co;
		}

		internal static void StopCoroutines(MonoBehaviour owner, string methodName)
		{
			foreach (Coroutine co in coroutines)
			{
				if (ReferenceEquals(co.owner, owner) && (methodName == null || co.methodName == methodName)) co.done = true;
			}
			coroutines.RemoveAll(co => co.done);
		}

		// runs the coroutine up to its next yield, and notes what it waits for
		static void Advance(Coroutine co)
		{
			if (co.done) return;
			bool more = false;
			try
			{
				more = co.routine.MoveNext();
			}
			catch (Exception e)
			{
				Debug.LogException(e);
			}
			if (co.done) return;
			if (!more || co.owner.destroyed)
			{
				Finish(co);
				return;
			}
			object y = co.routine.Current;
			co.waitFrame = frame;
			co.wait = Coroutine.Wait.NextFrame;
			if (y is WaitForSeconds)
			{
				co.wait = Coroutine.Wait.Seconds;
				co.waitUntil = Time.s_time + ((WaitForSeconds)y).m_Seconds;
			}
			else if (y is WaitForFixedUpdate)
			{
				co.wait = Coroutine.Wait.FixedUpdate;
				co.waitFixedStep = fixedStep;
			}
			else if (y is WWW)
			{
				co.wait = Coroutine.Wait.Download;
				co.waitWWW = (WWW)y;
			}
			else if (y is Coroutine || y is IEnumerator)
			{
				Coroutine nested = y as Coroutine ?? StartCoroutine(co.owner, (IEnumerator)y, null);
				if (nested != null && !nested.done)
				{
					co.wait = Coroutine.Wait.Coroutine;
					co.waitCoroutine = nested;
				}
			}
		}

		static void Finish(Coroutine co)
		{
			co.done = true;
			coroutines.Remove(co);
			// a coroutine waiting on this one goes on at once
			foreach (Coroutine waiting in coroutines.ToArray())
			{
				if (!waiting.done && waiting.wait == Coroutine.Wait.Coroutine && ReferenceEquals(waiting.waitCoroutine, co))
				{
					waiting.wait = Coroutine.Wait.NextFrame;
					if (OwnerRuns(waiting)) Advance(waiting);
				}
			}
		}

		static bool OwnerRuns(Coroutine co)
		{
			return !co.owner.destroyed && co.owner.m_gameObject.m_active;
		}

		static void ResumeCoroutines(bool afterFixedUpdate)
		{
			foreach (Coroutine co in coroutines.ToArray())
			{
				if (co.done) continue;
				if (!OwnerRuns(co))
				{
					co.done = true;
					continue;
				}
				bool ready;
				switch (co.wait)
				{
					case Coroutine.Wait.FixedUpdate: ready = afterFixedUpdate && fixedStep > co.waitFixedStep; break;
					case Coroutine.Wait.Coroutine: ready = false; break;
					case Coroutine.Wait.Seconds: ready = !afterFixedUpdate && frame > co.waitFrame && Time.Reached(co.waitUntil); break;
					case Coroutine.Wait.Download: ready = !afterFixedUpdate && frame > co.waitFrame && co.waitWWW.isDone; break;
					default: ready = !afterFixedUpdate && frame > co.waitFrame; break;
				}
				if (ready) Advance(co);
			}
			coroutines.RemoveAll(co => co.done);
		}

		internal static void Invoke(MonoBehaviour owner, string method, float time)
		{
			invokes.Add(new PendingInvoke { owner = owner, method = method, due = Time.s_time + time });
		}

		static void RunInvokes()
		{
			foreach (PendingInvoke inv in invokes.ToArray())
			{
				if (inv.owner.destroyed)
				{
					invokes.Remove(inv);
					continue;
				}
				if (!Time.Reached(inv.due)) continue;
				invokes.Remove(inv);
				MethodInfo m = Messages.Find(inv.owner.GetType(), inv.method, false);
				if (m == null) Debug.LogError("Trying to Invoke method: " + inv.owner.GetType().Name + "." + inv.method + " couldn't be called.");
				else Messages.Invoke(inv.owner, m, null);
			}
		}

		// ---- one frame ----

		static IEnumerable<MonoBehaviour> Running()
		{
			foreach (Component c in components.ToArray())
			{
				MonoBehaviour mb = c as MonoBehaviour;
				if ((object)mb != null && mb.live && mb.started && !mb.destroyed) yield return mb;
			}
		}

		static void SendAll(string message)
		{
			foreach (MonoBehaviour mb in Running())
			{
				if (mb.live && !mb.destroyed) Messages.Send(mb, message);
			}
		}

		static void RunStarts()
		{
			for (int pass = 0; pass < 10; pass++)
			{
				bool any = false;
				foreach (Component c in components.ToArray())
				{
					MonoBehaviour mb = c as MonoBehaviour;
					if ((object)mb == null || !mb.live || mb.started || mb.destroyed) continue;
					any = true;
					mb.started = true;
					object result = Messages.Send(mb, "Start");
					IEnumerator routine = result as IEnumerator;
					if (routine != null && !mb.destroyed) StartCoroutine(mb, routine, "Start");
				}
				if (!any) break;
			}
		}

		internal static void Step()
		{
			frame++;
			Time.s_unscaledTime += Host.FrameStep;
			Time.s_deltaTime = Host.FrameStep * Time.s_timeScale;
			Time.s_time += Time.s_deltaTime;
			Time.s_timeSinceLevelLoad += Time.s_deltaTime;
			Input.BeginFrame();

			RunStarts();

			if (Time.s_timeScale > 0f && Time.s_fixedDeltaTime > 0f)
			{
				fixedAccumulator += Time.s_deltaTime;
				int steps = 0;
				// At most 10 fixed steps run in one frame and any time left over is dropped,
				// unlike Unity, which limits catching up by Time.maximumDeltaTime.
				while (fixedAccumulator >= Time.s_fixedDeltaTime - 1e-6f && steps < 10)
				{
					fixedAccumulator -= Time.s_fixedDeltaTime;
					steps++;
					fixedStep++;
					Time.inFixedUpdate = true;
					try
					{
						SendAll("FixedUpdate");
						SendContacts();
					}
					finally
					{
						Time.inFixedUpdate = false;
					}
					ResumeCoroutines(true);
				}
				if (steps == 10) fixedAccumulator = 0f;
			}

			SendAll("Update");
			ResumeCoroutines(false);
			RunInvokes();
			SendAll("LateUpdate");

			GUI.BeginPass();
			inOnGUI = true;
			try
			{
				// OnGUI runs once per frame here, while Unity calls it several times a frame, once
				// for each GUI event such as layout and repaint.
				foreach (MonoBehaviour mb in Running())
				{
					if (!mb.live || mb.destroyed || !Messages.Has(mb, "OnGUI")) continue;
					GUI.BeginScript();
					Messages.Send(mb, "OnGUI");
				}
			}
			finally
			{
				inOnGUI = false;
				GUI.EndPass();
			}

			EndOfFrame();
		}

		static void SendContacts()
		{
			contacts.RemoveAll(c => !c.target || !c.other);
			foreach (Contact c in contacts.ToArray()) Host.SendMessage(c.target, c.message, c.with);
		}

		static void EndOfFrame()
		{
			DestroyDue();
			while (loads.Count > 0)
			{
				PendingLoad load = loads[0];
				loads.RemoveAt(0);
				LoadNow(load.name, load.index, load.additive);
				// what the new scene's Awakes destroyed (a kept singleton's copy) is gone before its Starts, as in Unity
				DestroyDue();
			}
		}

		static void DestroyDue()
		{
			for (int pass = 0; pass < 10; pass++)
			{
				PendingDestroy[] due = destroys.FindAll(d => Time.Reached(d.due)).ToArray();
				if (due.Length == 0) break;
				foreach (PendingDestroy d in due)
				{
					destroys.Remove(d);
					DestroyNow(d.target);
				}
			}
		}

		// a fresh engine: every object gone without messages, nothing pending
		internal static void Reset()
		{
			// the assets (prefabs) stay
			foreach (GameObject go in gameObjects.ToArray())
			{
				if (!go.destroyed && (object)go.transform.m_parent == null && !go.isPrefab) DestroyGameObject(go, false);
			}
			coroutines.Clear();
			invokes.Clear();
			destroys.Clear();
			loads.Clear();
			contacts.Clear();
			builtComponents = new List<Component>();
			building = false;
			inOnGUI = false;
			frame = 0;
			fixedStep = 0;
			fixedAccumulator = 0f;
		}
	}
}
