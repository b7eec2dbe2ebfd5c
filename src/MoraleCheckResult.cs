/// <summary>
/// The result of one unit's morale check: the original roll, the roll with its modifier, and what
/// happened to the unit.
/// </summary>
public class MoraleCheckResult {
	public static int PASSED = 0;
	public static int PINNED = 1;
	public static int BROKEN = 2;
	/// <summary>
	/// Casualty reduction, the unit eliminated.
	/// </summary>
	public static int CR = 3;
	/// <summary>
	/// Casualty reduction to a unit that is broken (resultingUnitOfCR).
	/// </summary>
	public static int CR_BROKEN = 4;

	public int originalDR;
	public int finalDR;
	public int result;
	public Infantry resultingUnitOfCR;

	public MoraleCheckResult(WW2T ww2t, Unit unit, DiceRoll diceRoll, int drm) {
		originalDR = diceRoll.sum;
		finalDR = diceRoll.sum + drm;
	}
}
