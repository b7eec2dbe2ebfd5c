using System.Collections.Generic;

/// <summary>
/// A pin task check of a group of units, counting those it pinned, with a line per unit for the
/// event panel.
/// </summary>
public class PinTaskCheck {
	public int unitsPinned;
	public List<string> results = new List<string>();

	/// <summary>
	/// Each unit rolls its own check with the modifier; withLeadership as in MoraleCheck (the
	/// leader loss event passes false).
	/// </summary>
	public PinTaskCheck(List<Unit> units, int drm, bool withLeadership) {
		foreach (Unit unit in MoraleCheck.LeadersFirst(units)) {
			PinTaskCheckResult result = unit.PinTaskCheck(drm + (withLeadership ? MoraleCheck.Leadership(unit) : 0));
			if (result.result == PinTaskCheckResult.PINNED) {
				unitsPinned++;
			}
			results.Add(MoraleCheck.Line(unit, "PTC", result.originalDR, result.finalDR, result.result == PinTaskCheckResult.PINNED ? "pinned" : "passed"));
		}
	}
}
