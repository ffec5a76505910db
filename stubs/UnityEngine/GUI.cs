// Part of the stand-in of the Unity engine (UnityEngine.dll).
// Covers the immediate-mode GUI: GUI, GUILayout, GUILayoutOption, GUIContent, GUISkin, GUIStyle, GUIStyleState,
// GUIUtility, ScaleMode. Nothing is drawn: each OnGUI pass collects the text shown into Host.Screen, clicks the
// button named by Host.ClickText and gives text fields what Host.Type typed.
using System.Collections.Generic;

namespace UnityEngine
{
	public enum ScaleMode
	{
		StretchToFill = 0,
		ScaleToFit = 2,
	}

	public class GUI
	{
		static bool s_enabled = true;
		static Color s_color = Color.white;
		static int s_depth;
		static Matrix4x4 s_matrix = Matrix4x4.identity;
		static GUISkin s_skin;
		static GUISkin defaultSkin = new GUISkin();
		static string nextControlName;
		static string focusedControl = "";
		static List<string> collected = new List<string>();
		// text typed by the player, by control name, given once
		internal static Dictionary<string, string> typed = new Dictionary<string, string>();

		GUI() { }

		public static bool enabled { get { return s_enabled; } set { s_enabled = value; } }
		public static Color color { get { return s_color; } set { s_color = value; } }
		/// <summary>
		/// Only stored here, since the OnGUI order in Engine.Step ignores it, while Unity draws
		/// scripts with lower depth on top.
		/// </summary>
		public static int depth { get { return s_depth; } set { s_depth = value; } }
		public static Matrix4x4 matrix { get { return s_matrix; } set { s_matrix = value; } }
		public static GUISkin skin { get { return s_skin ?? defaultSkin; } set { s_skin = value; } }

		public static void Label(Rect position, string text) { Show(text); }
		public static void Label(Rect position, string text, GUIStyle style) { Show(text); }
		public static void Box(Rect position, string text) { Show(text); }
		public static void Box(Rect position, string text, GUIStyle style) { Show(text); }

		public static bool Button(Rect position, string text) { return Button(position, text, null); }

		public static bool Button(Rect position, string text, GUIStyle style)
		{
			TakeControlName();
			Show(text);
			// a picture button (its style draws it, no text) is clicked by its style's name
			return Click(string.IsNullOrEmpty(text) && style != null && style.name != null ? style.name : text);
		}

		public static bool Button(Rect position, Texture image)
		{
			TakeControlName();
			return (object)image != null && Click(image.name);
		}

		public static bool Toggle(Rect position, bool value, string text, GUIStyle style)
		{
			TakeControlName();
			Show(text);
			return Click(text) ? !value : value;
		}

		public static string TextField(Rect position, string text) { return Field(text); }
		public static string TextArea(Rect position, string text) { return Field(text); }

		public static void SetNextControlName(string name) { nextControlName = name; }
		public static void FocusControl(string name) { focusedControl = name ?? ""; }
		public static string GetNameOfFocusedControl() { return focusedControl; }

		public static void BeginGroup(Rect position) { }
		public static void EndGroup() { }

		/// <summary>
		/// Hands back the scroll position unchanged, so the view never scrolls, unlike Unity, which
		/// returns the position after the user's scrolling.
		/// </summary>
		public static Vector2 BeginScrollView(Rect position, Vector2 scrollPosition, Rect viewRect) { return scrollPosition; }

		public static Vector2 BeginScrollView(Rect position, Vector2 scrollPosition, Rect viewRect, bool alwaysShowHorizontal, bool alwaysShowVertical)
		{
			return scrollPosition;
		}

		public static void EndScrollView() { }

		public static void DrawTexture(Rect position, Texture image) { }
		public static void DrawTexture(Rect position, Texture image, ScaleMode scaleMode, bool alphaBlend) { }
		public static void DrawTexture(Rect position, Texture image, ScaleMode scaleMode, bool alphaBlend, float imageAspect) { }

		internal static void Show(string text)
		{
			if (!Engine.inOnGUI || string.IsNullOrEmpty(text) || text.Trim().Length == 0) return;
			collected.Add(text);
		}

		static string TakeControlName()
		{
			string name = nextControlName;
			nextControlName = null;
			return name;
		}

		static bool Click(string text)
		{
			if (!Engine.inOnGUI || !s_enabled || Host.ClickText == null || text != Host.ClickText) return false;
			Host.ClickText = null;
			Host.ClickMatched = true;
			return true;
		}

		// an unnamed field is the control named "", as GetNameOfFocusedControl gives it in Unity
		static string Field(string text)
		{
			string name = TakeControlName() ?? "";
			string given;
			if (Engine.inOnGUI && s_enabled && name != null && typed.TryGetValue(name, out given))
			{
				typed.Remove(name);
				focusedControl = name;
				text = given;
			}
			if (Engine.inOnGUI) collected.Add("[field] " + text);
			return text;
		}

		// before each script's OnGUI, as Unity: the GUI state is back to its defaults
		internal static void BeginScript()
		{
			s_enabled = true;
			s_color = Color.white;
			s_depth = 0;
			s_matrix = Matrix4x4.identity;
			s_skin = null;
			nextControlName = null;
		}

		internal static void BeginPass()
		{
			collected = new List<string>();
			Event.BeginPass();
		}

		internal static void EndPass()
		{
			Event.EndPass();
			Host.Screen = collected;
			Host.ClickText = null;
		}

		internal static void Reset()
		{
			BeginScript();
			defaultSkin = new GUISkin();
			focusedControl = "";
			collected = new List<string>();
			typed.Clear();
		}
	}

	public class GUILayout
	{
		GUILayout() { }

		public static void Label(string text, params GUILayoutOption[] options) { GUI.Show(text); }
		public static void Label(string text, GUIStyle style, params GUILayoutOption[] options) { GUI.Show(text); }
	}

	public sealed class GUILayoutOption
	{
		internal GUILayoutOption() { }
	}

	public class GUIUtility
	{
		GUIUtility() { }

		/// <summary>
		/// These bodies are empty, so GUI.matrix stays as it was, unlike Unity, where both methods
		/// change it.
		/// </summary>
		public static void RotateAroundPivot(float angle, Vector2 pivotPoint) { }
		public static void ScaleAroundPivot(Vector2 scale, Vector2 pivotPoint) { }
	}

	public class GUIContent
	{
		internal string m_Text;

		public GUIContent(string text) { m_Text = text ?? ""; }
	}

	public sealed class GUISkin : Object
	{
		Font m_Font;
		GUIStyle m_box = new GUIStyle();
		GUIStyle m_label = new GUIStyle();

		internal GUISkin() { }

		public Font font { get { return m_Font; } set { m_Font = value; } }
		public GUIStyle box { get { return m_box; } set { m_box = value; } }
		public GUIStyle label { get { return m_label; } set { m_label = value; } }
	}

	public sealed class GUIStyle
	{
		GUIStyleState m_Normal = new GUIStyleState();
		internal string name;	// as the Inspector names it

		/// <summary>
		/// This constructor is internal, where Unity's GUIStyle has a public one, so scripts can't
		/// call new GUIStyle() against this stub.
		/// </summary>
		internal GUIStyle() { }

		public GUIStyleState normal { get { return m_Normal; } set { m_Normal = value; } }

		// 8 pixels a character wide, 20 pixels a line high
		public Vector2 CalcSize(GUIContent content)
		{
			// Unity measures with the style's font and padding instead.
			string[] lines = (content == null ? "" : content.m_Text).Split('\n');
			int longest = 0;
			foreach (string line in lines) longest = System.Math.Max(longest, line.Length);
			return new Vector2(longest * 8f, lines.Length * 20f);
		}
	}

	public sealed class GUIStyleState
	{
		Color m_TextColor = Color.black;

		internal GUIStyleState() { }

		public Color textColor { get { return m_TextColor; } set { m_TextColor = value; } }
	}
}
