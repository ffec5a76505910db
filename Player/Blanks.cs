// Blank placeholders for the art a scene wires in the Inspector: a Material, Texture2D, AudioClip, Font, Mesh or
// AnimationClip of the field's name; an engine component on a new GameObject of that name, made a child of the
// holder's object (so a prefab's blanks are part of the prefab); a blank Material on each Renderer; arrays of a few
// blanks; [Serializable] classes created as the Inspector creates them, and empty arrays and lists of other values
// (the Inspector never leaves them null). Fields holding the game's own components are the scene table's to set, and
// are left alone.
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
			{
				if (c is MonoBehaviour) WireFields(c, go);
				Renderer r = c as Renderer;
				if (r != null && r.sharedMaterial == null) r.sharedMaterial = (Material)Make(typeof(Material), go.name, go);
			}
		}

		static void WireFields(object holder, GameObject owner)
		{
			foreach (FieldInfo f in holder.GetType().GetFields(BindingFlags.Instance | BindingFlags.Public))
			{
				if (f.IsDefined(typeof(NonSerializedAttribute), false) || f.IsInitOnly || f.IsDefined(typeof(HideInInspector), true)) continue;
				Type type = f.FieldType;
				object set = f.GetValue(holder);
				if (set != null)
				{
					// a [Serializable] class the table filled in part
					if (!(set is UnityEngine.Object) && type.IsClass && type != typeof(string) && Kept(type)) WireFields(set, owner);
					continue;
				}
				if (type.IsArray && IsArt(type.GetElementType()))
				{
					Array blanks = Array.CreateInstance(type.GetElementType(), ArrayLength);
					for (int i = 0; i < ArrayLength; i++) blanks.SetValue(Make(type.GetElementType(), f.Name + i, owner), i);
					f.SetValue(holder, blanks);
				}
				else if (IsArt(type))
				{
					f.SetValue(holder, Make(type, f.Name, owner));
				}
				else if (type.IsArray && Kept(type.GetElementType()))
				{
					f.SetValue(holder, Array.CreateInstance(type.GetElementType(), 0));
				}
				else if (type.IsGenericType && type.GetGenericTypeDefinition() == typeof(System.Collections.Generic.List<>) && Kept(type.GetGenericArguments()[0]))
				{
					f.SetValue(holder, Activator.CreateInstance(type));
				}
				else if (type == typeof(string))
				{
					f.SetValue(holder, "");
				}
				else if (Kept(type) && type.IsClass && !typeof(UnityEngine.Object).IsAssignableFrom(type))
				{
					object value = Activator.CreateInstance(type, true);
					WireFields(value, owner);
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

		// what the Inspector keeps: values, engine objects and [Serializable] classes (not the game's plain classes)
		static bool Kept(Type type)
		{
			if (type.IsValueType || type == typeof(string) || typeof(UnityEngine.Object).IsAssignableFrom(type)) return true;
			return type.IsDefined(typeof(SerializableAttribute), false) && !type.IsArray && !type.IsGenericType && type.Namespace == null;
		}

		static object Make(Type type, string name, GameObject owner)
		{
			if (type == typeof(GameObject) || typeof(Component).IsAssignableFrom(type))
			{
				GameObject go = new GameObject(name);
				go.transform.parent = owner.transform;
				go.transform.localPosition = Vector3.zero;
				if (type == typeof(GameObject)) return go;
				if (type == typeof(Transform)) return go.transform;
				if (type == typeof(Renderer)) type = typeof(MeshRenderer);
				if (type == typeof(Collider)) type = typeof(BoxCollider);
				if (type == typeof(TextMesh)) go.AddComponent(typeof(MeshRenderer));
				Component c = go.AddComponent(type);
				Renderer r = go.GetComponent<Renderer>();
				if (r != null) r.sharedMaterial = (Material)Make(typeof(Material), name, go);
				return c;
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
