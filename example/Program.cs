// Does the player's part: starts the game on the engine stand-in and feeds it the input from standard input, one
// command a line, printing the screen as text after each click and wait.
using System;
using System.Globalization;
using UnityEngine;

public static class Program {

	public static void Main(string[] args) {
		Editor.Register();
		Engine.Start(args.Length > 0 ? int.Parse(args[0]) : 0);
		Engine.Step();
		string line;
		while ((line = Console.ReadLine()) != null) {
			string[] words = line.Split(' ', StringSplitOptions.RemoveEmptyEntries);
			if (words.Length == 0)
				continue;
			string rest = line.Trim().Substring(words[0].Length).Trim();
			float x, y;
			switch (words[0]) {
			case "click":
				if (!Engine.Drawn.Exists(item => item == "[Button] " + rest || item.StartsWith("[Toggle") && item.EndsWith("] " + rest))) {
					Console.WriteLine("no " + rest + " on screen");
					break;
				}
				// The click's frame, then one that shows what it led to.
				Engine.Click = rest;
				Engine.Step();
				Engine.Step();
				Show();
				break;
			case "hold":
				Engine.Buttons.Add(rest);
				break;
			case "release":
				Engine.Buttons.Remove(rest);
				break;
			case "axis":
				if (words.Length == 3 && Number(words[2], out x))
					Engine.Axes[words[1]] = Mathf.Clamp(x, -1, 1);
				else
					Console.WriteLine("no number read in: " + line);
				break;
			case "mouse":
				if (words.Length == 3 && Number(words[1], out x) && Number(words[2], out y))
					Engine.Mouse = new Vector3(x, y, 0);
				else
					Console.WriteLine("no number read in: " + line);
				break;
			case "wait":
				if (words.Length == 2 && Number(words[1], out x)) {
					Engine.Run(x);
					Show();
				} else
					Console.WriteLine("no number read in: " + line);
				break;
			default:
				Console.WriteLine("unknown command: " + line);
				break;
			}
		}
	}

	static bool Number(string text, out float value) {
		return float.TryParse(text, NumberStyles.Float, CultureInfo.InvariantCulture, out value);
	}

	static void Show() {
		Console.WriteLine("time " + Time.time.ToString("0.00", CultureInfo.InvariantCulture));
		foreach (string item in Engine.Drawn)
			Console.WriteLine(item);
		foreach (var texture in Engine.Textures)
			if (texture.Value > 0)
				Console.WriteLine("[" + texture.Key + "] alpha " + texture.Value.ToString("0.00", CultureInfo.InvariantCulture));
	}
}
