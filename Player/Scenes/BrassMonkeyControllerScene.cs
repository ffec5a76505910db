// The BrassMonkeyController scene: the phone side, the controller app a Brass Monkey phone runs (on iOS, through a
// native plugin). Its screens, which the host's strings choose, and the menu that sends the host its buttons' strings.
// The game screen's touch pad is off until the game screen is shown.
using UnityEngine;

namespace Player
{
	internal static class BrassMonkeyControllerScene
	{
		static readonly string[] Screens = { "MainMenuScreen", "LevelSelectScreen", "LSTutorialScreen", "GameScreen", "PauseScreen", "DeathScreen" };

		public static void Build()
		{
			GameObject camera = Scene.Root("Main Camera", typeof(Camera));
			camera.tag = "MainCamera";
			Scene.Root("BrassMonkeyController", typeof(BrassMonkeyController));

			GameObject menu = Scene.Root("BrassMonkeyMenu", typeof(BrassMonkeyGUIController), typeof(BrassMonkeyMenuController));
			BrassMonkeyGUIController gui = menu.GetComponent<BrassMonkeyGUIController>();
			gui.cam = camera.GetComponent<Camera>();
			gui.menu = menu.GetComponent<BrassMonkeyMenuController>();
			gui.menu.guiCtrl = gui;
			gui.cameraMoveAxes = new Int3(1, 1, 0);
			gui.screens = new StringTransformPair[Screens.Length];
			for (int i = 0; i < Screens.Length; i++)
			{
				GameObject screen = Scene.Root(Screens[i]);
				screen.transform.position = new Vector3(30f * (i + 1), 0f, 0f);
				gui.screens[i] = new StringTransformPair();
				gui.screens[i].name = Screens[i];
				gui.screens[i].t = screen.transform;
				if (Screens[i] == "GameScreen") screen.AddComponent<BrassMonkeyGameScreen>().enabled = false;
			}
		}
	}
}
