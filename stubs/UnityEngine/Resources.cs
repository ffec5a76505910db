// Part of the stand-in of the Unity engine (UnityEngine.dll).
// Covers Resources.Load and TextAsset: text files from <Host.DataPath>/Resources, else the prefabs the player
// registered in Host.Prefabs.
using System;
using System.IO;
using System.Text;

namespace UnityEngine
{
	public sealed class Resources
	{
		Resources() { }

		public static Object Load(string path) { return Load(path, typeof(Object)); }

		public static Object Load(string path, Type systemTypeInstance)
		{
			if (path == null) return null;
			if (systemTypeInstance.IsAssignableFrom(typeof(TextAsset)) && Host.DataPath != null)
			{
				foreach (string ext in new string[] { ".xml", ".txt" })
				{
					string file = Path.Combine(Path.Combine(Host.DataPath, "Resources"), path + ext);
					if (File.Exists(file))
					{
						TextAsset asset = new TextAsset(File.ReadAllBytes(file));
						asset.m_name = Path.GetFileName(path);
						return asset;
					}
				}
			}
			Object prefab;
			if (Host.Prefabs != null && Host.Prefabs.TryGetValue(path, out prefab) && prefab && systemTypeInstance.IsInstanceOfType(prefab)) return prefab;
			return null;
		}
	}

	public class TextAsset : Object
	{
		byte[] m_bytes;

		internal TextAsset(byte[] bytes) { m_bytes = bytes; }

		public string text
		{
			get
			{
				// a UTF-8 byte order mark is not part of the text
				int skip = m_bytes.Length >= 3 && m_bytes[0] == 0xEF && m_bytes[1] == 0xBB && m_bytes[2] == 0xBF ? 3 : 0;
				return Encoding.UTF8.GetString(m_bytes, skip, m_bytes.Length - skip);
			}
		}

		public byte[] bytes { get { return m_bytes; } }
	}
}
