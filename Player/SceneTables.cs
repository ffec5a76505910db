// The scenes of the game, each a short table of the root objects it holds (see Player/Scenes).
using UnityEngine;

namespace Player
{
	internal static class SceneTables
	{
		public static void Build(string name)
		{
			switch (name)
			{
				case "Loader": LoaderScene.Build(); break;
				case "MainMenu": MainMenuScene.Build(); break;
				case "GameLevel": GameLevelScene.Build(); break;
				case "LevelEditorScene": LevelEditorScene.Build(); break;
				case "BrassMonkeyController": BrassMonkeyControllerScene.Build(); break;
				default: Debug.LogError("Scene '" + name + "' has no table in the Player"); break;
			}
			Scene.Finish();
		}
	}
}
