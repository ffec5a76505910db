// The prefabs the game loads by name with Resources.Load, built as blank-art assets.
using UnityEngine;

namespace Player
{
	internal static class Prefabs
	{
		public static void Register()
		{
			LevelSelectPrefab.Build();

			// the Level Portal's controller and the levels kept on this machine
			GameObject primary = Scene.Prefab("PrimaryController", "PrimaryController", typeof(PrimaryController), typeof(LocalStorage));
			primary.GetComponent<PrimaryController>().localStorage = primary.GetComponent<LocalStorage>();

			// the level-style buttons are pictures: named as their captions, so "click Desert" picks one
			GUIDialogs dialogs = Scene.Prefab("GUIDialogs", "GUIDialogs", typeof(GUIDialogs)).GetComponent<GUIDialogs>();
			dialogs.desertPreview = Picture("Desert");
			dialogs.undergroundPreview = Picture("Underground");
			dialogs.forestPreview = Picture("Forest");

			LevelPrefabs.Build();

			Scene.Finish();
		}

		static Texture2D Picture(string name)
		{
			Texture2D texture = new Texture2D(128, 128, TextureFormat.RGB24, false);
			texture.name = name;
			return texture;
		}
	}
}
