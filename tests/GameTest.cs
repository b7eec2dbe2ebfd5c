using System;
using System.Collections.Generic;
using System.IO;
using UnityEngine;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

/// <summary>
/// Starts the program as example/ does, on a copy of the data folder, and ends it after the test.
/// </summary>
public abstract class GameTest : IDisposable {
	protected Scene scene;
	protected string data;
	protected List<string> log = new List<string>();

	protected GameTest() {
		EngineLoop.Reset();
		data = Path.Combine(Path.GetTempPath(), "ww2t-test-" + Guid.NewGuid().ToString("N"));
		Copy(Path.Combine(RepositoryRoot(), "data"), data);
		scene = new Scene(data);
	}

	public void Dispose() {
		EngineLoop.Reset();
		Directory.Delete(data, true);
	}

	public static string RepositoryRoot() {
		string dir = AppContext.BaseDirectory;
		while (!File.Exists(Path.Combine(dir, "data", "settings.cfg"))) {
			dir = Path.GetDirectoryName(dir);
		}
		return dir;
	}

	protected static void Copy(string from, string to) {
		Directory.CreateDirectory(to);
		foreach (string file in Directory.GetFiles(from)) {
			File.Copy(file, Path.Combine(to, Path.GetFileName(file)));
		}
		foreach (string dir in Directory.GetDirectories(from)) {
			Copy(dir, Path.Combine(to, Path.GetFileName(dir)));
		}
	}

	/// <summary>
	/// The log lines written since the last call.
	/// </summary>
	protected List<string> Log() {
		List<string> lines = scene.NewLogLines();
		log.AddRange(lines);
		return lines;
	}
}
