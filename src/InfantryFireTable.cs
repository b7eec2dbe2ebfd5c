using System.Collections.Generic;
using System.IO;
using UnityEngine;

/// <summary>
/// The infantry fire table, the chart fire attacks are resolved on, read from the data folder's
/// infantryfiretable.txt: the result of each firepower column by final DR, and the breakdown
/// numbers of the support weapons. It is a fact of the scenario player, loaded when the player
/// opens.
/// </summary>
public class InfantryFireTable : AbstractFact {
	public static string CHART_FILE = "infantryfiretable.txt";

	private List<int> columns = new List<int>();
	/// <summary>
	/// The results of each final DR from 0 on, one per column (after the DR itself).
	/// </summary>
	private List<string[]> rows = new List<string[]>();
	/// <summary>
	/// By support weapon type: the breakdown number and what a breakdown does.
	/// </summary>
	private Dictionary<string, string[]> breakdowns = new Dictionary<string, string[]>();

	public static InfantryFireTable LoadChart(ViewManager vM) {
		InfantryFireTable ift = new InfantryFireTable();
		foreach (string line in File.ReadAllLines(Path.Combine(Application.dataPath, CHART_FILE))) {
			string[] w = line.Split(new char[] { ' ', '\t' }, System.StringSplitOptions.RemoveEmptyEntries);
			if (w.Length == 0 || w[0].StartsWith("#")) {
				continue;
			}
			if (w[0] == "FP") {
				for (int i = 1; i < w.Length; i++) {
					ift.columns.Add(int.Parse(w[i]));
				}
			}
			else if (w[0] == "B") {
				ift.breakdowns.Add(w[1], new string[] { w[2], w[3] });
			}
			else {
				ift.rows.Add(w);
			}
		}
		return ift;
	}

	public void UnloadChart() {
		columns.Clear();
		rows.Clear();
		breakdowns.Clear();
	}

	/// <summary>
	/// The highest column not above the firepower, moved shift columns to the left (cowering);
	/// 0 when no column is left: the attack has no effect.
	/// </summary>
	public int GetColumn(float firepower, int shift) {
		int index = columns.FindLastIndex(c => c <= firepower) - shift;
		return index < 0 ? 0 : columns[index];
	}

	/// <summary>
	/// The result on the column for the final DR: nKIA, K/n, nMC, NMC, PTC or "-".
	/// </summary>
	public string GetResult(int column, int finalDR) {
		if (column == 0 || finalDR >= rows.Count) {
			return "-";
		}
		return rows[Mathf.Max(finalDR, 0)][columns.IndexOf(column) + 1];
	}

	public int GetBreakdownNumber(SupportWeapon sw) {
		return int.Parse(breakdowns[sw.GetType().Name][0]);
	}

	public bool IsEliminatedOnBreakdown(SupportWeapon sw) {
		return breakdowns[sw.GetType().Name][1] == "eliminated";
	}
}
