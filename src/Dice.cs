using System.Collections.Generic;

/// <summary>
/// The game's dice. Every value comes from UnityEngine.Random, which both players of a network
/// game seed alike when the match starts, so both machines roll the same numbers.
/// </summary>
public class Dice {
	/// <summary>
	/// Rolls the given number of six-sided dice.
	/// </summary>
	public DiceRoll Roll(int dice) {
		int[] result = new int[dice];
		for (int i = 0; i < dice; i++) {
			result[i] = UnityEngine.Random.Range(1, 7);
		}
		return new DiceRoll(result);
	}

	/// <summary>
	/// Random selection among units: each unit rolls one die in list order, and the units with the
	/// highest roll are selected, all of them when tied.
	/// </summary>
	public List<Unit> RandomSelectUnits(List<Unit> units) {
		List<Unit> selected = new List<Unit>();
		int highest = 0;
		foreach (Unit unit in units) {
			int dr = Roll(1).sum;
			if (dr > highest) {
				highest = dr;
				selected.Clear();
			}
			if (dr == highest) {
				selected.Add(unit);
			}
		}
		return selected;
	}
}
