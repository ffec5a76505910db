// Part of the stand-in of the Unity engine (UnityEngine.dll).
// Covers input: Input (keys, mouse buttons, mouse position as the player delivers them through Host; no touches,
// no accelerometer), KeyCode, Touch, TouchPhase, iPhoneKeyboard, iPhoneKeyboardType, and the IMGUI Event/EventType.
using System.Collections.Generic;

namespace UnityEngine
{
	public enum KeyCode
	{
		Backspace = 8,
		Return = 13,
		Escape = 27,
		Space = 32,
		R = 114,
		T = 116,
		Delete = 127,
		KeypadEnter = 271,
		UpArrow = 273,
		DownArrow = 274,
		RightArrow = 275,
		LeftArrow = 276,
		RightShift = 303,
		LeftShift = 304,
		LeftControl = 306,
	}

	public enum TouchPhase
	{
		Began = 0,
		Moved = 1,
	}

	public struct Touch
	{
		internal Vector2 m_Position;
		internal TouchPhase m_Phase;

		public Vector2 position { get { return m_Position; } }
		public TouchPhase phase { get { return m_Phase; } }
	}

	public sealed class Input
	{
		// keys held by the player, keys pressed once, and what the frames see
		static HashSet<KeyCode> held = new HashSet<KeyCode>();
		static HashSet<KeyCode> pressed = new HashSet<KeyCode>();
		static HashSet<KeyCode> current = new HashSet<KeyCode>();
		static HashSet<KeyCode> previous = new HashSet<KeyCode>();
		static bool[] mouse = new bool[3];
		static bool[] mousePrevious = new bool[3];
		static List<KeyValuePair<int, bool>> mouseChanges = new List<KeyValuePair<int, bool>>();

		Input() { }

		public static bool GetKey(KeyCode key) { return current.Contains(key); }
		public static bool GetKeyDown(KeyCode key) { return current.Contains(key) && !previous.Contains(key); }
		public static bool GetKeyUp(KeyCode key) { return !current.Contains(key) && previous.Contains(key); }

		public static bool GetMouseButton(int button) { return button >= 0 && button < 3 && mouse[button]; }
		public static bool GetMouseButtonDown(int button) { return button >= 0 && button < 3 && mouse[button] && !mousePrevious[button]; }
		public static bool GetMouseButtonUp(int button) { return button >= 0 && button < 3 && !mouse[button] && mousePrevious[button]; }

		public static Vector3 mousePosition { get { return Host.MousePosition; } }

		public static int touchCount { get { return 0; } }
		public static Touch[] touches { get { return new Touch[0]; } }
		/// <summary>
		/// Any index gives a default touch in this stub, although no touch exists; Unity throws an
		/// ArgumentException for an index not below touchCount.
		/// </summary>
		public static Touch GetTouch(int index) { return default(Touch); }
		public static Vector3 acceleration { get { return Vector3.zero; } }

		internal static void PressKey(KeyCode key) { pressed.Add(key); }

		internal static void HoldKey(KeyCode key, bool down)
		{
			if (down) held.Add(key);
			else held.Remove(key);
		}

		internal static void MouseButton(int button, bool down)
		{
			if (button >= 0 && button < 3) mouseChanges.Add(new KeyValuePair<int, bool>(button, down));
		}

		// the state the coming frame sees; key changes become IMGUI events
		internal static void BeginFrame()
		{
			previous = current;
			current = new HashSet<KeyCode>(held);
			current.UnionWith(pressed);
			pressed.Clear();
			foreach (KeyCode k in current)
			{
				if (!previous.Contains(k)) Event.Queue(new Event { m_Type = Event.KeyDown, m_KeyCode = k });
			}
			foreach (KeyCode k in previous)
			{
				if (!current.Contains(k)) Event.Queue(new Event { m_Type = EventType.keyUp, m_KeyCode = k });
			}

			mousePrevious = (bool[])mouse.Clone();
			bool[] changed = new bool[3];
			for (int i = 0; i < mouseChanges.Count; i++)
			{
				int b = mouseChanges[i].Key;
				if (changed[b]) continue;
				changed[b] = true;
				mouse[b] = mouseChanges[i].Value;
				mouseChanges.RemoveAt(i);
				i--;
			}
		}

		internal static void Reset()
		{
			held.Clear();
			pressed.Clear();
			current = new HashSet<KeyCode>();
			previous = new HashSet<KeyCode>();
			mouse = new bool[3];
			mousePrevious = new bool[3];
			mouseChanges.Clear();
		}
	}

	public enum iPhoneKeyboardType
	{
		ASCIICapable = 1,
		NumberPad = 4,
	}

	public sealed class iPhoneKeyboard
	{
		bool m_Active; // a desktop player shows no on-screen keyboard: it is never active

		iPhoneKeyboard() { }

		public bool active { get { return m_Active; } set { m_Active = value; } }
		public bool done { get { return false; } }

		public static bool visible { get { return false; } }

		public static iPhoneKeyboard Open(string text, iPhoneKeyboardType keyboardType, bool autocorrection, bool multiline, bool secure, bool alert)
		{
			return new iPhoneKeyboard();
		}
	}

	public enum EventType
	{
		keyUp = 5,
		ScrollWheel = 6,
	}

	public sealed class Event
	{
		// Unity's other event types, used inside only
		internal const EventType KeyDown = (EventType)4;
		internal const EventType Repaint = (EventType)7;

		static Event s_Current;
		static readonly Queue<Event> queue = new Queue<Event>();

		internal EventType m_Type = Repaint;
		internal KeyCode m_KeyCode;
		internal Vector2 m_Delta;

		internal Event() { }

		// during OnGUI: the event of this pass; else null
		public static Event current { get { return s_Current; } }

		public EventType type { get { return m_Type; } }
		public KeyCode keyCode { get { return m_KeyCode; } }
		public Vector2 delta { get { return m_Delta; } }

		internal static void Queue(Event e) { queue.Enqueue(e); }

		// one event for each OnGUI pass: the oldest waiting one, else a repaint
		internal static void BeginPass() { s_Current = queue.Count > 0 ? queue.Dequeue() : new Event(); }

		internal static void EndPass() { s_Current = null; }

		internal static void Reset()
		{
			queue.Clear();
			s_Current = null;
		}
	}
}
