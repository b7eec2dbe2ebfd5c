using System.Collections.Generic;
using System.IO;
using UnityEngine;

/// <summary>
/// The terrain chart, read from the data folder's terrainchart.txt: for each terrain (the name of
/// a Terrain2D) what it costs to enter, its TEM, its LOS hindrance, whether it is an LOS obstacle,
/// concealment terrain and open ground.
/// </summary>
public class TerrainChart {
	public static string CHART_FILE = "terrainchart.txt";

	private const int MF = 1;
	private const int TEM = 2;
	private const int HINDRANCE = 3;
	private const int OBSTACLE = 4;
	private const int CONCEALMENT = 5;
	private const int OPEN_GROUND = 6;

	/// <summary>
	/// The words of each line by terrain name: name, mf, tem, hindrance, obstacle, concealment,
	/// open ground.
	/// </summary>
	private Dictionary<string, string[]> rows = new Dictionary<string, string[]>();

	public TerrainChart() {
		foreach (string line in File.ReadAllLines(Path.Combine(Application.dataPath, CHART_FILE))) {
			string[] words = line.Split(new char[] { ' ', '\t' }, System.StringSplitOptions.RemoveEmptyEntries);
			if (words.Length > 0 && !words[0].StartsWith("#")) {
				rows.Add(words[0], words);
			}
		}
	}

	/// <summary>
	/// The MF a unit pays to move from one location into the other: the cost of the terrain it
	/// enters, of the hex's own terrain for a road hex entered across a hexside without road, and
	/// the chart's "upstairs" or "downstairs" cost for another level of the same hex.
	/// </summary>
	public float GetMF(Location from, Location to) {
		if (from.hex == to.hex) {
			return GetMF(to.level > from.level ? "upstairs" : "downstairs");
		}
		if (to.terrain.Is(typeof(Road)) && !to.hex.HasRoadThrough(((int)from.GetLocationDirectionTo(to) + 3) % 6)) {
			return GetMF(to.hex.terrain.name);
		}
		return GetMF(to.terrain.name);
	}

	/// <summary>
	/// The MF of a chart row: a terrain, or "bypass" (moving along a hexside of an obstacle hex).
	/// </summary>
	public float GetMF(string row) {
		return float.Parse(rows[row][MF], System.Globalization.CultureInfo.InvariantCulture);
	}

	/// <summary>
	/// Whether the location is in concealment terrain, where units may be concealed.
	/// </summary>
	public bool IsConcealment(Location location) {
		return rows[location.terrain.name][CONCEALMENT] == "yes";
	}

	/// <summary>
	/// The terrain effects modifier of the location's terrain for fire into it.
	/// </summary>
	public int GetTEM(Location location) {
		return int.Parse(rows[location.terrain.name][TEM]);
	}

	public int GetHindrance(Terrain2D terrain) {
		return int.Parse(rows[terrain.name][HINDRANCE]);
	}

	public bool IsObstacle(Terrain2D terrain) {
		return rows[terrain.name][OBSTACLE] == "yes";
	}

	public bool IsOpenGround(Terrain2D terrain) {
		return rows[terrain.name][OPEN_GROUND] == "yes";
	}
}
