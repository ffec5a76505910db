// The builder the scene tables use: objects named as the game finds them, holding the game's own components.
// What a table leaves unset in the Inspector is wired to blank placeholders when the scene is finished,
// the way a scene wires its art.
using System;
using System.Collections.Generic;
using UnityEngine;

namespace Player
{
	internal static class Scene
	{
		static readonly List<GameObject> made = new List<GameObject>();

		// A root object of the scene.
		public static GameObject Root(string name, params Type[] components)
		{
			return Add(new GameObject(name), components);
		}

		// An object under another (its transform's child).
		public static GameObject Child(GameObject parent, string name, params Type[] components)
		{
			GameObject go = new GameObject(name);
			go.transform.parent = parent.transform;
			return Add(go, components);
		}

		// A prefab: an asset that the game instantiates; registered for Resources.Load when a path is given.
		public static GameObject Prefab(string name, string resourcePath, params Type[] components)
		{
			GameObject go = Add(Host.NewPrefab(name), components);
			if (resourcePath != null) Host.Prefabs[resourcePath] = go;
			return go;
		}

		static GameObject Add(GameObject go, Type[] components)
		{
			foreach (Type type in components)
			{
				go.AddComponent(type);
				// Unity gives a TextMesh its MeshRenderer
				if (type == typeof(TextMesh) && go.GetComponent<Renderer>() == null) go.AddComponent(typeof(MeshRenderer));
			}
			made.Add(go);
			return go;
		}

		// Wires what the tables left unset, for every object made since the last call.
		public static void Finish()
		{
			foreach (GameObject go in made.ToArray()) Blanks.Wire(go);
			made.Clear();
		}
	}
}
