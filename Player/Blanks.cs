// Blank placeholders for the art a scene wires in the Inspector: a Material, Texture2D, AudioClip, Font, Mesh or
// AnimationClip of the field's name; an engine component on a new GameObject of that name; arrays of a few blanks;
// [Serializable] classes created as the Inspector creates them. Fields holding the game's own components are the
// scene table's to set, and are left alone.
using System;
using System.Reflection;
using UnityEngine;

namespace Player
{
	internal static class Blanks
	{
		const int ArrayLength = 8;

		public static void Wire(GameObject go)
		{
			foreach (Component c in go.components.ToArray())
				if (c is MonoBehaviour) WireFields(c);
		}

		static void WireFields(object holder)
		{
			foreach (FieldInfo f in holder.GetType().GetFields(BindingFlags.Instance | BindingFlags.Public))
			{
				if (f.IsDefined(typeof(NonSerializedAttribute), false) || f.IsInitOnly || f.IsDefined(typeof(HideInInspector), true)) continue;
				if (f.GetValue(holder) != null) continue;
				Type type = f.FieldType;
				if (type.IsArray && IsArt(type.GetElementType()))
				{
					Array blanks = Array.CreateInstance(type.GetElementType(), ArrayLength);
					for (int i = 0; i < ArrayLength; i++) blanks.SetValue(Make(type.GetElementType(), f.Name + i), i);
					f.SetValue(holder, blanks);
				}
				else if (IsArt(type))
				{
					f.SetValue(holder, Make(type, f.Name));
				}
				else if (type.IsClass && type.IsDefined(typeof(SerializableAttribute), false) && !type.IsArray && type != typeof(string) && !type.IsGenericType)
				{
					object value = Activator.CreateInstance(type, true);
					WireFields(value);
					f.SetValue(holder, value);
				}
			}
		}

		static bool IsArt(Type type)
		{
			if (type == typeof(GUIStyle)) return true;
			if (!typeof(UnityEngine.Object).IsAssignableFrom(type)) return false;
			return !typeof(MonoBehaviour).IsAssignableFrom(type) && type != typeof(UnityEngine.Object) && type != typeof(Component);
		}

		static object Make(Type type, string name)
		{
			if (type == typeof(GameObject)) return new GameObject(name);
			if (typeof(Component).IsAssignableFrom(type))
			{
				if (type == typeof(Transform)) return new GameObject(name).transform;
				if (type == typeof(Renderer)) type = typeof(MeshRenderer);
				if (type == typeof(Collider)) type = typeof(BoxCollider);
				GameObject go = new GameObject(name);
				if (type == typeof(TextMesh)) go.AddComponent(typeof(MeshRenderer));
				return go.AddComponent(type);
			}
			if (type == typeof(Texture) || type == typeof(Texture2D))
			{
				Texture2D texture = new Texture2D(4, 4, TextureFormat.RGB24, false);
				texture.name = name;
				return texture;
			}
			object blank = Activator.CreateInstance(type, true);
			UnityEngine.Object asset = blank as UnityEngine.Object;
			if (asset != null) asset.name = name;
			return blank;
		}
	}
}
