// The game as the Player starts it: a fresh process (the game's static state as at its start), the Loader,
// then the main menu; typed inputs through Player.Game.Do. The game's output is kept in Output.
using System;
using System.Collections.Generic;
using System.IO;
using System.Reflection;
using UnityEngine;

namespace Tests
{
	public abstract class Launched : Fresh, IDisposable
	{
		protected readonly StringWriter Output = new StringWriter();

		protected Launched()
		{
			Host.Out = Output;
		}

		/// <summary>
		/// Fresh has no Dispose; Host.Out goes back to the console here.
		/// </summary>
		public void Dispose()
		{
			Host.Out = Console.Out;
		}

		protected static void Launch()
		{
			// Put back every static field as read at load. Const and readonly fields were never
			// read, so objects they hold keep whatever state earlier tests gave them.
			foreach (KeyValuePair<FieldInfo, object> field in AtStart) field.Key.SetValue(null, field.Value);
			BrassMonkey.Phones.Reset();	// the SDK as at its start: the last run's connection lets go of its port
			Player.Game.Start();
		}

		// the game's static fields as a new process has them, read before any test runs
		static readonly Dictionary<FieldInfo, object> AtStart = new Dictionary<FieldInfo, object>();

		/// <summary>
		/// Runs once when the test assembly loads, before any test, so the values read are
		/// untouched.
		/// </summary>
		[System.Runtime.CompilerServices.ModuleInitializer]
		internal static void ReadStaticsAtStart()
		{
			// a new process sets the project up (its layers) before the game's classes start
			Player.Game.Setup(null, null, false);
			foreach (Type type in typeof(LevelSelect).Assembly.GetTypes())
			{
				// Open generic types have no static fields to read, and names with '<' are
				// compiler-generated types.
				if (type.ContainsGenericParameters || type.Name.Contains("<")) continue;
				// Runs the static constructor first, so the values read are the initialized ones.
				System.Runtime.CompilerServices.RuntimeHelpers.RunClassConstructor(type.TypeHandle);
				foreach (FieldInfo f in type.GetFields(BindingFlags.Static | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
				{
					if (!f.IsLiteral && !f.IsInitOnly) AtStart[f] = f.GetValue(null);
				}
			}
		}

		// a new run of the Player on the same prefs file
		protected static void Restart(string prefsFile)
		{
			Host.Reset();
			Player.Game.Setup(prefsFile, null, false);
			Launch();
		}

		protected static void Do(params string[] lines)
		{
			foreach (string line in lines) Player.Game.Do(line);
		}

		protected static bool Shows(string text)
		{
			return Host.Screen.Contains(text);
		}

		protected static float CameraX
		{
			get { return Camera.main.transform.position.x; }
		}

		protected static LevelSelect Select
		{
			get { return LevelSelect.Singleton; }
		}

		// the level list's line for a level ("Locked" while its bucket is)
		protected static string ListLine(int bucket, int level)
		{
			foreach (LevelItem item in UnityEngine.Object.FindObjectsOfType(typeof(LevelItem)))
			{
				// Level items are named "bucket:level", such as "3:0".
				if (item.Visible && item.name == bucket + ":" + level) return item.levelText.text;
			}
			return null;
		}
	}
}
