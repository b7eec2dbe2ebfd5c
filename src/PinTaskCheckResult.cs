/// <summary>
/// The result of one unit's pin task check: the original roll, the roll with its modifier, and
/// whether the unit was pinned.
/// </summary>
public class PinTaskCheckResult {
	public static int PASSED = 0;
	public static int PINNED = 1;

	public int originalDR;
	public int finalDR;
	public int result;

	public PinTaskCheckResult(WW2T ww2t, Unit unit, DiceRoll diceRoll, int drm) {
		originalDR = diceRoll.sum;
		finalDR = diceRoll.sum + drm;
	}
}
