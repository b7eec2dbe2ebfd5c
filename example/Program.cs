using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.IO;
using System.Threading;
using UnityEngine;

/// <summary>
/// Starts the game in the scene the Unity editor would hold, then runs frames and takes one input line
/// a step from standard input:
///   click LABEL   clicks the active button with that label
///   hover LABEL   points at it and prints its tooltip
///   key KEYCODE   holds a key (a UnityEngine.KeyCode name such as P, Tab, Escape) down for one frame
///   type TEXT     types TEXT into the console field and presses Enter
///   field NAME TEXT  types TEXT into the input field named NAME
///   show          prints the screen
///   frames N      runs N frames
///   quit          ends the program
/// New log lines are printed as they come. The first argument is the data folder (default: data).
/// </summary>
public static class Program {
	public static int Main(string[] args) {
		Scene scene = new Scene(Path.GetFullPath(args.Length > 0 ? args[0] : "data"));
		BlockingCollection<string> lines = new BlockingCollection<string>();
		Thread reader = new Thread(() => {
			string line;
			while ((line = Console.ReadLine()) != null) {
				lines.Add(line);
			}
			lines.CompleteAdding();
		});
		reader.IsBackground = true;
		reader.Start();
		Print(scene.NewLogLines());
		while (!Application.isQuitRequested && !lines.IsCompleted) {
			string line;
			if (lines.TryTake(out line, 20)) {
				try {
					if (!Step(scene, line.Trim())) {
						break;
					}
				}
				catch (Exception e) {
					// as Unity's event system does, an exception of a handler is logged and play goes on
					Debug.LogError(e);
				}
			}
			else {
				scene.Frames(1);
			}
			Print(scene.NewLogLines());
		}
		return 0;
	}

	/// <summary>
	/// Does one input line; false for quit.
	/// </summary>
	public static bool Step(Scene scene, string line) {
		int space = line.IndexOf(' ');
		string verb = space < 0 ? line : line.Substring(0, space);
		string rest = space < 0 ? string.Empty : line.Substring(space + 1).Trim();
		switch (verb) {
			case "":
				break;
			case "click":
				if (!scene.Click(rest)) {
					Console.WriteLine("no active button " + rest);
				}
				break;
			case "hover":
				Console.WriteLine("tooltip: " + (scene.Hover(rest) ?? "(none)"));
				break;
			case "key":
				KeyCode key;
				if (Enum.TryParse(rest, out key)) {
					scene.Key(key);
				}
				else {
					Console.WriteLine("no key " + rest);
				}
				break;
			case "type":
				scene.Type(rest);
				break;
			case "field":
				// the longest run of first words that names a field, the rest its text
				string[] words = rest.Split(' ');
				int named = words.Length;
				while (named > 0 && !scene.Field(string.Join(" ", words, 0, named), string.Join(" ", words, named, words.Length - named))) {
					named--;
				}
				if (named == 0) {
					Console.WriteLine("no input field " + rest);
				}
				break;
			case "show":
				Console.Write(scene.Show());
				break;
			case "frames":
				int n;
				if (int.TryParse(rest, out n)) {
					scene.Frames(n);
				}
				break;
			case "quit":
				return false;
			default:
				Console.WriteLine("unknown input line: " + line);
				break;
		}
		return true;
	}

	private static void Print(List<string> lines) {
		foreach (string line in lines) {
			Console.WriteLine(line);
		}
	}
}
