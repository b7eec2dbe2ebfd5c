using System.Collections.Generic;

/// <summary>
/// A row of the close combat inspector: the ids of one side's units grouped in it (as one side
/// arranges them, see CloseCombatAttack) and, for a side's own row, its attack mode: an attacking
/// row attacks the enemy units of the same row.
/// </summary>
public class CloseCombatGroup {
	public bool isAttacking;
	public List<int> unitIDs = new List<int>();
}
