// Part of the stand-in of the Unity engine (UnityEngine.dll).
// Covers Host: the player's side of the engine (internal). The Player and the tests set the project's settings,
// load scenes, run frames, deliver input and read what the IMGUI shows through it.
using System.Collections.Generic;

namespace UnityEngine
{
	internal static class Host
	{
		// project settings, set by the player before the first scene
		public static string[] Scenes;                  // build order; LoadLevel(int) and loadedLevel index it
		public static System.Action<string> BuildScene; // creates the named scene's root objects while the engine loads it
		public static string[] Layers = NewLayers();    // 32 names, index = layer (built-ins preset)
		public static Dictionary<string, Object> Prefabs = new Dictionary<string, Object>(); // Resources.Load fallback by path
		public static string DataPath;                  // Application.dataPath (the folder holding Resources/)
		public static string PrefsFile;                 // PlayerPrefs file; null = in memory
		public static RuntimePlatform Platform = RuntimePlatform.WindowsPlayer;
		public static float FrameStep = 0.02f;          // unscaled seconds per frame
		public static System.IO.TextWriter Out = System.Console.Out; // Debug output and Application prints
		public static List<string> Errors = new List<string>();
		public static bool QuitRequested;

		// input for the coming frame
		public static Vector3 MousePosition;            // Input.mousePosition
		public static string ClickText;                 // the IMGUI button to click in the next OnGUI pass
		public static bool ClickMatched;                // set when a button took ClickText
		public static List<string> Screen = new List<string>(); // text collected by the last OnGUI pass

		static string[] NewLayers()
		{
			string[] layers = new string[32];
			for (int i = 0; i < 32; i++) layers[i] = "";
			layers[0] = "Default";
			layers[1] = "TransparentFX";
			layers[2] = "Ignore Raycast";
			layers[4] = "Water";
			return layers;
		}

		// a GameObject that is an asset: not in the scene, no messages; objects parented under it are assets too
		public static GameObject NewPrefab(string name) { return new GameObject(name, true); }

		// loads now (not additive), as the end-of-frame load does
		public static void LoadScene(string name) { Engine.LoadNow(name, Engine.SceneIndex(name), false); }

		// one frame
		public static void Step() { Engine.Step(); }

		// a WWW is downloading or a scene load is pending
		public static bool Busy { get { return WWW.AnyDownloading || Engine.LoadPending; } }

		// down in the next frame (GetKeyDown, GetKey), up in the frame after (GetKeyUp)
		public static void PressKey(KeyCode key) { Input.PressKey(key); }

		// GetKey true while held (GetKeyDown on the first frame, GetKeyUp after release)
		public static void HoldKey(KeyCode key, bool held) { Input.HoldKey(key, held); }

		// a state change seen as GetMouseButtonDown/Up in the next frame
		public static void MouseButton(int button, bool down) { Input.MouseButton(button, down); }

		// a ScrollWheel event in the next OnGUI
		public static void Scroll(Vector2 delta) { Event.Queue(new Event { m_Type = EventType.ScrollWheel, m_Delta = delta }); }

		// the text the next TextField/TextArea of that control name gets (once)
		public static void Type(string control, string text) { GUI.typed[control] = text; }

		// calls the method by name on every MonoBehaviour of target that has it, as Unity's SendMessage
		public static void SendMessage(GameObject target, string method, object arg)
		{
			if (!target || !target.m_active) return;
			foreach (Component c in target.components.ToArray())
			{
				MonoBehaviour mb = c as MonoBehaviour;
				if ((object)mb != null && !mb.destroyed) Messages.Send(mb, method, arg);
			}
		}

		// target and other touch from now on: message (OnTriggerStay or OnCollisionStay) goes to target, with the other's
		// collider or collision, at each physics step until Untouch
		public static void Touch(GameObject target, GameObject other, string message, object with)
		{
			Engine.contacts.Add(new Engine.Contact { target = target, other = other, message = message, with = with });
		}

		// target and other no longer touch
		public static void Untouch(GameObject target, GameObject other)
		{
			Engine.contacts.RemoveAll(c => c.target == target && c.other == other);
		}

		// a fresh engine for the next test; keeps Scenes, BuildScene, Layers, Prefabs, DataPath
		public static void Reset()
		{
			Engine.Reset();
			Input.Reset();
			Event.Reset();
			GUI.Reset();
			Time.Reset();
			global::UnityEngine.Screen.Reset();
			PrefsFile = null;
			PlayerPrefs.Reset();
			Errors = new List<string>();
			QuitRequested = false;
			MousePosition = Vector3.zero;
			ClickText = null;
			ClickMatched = false;
			Screen = new List<string>();
			Application.s_loadedLevel = 0;
			Application.s_loadedLevelName = "";
			// Random gives the same sequence on every run here, from seed 0; Unity seeds it
			// differently at each start.
			Random.generator = new System.Random(0);
		}
	}
}
