// The Player's side of Unity, shared with the tests: the project's settings (scenes in build order, layers),
// the data folder, the prefabs the game loads by name, and the typed inputs a player gives.
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Threading;
using BrassMonkey;
using BrassMonkey.Devices;
using UnityEngine;

namespace Player
{
	internal static class Game
	{
		// Build settings: Application.LoadLevel(int) and loadedLevel index this list.
		public static readonly string[] Scenes = { "Loader", "MainMenu", "GameLevel", "LevelEditorScene", "BrassMonkeyController" };

		// User layers of the project, as Layers.cs names them.
		static readonly string[] UserLayers = { "CargoTrigger", "Car", "Ground", "Ceiling", "Immigrant", "NoCollision", "Obstacle",
			"TNT", "Wheel", "LevelList", "HUD", "FadePlane" };

		// How long each input lets the game run before the next one is read.
		public const float Settle = 0.5f;

		// Where the Level Portal runs unless --portal says otherwise: this machine.
		public const string LocalPortal = "http://127.0.0.1:8070/";

		static bool printing, paced;
		static string shown = "";
		static readonly Stopwatch clock = Stopwatch.StartNew();
		static double due;

		// The engine's project settings, the PlayerPrefs file and the Level Portal's address (the portal's base URL and
		// the news banner's come from it). A played run (print) shows what changes and keeps frames in step with the real clock.
		public static void Setup(string prefsFile, string portal, bool print)
		{
			printing = paced = print;
			Host.Scenes = Scenes;
			// Unity keeps layers 0 to 7 for its built-in ones, so the user layers start at 8:
			// "CargoTrigger" is layer 8 and "FadePlane" is layer 19.
			for (int i = 0; i < UserLayers.Length; i++) Host.Layers[8 + i] = UserLayers[i];
			Host.DataPath = Path.Combine(AppContext.BaseDirectory, "Assets");
			Host.BuildScene = name =>
			{
				if (printing) Console.WriteLine("[scene] " + name);
				SceneTables.Build(name);
			};
			Prefabs.Register();
			Host.PrefsFile = prefsFile;
			PointAt(portal ?? LocalPortal);
		}

		static void PointAt(string portal)
		{
			if (!portal.EndsWith("/")) portal += "/";
			PlayerPrefs.SetString("levelPortalURL", portal + "smuggle_truck/backend/");
			PlayerPrefs.SetString("newsBannerURL", portal + "files/banner/banner.png");
		}

		// Opens the first scene and lets it run until the main menu is up; or another scene, as the editor plays the scene open in it.
		public static void Start(string first = "Loader")
		{
			Host.LoadScene(first);
			Stopwatch clock = Stopwatch.StartNew();
			while (Application.loadedLevelName == "Loader" && clock.Elapsed.TotalSeconds < 10) Frame();
			Run(Settle);
		}

		// One typed input; false when the player quits.
		public static bool Do(string line)
		{
			// Splits only at the first space, so the argument keeps its own spaces (button
			// captions, typed text).
			string[] parts = line.Split(new[] { ' ' }, 2);
			string arg = parts.Length > 1 ? parts[1] : "";
			switch (parts[0])
			{
				case "quit":
					return false;
				case "wait":
					float seconds;
					if (!Number(arg, out seconds)) Say("wait takes seconds");
					else Run(seconds);
					// Returns here so a wait is not followed by an extra Settle run.
					return !Host.QuitRequested;
				case "click":
					// Cleared before the frame so a match from an earlier click can't count. The
					// text is reset after the frame so later frames click nothing.
					Host.ClickMatched = false;
					Host.ClickText = arg;
					Frame();
					if (!Host.ClickMatched) Say("no button \"" + arg + "\" on the screen");
					Host.ClickText = null;
					break;
				case "type":
					string[] field = arg.Split(new[] { ' ' }, 2);
					// `type <field>` with no text types an empty string.
					Host.Type(field[0], field.Length > 1 ? field[1] : "");
					break;
				case "key":
				case "keydown":
				case "keyup":
					KeyCode key;
					if (!Enum.TryParse(arg, true, out key)) Say("no key \"" + arg + "\"");
					else if (parts[0] == "key") Host.PressKey(key);
					else Host.HoldKey(key, parts[0] == "keydown");
					break;
				case "mouse":
					string[] xy = arg.Split(' ');
					float x, y;
					if (xy.Length == 2 && Number(xy[0], out x) && Number(xy[1], out y)) Host.MousePosition = new Vector3(x, y, 0f);
					else Say("mouse <x> <y>: screen pixels from the bottom left");
					break;
				case "press":
				case "release":
					Host.MouseButton(0, parts[0] == "press");
					break;
				case "tap":
					// a quick click: down for one frame
					Host.MouseButton(0, true);
					Frame();
					Host.MouseButton(0, false);
					break;
				case "scroll":
					float delta;
					if (Number(arg, out delta)) Host.Scroll(new Vector2(0f, delta));
					else Say("scroll <amount>");
					break;
				case "send":
					Send(arg.Split(' '));
					break;
				case "phone":
					Phone(arg);
					break;
				default:
					// the scene's own GUIController where none is the shared one (the Brass Monkey controller's); while the shared
					// one takes no input, another running one that does takes the click (the game's HUD in the level editor's test play)
					GUIController gui = GUIController.sharedInstance;
					if (gui == null) gui = (GUIController)UnityEngine.Object.FindObjectOfType(typeof(GUIController));
					if (gui != null && !gui.InputEnabled)
					{
						foreach (GUIController other in UnityEngine.Object.FindObjectsOfType(typeof(GUIController)))
						{
							if (other.enabled && other.InputEnabled) gui = other;
						}
					}
					if (gui == null) Say("no menu takes \"" + parts[0] + "\" here");
					else
					{
						// as a click's handler: an exception is logged and the game goes on
						try
						{
							gui.SimulateButtonAction(line);
						}
						catch (Exception e)
						{
							UnityEngine.Debug.LogException(e);
						}
					}
					break;
			}
			// Every command except quit and wait lets the game run for Settle afterwards.
			Run(Settle);
			return !Host.QuitRequested;
		}

		// Prints the 3D texts shown (on active objects, their renderers enabled, in an enabled camera's view) that
		// appeared, changed or went since the last call.
		static Dictionary<TextMesh, string> texts = new Dictionary<TextMesh, string>();

		public static void PrintTexts()
		{
			List<Camera> cameras = new List<Camera>();
			foreach (Camera cam in UnityEngine.Object.FindObjectsOfType(typeof(Camera))) if (cam.enabled) cameras.Add(cam);
			Dictionary<TextMesh, string> now = new Dictionary<TextMesh, string>();
			List<string> lines = new List<string>();
			foreach (TextMesh mesh in UnityEngine.Object.FindObjectsOfType(typeof(TextMesh)))
			{
				// An empty text counts as not shown, so a text cleared to "" is reported as gone.
				if (mesh.text.Length == 0 || !Shown(mesh, cameras)) continue;
				now[mesh] = mesh.text;
				string before;
				if (!texts.TryGetValue(mesh, out before) || before != mesh.text) lines.Add(mesh.name + ": " + mesh.text);
			}
			foreach (KeyValuePair<TextMesh, string> gone in texts)
			{
				if (!now.ContainsKey(gone.Key)) lines.Add(gone.Key.name + " went");
			}
			// Only what is shown now is kept, so a text that reappears is printed again.
			texts = now;
			if (lines.Count == 0) return;
			Console.WriteLine("+-- 3D text");
			foreach (string line in lines) Console.WriteLine("| " + line.Replace("\n", "\n|   "));
			Console.WriteLine("+--");
		}

		static bool Shown(TextMesh mesh, List<Camera> cameras)
		{
			if (mesh.renderer == null || !mesh.renderer.enabled) return false;
			// A hidden parent hides the text too, so every ancestor is checked, not just the
			// mesh's own object.
			for (Transform t = mesh.transform; t != null; t = t.parent) if (!t.gameObject.active) return false;
			foreach (Camera cam in cameras)
			{
				Vector3 at = cam.WorldToViewportPoint(mesh.transform.position);
				// To be in view, the layer must be in the camera's mask and the point must be in
				// front of the camera (any depth for orthographic). It must also fall inside the
				// viewport's 0..1 square on both axes.
				if ((cam.cullingMask & (1 << mesh.gameObject.layer)) != 0 && (at.z >= 0f || cam.orthographic) && at.x >= 0f && at.x <= 1f && at.y >= 0f && at.y <= 1f) return true;
			}
			return false;
		}

		// Frames for that long; then more frames (up to 30 s) until no download or scene load has been under way for a
		// few frames, as the reply to one download may start the next.
		public static void Run(float seconds)
		{
			const int quiet = 10;
			// Rounded and at least one frame. With a FrameStep of 0.02, Settle (0.5 s) gives 25
			// frames, and even `wait 0` runs one.
			int frames = Math.Max(1, (int)Math.Round(seconds / Host.FrameStep));
			int idle = 0;
			for (int i = 0; i < frames; i++)
			{
				Frame();
				// idle counts consecutive frames with nothing busy; it carries into the loop
				// below, so a quiet end to the timed frames already counts.
				idle = Host.Busy ? 0 : idle + 1;
			}
			Stopwatch clock = Stopwatch.StartNew();
			// Ends after 10 quiet frames in a row, or after 30 s of real time whatever is still
			// busy.
			while (idle < quiet && clock.Elapsed.TotalSeconds < 30)
			{
				// A short sleep while busy keeps the wait from spinning the CPU.
				if (Host.Busy) Thread.Sleep(2);
				Frame();
				idle = Host.Busy ? 0 : idle + 1;
			}
		}

		static void Frame()
		{
			if (paced)
			{
				// due moves one step per frame but never trails the clock by more than one step,
				// so frames don't race after a stall. With a step of 0.02, due 1.00 and clock
				// 1.50: due = max(1.02, 1.48) = 1.48, and there is no sleep.
				due = Math.Max(due + Host.FrameStep, clock.Elapsed.TotalSeconds - Host.FrameStep);
				double ahead = due - clock.Elapsed.TotalSeconds;
				if (ahead > 0) Thread.Sleep(TimeSpan.FromSeconds(ahead));
			}
			Host.Step();
			if (phone != null)
			{
				List<string> received = Phones.Received(phone);
				// heard is the index of the next unprinted message; a new phone resets it to 0.
				for (; heard < received.Count; heard++) if (printing) Console.WriteLine("[phone] " + received[heard]);
			}
			string screen = string.Join("\n", Host.Screen);
			// The screen is printed only when it changes; an empty screen is still remembered, so
			// the next non-empty one prints.
			if (screen == shown) return;
			shown = screen;
			if (!printing || screen.Length == 0) return;
			Console.WriteLine("+-- screen");
			foreach (string text in Host.Screen) Console.WriteLine("| " + text.Replace("\n", "\n| "));
			Console.WriteLine("+--");
		}

		// What the engine sends when two objects meet (no physics runs here): `send OnTriggerEnter <object> <other>`
		// gives the object's scripts the other's collider; an OnCollision message gives them a collision with the other,
		// touching where the other's collider is nearest the object, at the speed given last (the two rigidbodies'
		// difference in velocity if none is given). A Stay message is sent at each physics step from then on, until an
		// Exit message for the two is sent.
		static void Send(string[] words)
		{
			GameObject target = words.Length > 1 ? GameObject.Find(words[1]) : null;
			GameObject other = words.Length > 2 ? GameObject.Find(words[2]) : null;
			float speed = 0f;
			// The other object and the speed are optional, but any that is given must resolve: a
			// missing object or an unparsable speed gets the usage line.
			if (target == null || (words.Length > 2 && other == null) || (words.Length > 3 && !Number(words[3], out speed)))
			{
				Say("send <message> <object> [<other object> [<speed>]]: no such object here");
				return;
			}
			object with = null;
			if (other != null)
			{
				Collider collider = other.GetComponent<Collider>();
				// Trigger messages get the other's Collider, which is null if it has none;
				// OnCollision messages get a built Collision.
				if (!words[0].StartsWith("OnCollision")) with = collider;
				else with = Meeting(target, other, collider, words.Length > 3 ? (float?)speed : null);
			}
			// A Stay message is only registered here, not sent; from now on it repeats at each
			// physics step.
			if (other != null && words[0].EndsWith("Stay"))
			{
				Host.Touch(target, other, words[0], with);
				return;
			}
			// Exit ends the repeating Stay first, then the Exit message itself is sent.
			if (other != null && words[0].EndsWith("Exit")) Host.Untouch(target, other);
			Host.SendMessage(target, words[0], with);
		}

		static Collision Meeting(GameObject target, GameObject other, Collider collider, float? speed)
		{
			Vector3 velocity = (other.rigidbody != null ? other.rigidbody.velocity : Vector3.zero) - (target.rigidbody != null ? target.rigidbody.velocity : Vector3.zero);
			if (speed != null)
			{
				Vector3 along = target.transform.position - other.transform.position;
				// A given speed points from the other to the target. For example, target (0,0,3),
				// other at the origin and speed 6 give (0,0,6). If the two share a position, the
				// velocity points straight up.
				velocity = along.magnitude > 0f ? along * (speed.Value / along.magnitude) : new Vector3(0f, speed.Value, 0f);
			}
			Vector3 point = other.transform.position;
			if (collider != null)
			{
				Bounds box = collider.bounds;
				Vector3 at = target.transform.position;
				// Each axis is clamped to the other's bounding box, giving the point on it nearest
				// the target. For example, box x 0..2 and target x 5 give x 2.
				point = new Vector3(Mathf.Clamp(at.x, box.min.x, box.max.x), Mathf.Clamp(at.y, box.min.y, box.max.y), Mathf.Clamp(at.z, box.min.z, box.max.z));
			}
			return new Collision { m_Collider = collider, m_Rigidbody = other.rigidbody, m_RelativeVelocity = velocity, m_Contacts = new[] { new ContactPoint(point) } };
		}

		// A phone running the Brass Monkey controller app: `phone <name>` makes one available to the game,
		// `phone say <text>` sends a string as the app does, `phone quit` leaves the app. What the game sends it is printed.
		static TouchDevice phone;
		static int heard;
		const int StringChannel = 4;

		static void Phone(string arg)
		{
			// `say` and `quit` need a phone already made. Any other non-empty argument names a new
			// phone, which replaces the previous one.
			if (arg.StartsWith("say ") && phone != null) Phones.SendString(phone, StringChannel, arg.Substring(4));
			else if (arg == "quit" && phone != null) Phones.Disconnect(phone);
			else if (arg.Length > 0 && !arg.StartsWith("say ") && arg != "quit")
			{
				phone = Phones.MakeAvailable(arg);
				heard = 0;
			}
			else Say("phone <name> | phone say <text> | phone quit");
		}

		// a typed number, with a decimal point whatever the machine's locale
		static bool Number(string text, out float value)
		{
			return float.TryParse(text, System.Globalization.NumberStyles.Float, System.Globalization.CultureInfo.InvariantCulture, out value);
		}

		static void Say(string text)
		{
			if (printing) Console.WriteLine("(" + text + ")");
		}
	}
}
