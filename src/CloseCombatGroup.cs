/// <summary>
/// A row of the close combat inspector: units of one side grouped to attack together. Which units
/// stand in which row is kept in CloseCombatAttack's unitsToRows; isAttacking is the row's attack
/// mode.
/// </summary>
public class CloseCombatGroup {
	public bool isAttacking;
}
