// Part of the stand-in of the Unity engine (UnityEngine.dll).
// Covers MonoBehaviour (messages by name, coroutines, Invoke, print) and the coroutine types:
// Coroutine, WaitForSeconds, WaitForFixedUpdate. The scheduling is done by Engine each frame.
using System;
using System.Collections;
using System.Reflection;

namespace UnityEngine
{
	public class MonoBehaviour : Behaviour
	{
		bool m_useGUILayout = true;
		internal bool started;

		public bool useGUILayout { get { return m_useGUILayout; } set { m_useGUILayout = value; } }

		public static void print(object message) { Debug.Log(message); }

		public Coroutine StartCoroutine(IEnumerator routine) { return Engine.StartCoroutine(this, routine, null); }

		public Coroutine StartCoroutine(string methodName) { return StartCoroutine(methodName, null, false); }

		public Coroutine StartCoroutine(string methodName, object value) { return StartCoroutine(methodName, value, true); }

		Coroutine StartCoroutine(string methodName, object value, bool withValue)
		{
			MethodInfo method = Messages.Find(GetType(), methodName, withValue);
			if (method == null)
			{
				Debug.LogError("Coroutine '" + methodName + "' couldn't be started!");
				return null;
			}
			object result = Messages.Invoke(this, method, value);
			IEnumerator routine = result as IEnumerator;
			if (routine == null) return null;
			return Engine.StartCoroutine(this, routine, methodName);
		}

		public void StopCoroutine(string methodName) { Engine.StopCoroutines(this, methodName); }

		public void Invoke(string methodName, float time) { Engine.Invoke(this, methodName, time); }

		internal override void EngineAwake() { Messages.Send(this, "Awake"); }
		internal override void EngineEnable() { Messages.Send(this, "OnEnable"); }
		internal override void EngineDisable() { Messages.Send(this, "OnDisable"); }
		internal override void EngineDestroy() { Messages.Send(this, "OnDestroy"); }
	}

	public sealed class Coroutine
	{
		internal MonoBehaviour owner;
		internal IEnumerator routine;
		internal string methodName;
		internal bool done;
		internal Wait wait;
		internal int waitFrame;          // the frame it yielded in
		internal int waitFixedStep;      // the fixed step count it yielded at
		internal float waitUntil;        // WaitForSeconds: game time
		internal WWW waitWWW;
		internal Coroutine waitCoroutine;

		internal enum Wait { NextFrame, Seconds, FixedUpdate, Download, Coroutine }

		internal Coroutine() { }
	}

	public sealed class WaitForSeconds
	{
		internal float m_Seconds;

		public WaitForSeconds(float seconds) { m_Seconds = seconds; }
	}

	public sealed class WaitForFixedUpdate
	{
		public WaitForFixedUpdate() { }
	}

	// Unity's messages: methods called by name on any access level
	internal static class Messages
	{
		static readonly System.Collections.Generic.Dictionary<(Type, string, bool), MethodInfo> cache =
			new System.Collections.Generic.Dictionary<(Type, string, bool), MethodInfo>();

		// the method of that name declared on the type or a base (up to MonoBehaviour): one taking no parameter,
		// or (when oneParameter) preferably one taking one parameter
		internal static MethodInfo Find(Type type, string name, bool oneParameter)
		{
			MethodInfo found;
			if (cache.TryGetValue((type, name, oneParameter), out found)) return found;
			if (oneParameter) found = Find(type, name, 1);
			if (found == null) found = Find(type, name, 0);
			cache[(type, name, oneParameter)] = found;
			return found;
		}

		static MethodInfo Find(Type type, string name, int parameters)
		{
			for (Type t = type; t != null && t != typeof(MonoBehaviour); t = t.BaseType)
			{
				foreach (MethodInfo m in t.GetMethods(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
				{
					if (m.Name == name && !m.IsGenericMethodDefinition && m.GetParameters().Length == parameters) return m;
				}
			}
			return null;
		}

		// calls it, passing arg when it takes a parameter; an exception is logged as Unity does
		internal static object Invoke(object target, MethodInfo method, object arg)
		{
			try
			{
				ParameterInfo[] parameters = method.GetParameters();
				return method.Invoke(target, parameters.Length == 0 ? null : new object[] { arg });
			}
			catch (TargetInvocationException e)
			{
				Debug.LogException(e.InnerException ?? e);
			}
			catch (ArgumentException e)
			{
				Debug.LogException(e);
			}
			return null;
		}

		// a message with no argument, if the behaviour has it
		internal static object Send(MonoBehaviour target, string name)
		{
			MethodInfo method = Find(target.GetType(), name, false);
			return method == null ? null : Invoke(target, method, null);
		}

		// a message with an argument (taken if the method has a parameter); one written as an IEnumerator runs as a
		// coroutine, as Unity runs an IEnumerator OnTriggerEnter or OnCollisionEnter
		internal static void Send(MonoBehaviour target, string name, object arg)
		{
			MethodInfo method = Find(target.GetType(), name, true);
			if (method == null) return;
			IEnumerator routine = Invoke(target, method, arg) as IEnumerator;
			if (routine != null && !target.destroyed) Engine.StartCoroutine(target, routine, null);
		}

		internal static bool Has(MonoBehaviour target, string name)
		{
			return Find(target.GetType(), name, false) != null;
		}
	}
}
