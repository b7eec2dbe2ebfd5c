using System.Collections.Generic;

/// <summary>
/// A morale check of a group of units, counting what it did to them, with a line per unit for the
/// event panel.
/// </summary>
public class MoraleCheck {
	public int unitsEliminated;
	public int unitsReduced;
	public int unitsBroken;
	public int unitsPinned;
	public List<string> results = new List<string>();

	/// <summary>
	/// Each unit rolls its own check with the modifier. withLeadership: the leaders check first,
	/// and each other unit adds the best leadership DRM of the good order leaders of its side in
	/// its location; the leader loss events pass false, their leader being lost.
	/// </summary>
	public MoraleCheck(List<Unit> units, int drm, bool withLeadership) {
		foreach (Unit unit in LeadersFirst(units)) {
			Count(unit, unit.MoraleCheck(drm + (withLeadership ? Leadership(unit) : 0)));
		}
	}

	/// <summary>
	/// Every unit is checked on the same roll, such as the roll of the attack that caused it.
	/// </summary>
	public MoraleCheck(DiceRoll diceRoll, List<Unit> units, int drm) {
		foreach (Unit unit in units) {
			Count(unit, unit.MoraleCheck(diceRoll, drm));
		}
	}

	public static List<Unit> LeadersFirst(List<Unit> units) {
		List<Unit> ordered = units.FindAll(u => u.Is(typeof(Leader)));
		ordered.AddRange(units.FindAll(u => !u.Is(typeof(Leader))));
		return ordered;
	}

	/// <summary>
	/// The best (lowest) leadership DRM of the other good order leaders of the unit's side in its
	/// location, 0 without one.
	/// </summary>
	public static int Leadership(Unit unit) {
		int drm = 0;
		foreach (Unit other in unit.location.GetUnits(unit.owner)) {
			if (other != unit && other.Is(typeof(Leader)) && other.IsInGoodOrder()) {
				drm = System.Math.Min(drm, ((Leader)other).GetLeadershipDRM());
			}
		}
		return drm;
	}

	/// <summary>
	/// A line of a check for the event panel: "Squad #2 MC 7+1 = 8: broken".
	/// </summary>
	public static string Line(Unit unit, string check, int originalDR, int finalDR, string what) {
		int drm = finalDR - originalDR;
		return unit.GetType().Name + " #" + unit.id + " " + check + " " + originalDR + (drm < 0 ? "" : "+") + drm + " = " + finalDR + ": " + what;
	}

	private void Count(Unit unit, MoraleCheckResult result) {
		string what = "passed";
		if (result.result == MoraleCheckResult.CR) {
			unitsEliminated++;
			what = "eliminated";
		}
		else if (result.result == MoraleCheckResult.CR_BROKEN) {
			unitsReduced++;
			what = "reduced and broken";
		}
		else if (result.result == MoraleCheckResult.BROKEN) {
			unitsBroken++;
			what = "broken";
		}
		else if (result.result == MoraleCheckResult.PINNED) {
			unitsPinned++;
			what = "pinned";
		}
		results.Add(Line(unit, "MC", result.originalDR, result.finalDR, what));
	}
}
