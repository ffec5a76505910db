// The MainMenu scene: the menu's screens, its controllers and the news banner. The level select, the portal's
// controller and the dialogs come from their prefabs (Prefabs.cs) when first asked for.
// Order is Awake/Start order: the menu controller sets up the screens (and brings the level select) before MainMenu starts.
using UnityEngine;

namespace Player
{
	internal static class MainMenuScene
	{
		public static void Build()
		{
			GameObject camera = Scene.Root("Main Camera", typeof(Camera));
			camera.tag = "MainCamera";
			MenuGUIController gui = Scene.Root("GUI", typeof(MenuGUIController)).GetComponent<MenuGUIController>();
			Scene.Root("FadePlane", typeof(FadePlane));
			Scene.Root("Achievement", typeof(Achievement));
			MainMenu menu = Scene.Root("MainMenu", typeof(AudioSource), typeof(MainMenu)).GetComponent<MainMenu>();
			menu.audio.clip = new AudioClip("menuMusic", 60f);
			menu.audio.loop = true;

			// the screens the camera moves between; the level select hangs under /LevelSelectScreen
			GameObject start = Screen("StartScreen", 0f);
			GameObject levelSelect = Screen("LevelSelectScreen", 30f);
			GameObject credits = Screen("CreditsScreen", 60f);
			GameObject legal = Screen("LegalImmigrationScreen", 90f);
			gui.cam = camera.GetComponent<Camera>();
			gui.menu = menu;
			gui.cameraMoveAxes = new Int3(1, 1, 0);
			gui.screens = new[] { Pair("start", start), Pair("levelselect", levelSelect), Pair("credits", credits), Pair("legalimmigration", legal) };

			menu.guiCtrl = gui;
			menu.musicToggleRenderer = Scene.Child(start, "musicToggle", typeof(MeshRenderer)).renderer;
			menu.gameCenterToggleRenderer = Scene.Child(start, "gameCenterToggle", typeof(MeshRenderer)).renderer;
			menu.gameCenterWord = Scene.Child(start, "gameCenterWord", typeof(MeshRenderer));
			menu.scrollingCredits = Scene.Child(credits, "ScrollingCredits").transform;
			menu.topHeightScrollingCredits = 10f;

			MenuCarLauncher launcher = Scene.Root("MenuCarLauncher", typeof(MenuCarLauncher)).GetComponent<MenuCarLauncher>();
			launcher.flag = Scene.Child(launcher.gameObject, "Flag", typeof(MeshRenderer));
			launcher.car = Scene.Child(launcher.gameObject, "Truck", typeof(Rigidbody)).rigidbody;
			launcher.immigrantAudioClips = Scene.Child(launcher.gameObject, "ImmigrantClips", typeof(AudioClips)).GetComponent<AudioClips>();
			launcher.animalAudioClips = Scene.Child(launcher.gameObject, "AnimalClips", typeof(AudioClips)).GetComponent<AudioClips>();
			launcher.carForce = 500f;
			launcher.immigrantForce = 50f;
			menu.menuCarLauncher = launcher;

			News news = Scene.Root("News", typeof(News)).GetComponent<News>();
			news.bannerParent = Scene.Child(news.gameObject, "Banner");
			news.bannerPlane = Scene.Child(news.bannerParent, "BannerPlane", typeof(MeshRenderer));
			news.bannerPlane.renderer.enabled = false;
			news.upPosition = 2f;
			news.downPosition = -2f;

			// Brass Monkey: a phone as the controller; the icon on the start screen, the device picker and its picture buttons
			GameObject brassMonkey = Scene.Root("BrassMonkey", typeof(BrassMonkeyWebDetection), typeof(IphonesAvailable));
			brassMonkey.GetComponent<BrassMonkeyWebDetection>().AppUID = "com.example.SmuggleTruck";
			Scene.Child(start, "BMIcon", typeof(MeshRenderer));
			IphonesAvailable picker = brassMonkey.GetComponent<IphonesAvailable>();
			picker.useDeviceStyle = Picture("Use Device");
			picker.useKeyboardStyle = Picture("Use Keyboard");
			picker.reconnectStyle = Picture("Reconnect");
			picker.ignoreStyle = Picture("Ignore");
		}

		static GUIStyle Picture(string caption)
		{
			GUIStyle style = new GUIStyle();
			style.name = caption;
			return style;
		}

		static GameObject Screen(string name, float x)
		{
			GameObject screen = Scene.Root(name);
			screen.transform.position = new Vector3(x, 0f, 0f);
			return screen;
		}

		static StringTransformPair Pair(string name, GameObject screen)
		{
			StringTransformPair pair = new StringTransformPair();
			pair.name = name;
			pair.t = screen.transform;
			return pair;
		}
	}
}
