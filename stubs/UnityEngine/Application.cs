// Part of the stand-in of the Unity engine (UnityEngine.dll).
// Covers Application, RuntimePlatform, Screen, Time and Debug.
using System;
using System.Diagnostics;

namespace UnityEngine
{
	public enum RuntimePlatform
	{
		OSXEditor = 0,
		OSXPlayer = 1,
		WindowsPlayer = 2,
		OSXWebPlayer = 3,
		WindowsWebPlayer = 5,
		IPhonePlayer = 8,
		MeeGoPlayer = 12,
	}

	public sealed class Application
	{
		internal static int s_loadedLevel;
		internal static string s_loadedLevelName = "";

		Application() { }

		public static RuntimePlatform platform { get { return Host.Platform; } }
		/// <summary>
		/// Always false in this stub, unlike Unity, where it is true inside the editor.
		/// </summary>
		public static bool isEditor { get { return false; } }
		public static bool isWebPlayer { get { return false; } }
		public static string dataPath { get { return Host.DataPath; } }
		public static int loadedLevel { get { return s_loadedLevel; } }
		public static string loadedLevelName { get { return s_loadedLevelName; } }

		/// <summary>
		/// Always 1 here, while Unity gives how much of the level a web player has streamed.
		/// </summary>
		public static float GetStreamProgressForLevel(string levelName) { return 1f; }

		// loads at the end of this frame
		public static void LoadLevel(string name) { Engine.RequestLoad(name, Engine.SceneIndex(name), false); }

		public static void LoadLevel(int index)
		{
			string name = Host.Scenes != null && index >= 0 && index < Host.Scenes.Length ? Host.Scenes[index] : index.ToString();
			Engine.RequestLoad(name, index, false);
		}

		public static void LoadLevelAdditive(string name) { Engine.RequestLoad(name, Engine.SceneIndex(name), true); }

		public static void ExternalEval(string script) { Host.Out.WriteLine("Application.ExternalEval: " + script); }

		/// <summary>
		/// Only prints the URL, while Unity opens it in a browser.
		/// </summary>
		public static void OpenURL(string url) { Host.Out.WriteLine("Application.OpenURL: " + url); }

		public static void Quit()
		{
			Host.Out.WriteLine("Application.Quit");
			// Unity's player shuts down, but this stub only prints and sets a flag for Host.
			Host.QuitRequested = true;
		}
	}

	public sealed class Screen
	{
		// a desktop player starts full screen, as Unity's player settings default
		static bool s_fullScreen = true;
		static bool s_showCursor = true;

		Screen() { }

		/// <summary>
		/// Fixed at 1024 by 768, unlike Unity, which gives the window's size.
		/// </summary>
		public static int width { get { return 1024; } }
		public static int height { get { return 768; } }
		public static bool fullScreen { get { return s_fullScreen; } set { s_fullScreen = value; } }
		public static bool showCursor { get { return s_showCursor; } set { s_showCursor = value; } }

		internal static void Reset()
		{
			s_fullScreen = true;
			s_showCursor = true;
		}
	}

	public sealed class Time
	{
		internal static float s_time;
		internal static float s_unscaledTime;
		internal static float s_deltaTime;
		internal static float s_timeSinceLevelLoad;
		internal static float s_fixedDeltaTime = 0.02f;
		internal static float s_timeScale = 1f;
		internal static bool inFixedUpdate;
		static readonly Stopwatch clock = Stopwatch.StartNew();

		Time() { }

		public static float time { get { return s_time; } }
		// inside FixedUpdate, the fixed step, as Unity
		public static float deltaTime { get { return inFixedUpdate ? s_fixedDeltaTime : s_deltaTime; } }
		public static float timeSinceLevelLoad { get { return s_timeSinceLevelLoad; } }
		public static float fixedDeltaTime { get { return s_fixedDeltaTime; } set { s_fixedDeltaTime = value; } }
		public static float timeScale { get { return s_timeScale; } set { s_timeScale = value < 0f ? 0f : value; } }
		public static float realtimeSinceStartup { get { return (float)clock.Elapsed.TotalSeconds; } }

		// game time has come to t (within float rounding of the summed frame steps)
		internal static bool Reached(float t) { return s_time >= t - 1e-4f; }

		internal static void Reset()
		{
			s_time = 0f;
			s_unscaledTime = 0f;
			s_deltaTime = 0f;
			s_timeSinceLevelLoad = 0f;
			s_fixedDeltaTime = 0.02f;
			s_timeScale = 1f;
			inFixedUpdate = false;
		}
	}

	public sealed class Debug
	{
		Debug() { }

		public static void Log(object message) { Host.Out.WriteLine(Text(message)); }

		public static void LogWarning(object message) { Host.Out.WriteLine("Warning: " + Text(message)); }

		public static void LogError(object message)
		{
			string text = Text(message);
			Host.Out.WriteLine("Error: " + text);
			Host.Errors.Add(text);
		}

		internal static void LogException(Exception e) { LogError(e.ToString()); }

		static string Text(object message) { return message == null ? "Null" : message.ToString(); }
	}
}
