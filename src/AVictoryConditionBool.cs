/// <summary>
/// The victory condition of a scenario, saved with it: Test tells whether the scenario attacker
/// has won. Concrete conditions get an [XmlInclude] here.
/// </summary>
public abstract class AVictoryConditionBool {
	public abstract bool Test(WW2T ww2t);
}
