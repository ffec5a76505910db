// The LevelEditorScene scene: a level is built here. The scene holds the editor's objects; LevelEditorController
// loads GameLevel on top of it (additively), which brings the level, the truck, the cameras and the HUD
// (HUD/HUDCamera, HUD/BottomHUD, HUD/Pause). The editor's bars sit in the HUD camera's view beside the game's HUD:
// the top bar with its buttons and the palette's tabs (one set per level type, each tab holding the LevelPrefabs
// prefabs it offers), the side bar with the item buttons and the arrows that page them.
// Order is Awake order: the editor's GUI controller becomes the shared one before GameLevel's objects wake.
using UnityEngine;

namespace Player
{
	internal static class LevelEditorScene
	{
		// the item buttons on the side bar
		const int Items = 4;

		// where the HUD camera sees things (GameLevelScene's HUD): the HUD's root, the depth of its pieces
		static readonly Vector3 HudRoot = new Vector3(0f, 200f, 0f);
		const float Depth = 108f;

		public static void Build()
		{
			GameObject guiGO = Hud("LevelEditorGUI", null, Vector3.zero, typeof(LevelEditorGUIController));
			guiGO.transform.position = HudRoot;
			LevelEditorGUIController gui = guiGO.GetComponent<LevelEditorGUIController>();
			gui.cameraMoveAxes = new Int3(0, 0, 0);

			// the top bar across the top of the screen (it leaves upwards in test play), its buttons on the right
			gui.levelEditorTopBar = Hud("TopBar", guiGO, new Vector3(Depth, 6.75f, 0f), typeof(MeshRenderer), typeof(BoxCollider));
			gui.levelEditorTopBar.GetComponent<BoxCollider>().size = new Vector3(0.1f, 2.5f, 21.4f);
			gui.levelEditorTopBarOffscreenPos = new Vector2(6.75f, 10f);
			string[] actions = { "PlayLevel", "SaveLevel", "ClearLevel", "SettingsAndSubmission", "Help" };
			for (int i = 0; i < actions.Length; i++) Button(gui.levelEditorTopBar, actions[i], new Vector3(-0.1f, 0f, -1.5f - 2f * i), false);

			// the back button, where the game's pause button is in test play
			GameObject back = Hud("BackButton", guiGO, new Vector3(Depth - 0.1f, 6.75f, 9.7f), typeof(Animation));
			back.AddComponent<MeshRenderer>();
			back.AddComponent<BoxCollider>();
			back.AddComponent<global::Button>().action = "BackToMainMenu";
			gui.levelEditorBackButtonAnimation = back.animation;
			gui.levelEditorBackButtonAppearClip = GameLevelScene.Clip("levelEditorBackButtonAppear");
			gui.levelEditorBackButtonDisappearClip = GameLevelScene.Clip("levelEditorBackButtonDisappear");
			back.animation.clips.AddRange(new[] { gui.levelEditorBackButtonAppearClip, gui.levelEditorBackButtonDisappearClip });
			// the clips of GameLevel's HUD (HUD/Pause, HUD/BottomHUD) that the editor plays
			gui.gamePauseButtonAppearClip = GameLevelScene.Clip("gamePauseButtonAppear");
			gui.gamePauseButtonDisappearClip = GameLevelScene.Clip("gamePauseButtonDisappear");
			gui.gameHUDHideClip = GameLevelScene.Clip("gameHUDHide");
			gui.gameHUDShowClip = GameLevelScene.Clip("gameHUDShow");

			// the side bar down the right of the screen (it leaves to the right in test play): the arrows and the items
			gui.levelEditorSideBar = Hud("SideBar", guiGO, new Vector3(Depth, -1.25f, -9.42f), typeof(MeshRenderer), typeof(BoxCollider));
			gui.levelEditorSideBar.GetComponent<BoxCollider>().size = new Vector3(0.1f, 13.5f, 2.5f);
			gui.levelEditorSideBarOffscreenPos = new Vector2(-9.42f, -13f);
			GameObject[] items = new GameObject[Items];
			for (int i = 0; i < Items; i++) items[i] = Button(gui.levelEditorSideBar, TabManager.itemPrefix + i, new Vector3(-0.1f, 3.3f - 2.2f * i, 0f), true);
			ToggleMaterials left = Arrow(gui.levelEditorSideBar, "ListArrowLeft", 5.6f);
			ToggleMaterials right = Arrow(gui.levelEditorSideBar, "ListArrowRight", -5.6f);

			// Owlbert's speech bubble, below the screen until he speaks
			gui.bubbleGroup = Hud("Bubble", guiGO, new Vector3(Depth, -10f, 0f));
			gui.bubbleText = Hud("BubbleText", gui.bubbleGroup, Vector3.zero, typeof(TextMesh)).GetComponent<TextMesh>();

			GameObject editor = Scene.Root("LevelEditor", typeof(LevelEditor), typeof(LevelEditorCam), typeof(TabManager), typeof(OwlbertNotification));
			LevelEditor levelEditor = editor.GetComponent<LevelEditor>();
			levelEditor.dashCornerSize = 8;
			levelEditor.dashLineHeight = 4;
			levelEditor.dashLineSpaceHeight = 4;
			levelEditor.groundEdgePadding = 15f;
			// the selected piece's delete button is a picture drawn under a clear one: `click Delete`
			levelEditor.nothingTexture = new Texture2D(20, 20, TextureFormat.ARGB32, false);
			levelEditor.nothingTexture.name = "Delete";

			TabManager tabs = editor.GetComponent<TabManager>();
			tabs.topBarT = gui.levelEditorTopBar.transform;
			tabs.itemButtons = items;
			tabs.leftArrow = left;
			tabs.rightArrow = right;
			// (the drop ship destroys itself in the editor and the pistons come out at once, unplaced: not offered here)
			string[] specials = { "rocket", "elevator", "jumpPlatform", "birds", Level.babyMarkerPrefabName };
			tabs.desertTabsPrefab = Tabs("desertTabs", new[] { "ground", "groundUp", "groundDown" }, null, new[] { "cactus", "rock" }, specials);
			tabs.undergroundTabsPrefab = Tabs("undergroundTabs", new[] { "ground", "groundUp", "groundDown" }, new[] { "cave_ceiling" }, new[] { "rock" }, specials);
			tabs.forestTabsPrefab = Tabs("forestTabs", new[] { "ground", "groundUp", "groundDown" }, null, new[] { "tree", "rock" },
				new[] { "rocket", "elevator", "jumpPlatform", "birds", "squirrel", Level.babyMarkerPrefabName });

			OwlbertNotification owlbert = editor.GetComponent<OwlbertNotification>();
			owlbert.firstTimeQuote = "Hoo! Drag pieces from the right into your level, then hit Play to try it.";
			owlbert.quotes = new[] { "Remember to save your level!", "Try your level with Play: the truck has to reach the flag." };

			GameObject controller = Scene.Root("LevelEditorController", typeof(LevelEditorController));
			gui.menu = controller.GetComponent<LevelEditorController>();
			gui.menu.guiCtrl = gui;
		}

		// an object of the HUD layer under parent (or a root), at that local position
		static GameObject Hud(string name, GameObject parent, Vector3 localPosition, params System.Type[] components)
		{
			GameObject go = parent == null ? Scene.Root(name, components) : Scene.Child(parent, name, components);
			go.transform.localPosition = localPosition;
			go.layer = Layers.hudLayer;
			return go;
		}

		static GameObject Button(GameObject parent, string action, Vector3 localPosition, bool onDown)
		{
			GameObject go = Hud(action, parent, localPosition, typeof(MeshRenderer), typeof(BoxCollider), typeof(global::Button));
			go.GetComponent<BoxCollider>().size = new Vector3(0.1f, 2f, 1.8f);
			global::Button button = go.GetComponent<global::Button>();
			button.action = action;
			// an item is dragged out of the side bar: it is taken when the mouse goes down on it
			button.actionOnDown = onDown;
			return go;
		}

		static ToggleMaterials Arrow(GameObject sideBar, string action, float y)
		{
			GameObject arrow = Button(sideBar, action, new Vector3(-0.1f, y, 0f), false);
			return arrow.AddComponent<ToggleMaterials>();
		}

		// a set of tabs for one level type: the ground, the ceiling (underground only), decorations, obstacles, specials
		static GameObject Tabs(string name, string[] ground, string[] ceiling, string[] decorations, string[] specials)
		{
			GameObject root = Scene.Prefab(name, null);
			float z = 8f;
			Tab(root, "GroundTab", ground, ref z);
			if (ceiling != null) Tab(root, "CeilingTab", ceiling, ref z);
			Tab(root, "DecorationTab", decorations, ref z);
			Tab(root, "ObstacleTab", new[] { "crate", "TNT", "teeterTotter" }, ref z);
			Tab(root, "SpecialTab", specials, ref z);
			return root;
		}

		static void Tab(GameObject tabs, string name, string[] prefabs, ref float z)
		{
			GameObject go = Scene.Child(tabs, name, typeof(MeshRenderer), typeof(BoxCollider), typeof(global::Button), typeof(global::Tab));
			go.layer = Layers.hudLayer;
			go.transform.localPosition = new Vector3(0f, 0f, z);
			go.GetComponent<BoxCollider>().size = new Vector3(0.1f, 1.5f, 1.5f);
			z -= 1.6f;
			go.GetComponent<global::Button>().action = name;
			global::Tab tab = go.GetComponent<global::Tab>();
			tab.tabRenderer = go.renderer;
			tab.tabItems = new TabItem[prefabs.Length];
			for (int i = 0; i < prefabs.Length; i++)
			{
				tab.tabItems[i] = new TabItem();
				tab.tabItems[i].prefab = global::LevelPrefabs.Prefabs[prefabs[i]];
				tab.tabItems[i].preview = new Texture2D(64, 64, TextureFormat.RGB24, false);
				tab.tabItems[i].preview.name = prefabs[i];
			}
		}
	}
}
