// The Player's side of Unity, shared with the tests: the project's settings (scenes in build order, layers),
// the data folder, the prefabs the game loads by name, and the typed inputs a player gives.
using System;
using System.Diagnostics;
using System.IO;
using System.Threading;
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

		// Opens the first scene and lets it run until the main menu is up.
		public static void Start()
		{
			Host.LoadScene(Scenes[0]);
			Stopwatch clock = Stopwatch.StartNew();
			while (Application.loadedLevelName != "MainMenu" && clock.Elapsed.TotalSeconds < 10) Frame();
			Run(Settle);
		}

		// One typed input; false when the player quits.
		public static bool Do(string line)
		{
			string[] parts = line.Split(new[] { ' ' }, 2);
			string arg = parts.Length > 1 ? parts[1] : "";
			switch (parts[0])
			{
				case "quit":
					return false;
				case "wait":
					float seconds;
					if (!float.TryParse(arg, System.Globalization.NumberStyles.Float, System.Globalization.CultureInfo.InvariantCulture, out seconds)) Say("wait takes seconds");
					else Run(seconds);
					return !Host.QuitRequested;
				case "click":
					Host.ClickMatched = false;
					Host.ClickText = arg;
					Frame();
					if (!Host.ClickMatched) Say("no button \"" + arg + "\" on the screen");
					Host.ClickText = null;
					break;
				case "type":
					string[] field = arg.Split(new[] { ' ' }, 2);
					Host.Type(field[0], field.Length > 1 ? field[1] : "");
					break;
				case "key":
					KeyCode key;
					if (Enum.TryParse(arg, true, out key)) Host.PressKey(key);
					else Say("no key \"" + arg + "\"");
					break;
				default:
					if (GUIController.sharedInstance == null) Say("no menu takes \"" + parts[0] + "\" here");
					else
					{
						// as a click's handler: an exception is logged and the game goes on
						try
						{
							GUIController.sharedInstance.SimulateButtonAction(line);
						}
						catch (Exception e)
						{
							UnityEngine.Debug.LogException(e);
						}
					}
					break;
			}
			Run(Settle);
			return !Host.QuitRequested;
		}

		// Frames for that long; then, while a download or a scene load is under way, more frames (up to 30 s).
		public static void Run(float seconds)
		{
			int frames = Math.Max(1, (int)Math.Round(seconds / Host.FrameStep));
			for (int i = 0; i < frames; i++) Frame();
			Stopwatch clock = Stopwatch.StartNew();
			while (Host.Busy && clock.Elapsed.TotalSeconds < 30)
			{
				Thread.Sleep(2);
				Frame();
			}
		}

		static void Frame()
		{
			if (paced)
			{
				due = Math.Max(due + Host.FrameStep, clock.Elapsed.TotalSeconds - Host.FrameStep);
				double ahead = due - clock.Elapsed.TotalSeconds;
				if (ahead > 0) Thread.Sleep(TimeSpan.FromSeconds(ahead));
			}
			Host.Step();
			string screen = string.Join("\n", Host.Screen);
			if (screen == shown) return;
			shown = screen;
			if (!printing || screen.Length == 0) return;
			Console.WriteLine("+-- screen");
			foreach (string text in Host.Screen) Console.WriteLine("| " + text.Replace("\n", "\n| "));
			Console.WriteLine("+--");
		}

		static void Say(string text)
		{
			if (printing) Console.WriteLine("(" + text + ")");
		}
	}
}
