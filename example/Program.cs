// Starts the game: builds the scenes, loads the menu and plays the commands read from standard input.
using System;
using System.Globalization;
using UnityEngine;

public static class Program
{
	public static void Main()
	{
		Scenes.Setup("playerprefs.txt");
		Host.LoadLevel(0);
		Host.Frame();
		string line;
		while ((line = Console.ReadLine()) != null) {
			string[] words = line.Trim().Split(' ', StringSplitOptions.RemoveEmptyEntries);
			if (words.Length > 0) {
				Run(words, line.Trim());
			}
		}
	}

	static float Number(string word) { return float.Parse(word, CultureInfo.InvariantCulture); }

	static void Run(string[] words, string line)
	{
		float x, y;
		switch (words[0]) {
		case "wait":
			Host.Run(Number(words[1]));
			break;
		case "tap":
			if (words.Length == 3 && float.TryParse(words[1], NumberStyles.Float, CultureInfo.InvariantCulture, out x)
				&& float.TryParse(words[2], NumberStyles.Float, CultureInfo.InvariantCulture, out y)) {
				Host.Tap(x, y);
			} else {
				string name = line.Substring(4).Trim();
				if (!Host.Tap(name)) {
					Console.WriteLine("no button " + name);
					break;
				}
			}
			Host.Frame();
			break;
		case "tilt":
			Host.Tilt(Number(words[1]), Number(words[2]));
			break;
		case "orient":
			Host.Orient((DeviceOrientation)Enum.Parse(typeof(DeviceOrientation), words[1]));
			break;
		case "screen":
			Console.WriteLine("screen " + Screen.orientation);
			foreach (Drawn d in Host.Drawn) {
				Console.WriteLine("  " + d);
			}
			break;
		default:
			Console.WriteLine("commands: wait S, tap NAME, tap X Y, tilt X Y, orient LandscapeLeft|LandscapeRight, screen");
			break;
		}
	}
}
