/// <summary>
/// What Scenario.QueryMovingStack found out about a set of moving units: whether they continue
/// an unfinished moving stack, split from it, or start a new one.
/// </summary>
public class MovingStackQuery {
	public bool containsNewUnit;
	public bool containsOldUnit;
	public MovingStack movingStack;
	public bool isSubStack;
	/// <summary>
	/// The units left behind by the sub-stack cannot move anyway (pinned, broken, KIA or removed).
	/// </summary>
	public bool isSubStackButOnlyWithoutUnitsIncapableOfMovement;
}
