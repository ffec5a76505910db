// The start: plays Unity's part for the game. It opens the first scene, Loader, and each scene the game asks for,
// runs frames at a fixed step, and reads typed lines from standard input, one an input (see Game.Do).
// Settings: --prefs FILE (the PlayerPrefs file), --portal URL (the Level Portal's address), --scene NAME (the first
// scene, as the editor plays the scene open in it; Loader by default).
using System;

namespace Player
{
	internal static class Program
	{
		static int Main(string[] args)
		{
			string prefs = null, portal = null, scene = "Loader";
			for (int i = 0; i + 1 < args.Length; i += 2)
			{
				if (args[i] == "--prefs") prefs = args[i + 1];
				else if (args[i] == "--portal") portal = args[i + 1];
				else if (args[i] == "--scene") scene = args[i + 1];
				else { Console.Error.WriteLine("usage: Player [--prefs FILE] [--portal URL] [--scene NAME]"); return 2; }
			}
			Game.Setup(prefs, portal, true);
			Game.Start(scene);
			Game.PrintTexts();
			string line;
			while ((line = Console.ReadLine()) != null)
			{
				if (line.Trim().Length == 0) continue;
				Console.WriteLine("> " + line.Trim());
				if (!Game.Do(line.Trim())) break;
				Game.PrintTexts();
			}
			return 0;
		}
	}
}
