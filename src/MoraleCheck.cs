using System.Collections.Generic;

/// <summary>
/// A morale check of a group of units, counting what it did to them.
/// </summary>
public class MoraleCheck {
	public int unitsEliminated;
	public int unitsReduced;
	public int unitsBroken;
	public int unitsPinned;

	/// <summary>
	/// Each unit rolls its own check with the modifier. The leader loss events pass false for
	/// option, whose meaning is for the morale check's own issue to settle.
	/// </summary>
	public MoraleCheck(List<Unit> units, int drm, bool option) {
		throw new System.NotImplementedException();
	}

	/// <summary>
	/// Every unit is checked on the same roll, such as the roll of the attack that caused it.
	/// </summary>
	public MoraleCheck(DiceRoll diceRoll, List<Unit> units, int drm) {
		throw new System.NotImplementedException();
	}
}
