using System.Xml.Serialization;

/// <summary>
/// The victory condition of a scenario, saved with it: Test tells whether the scenario attacker
/// has won. Concrete conditions get an [XmlInclude] here.
/// </summary>
[XmlInclude(typeof(LocationControlVictoryCondition))]
public abstract class AVictoryConditionBool {
	public abstract bool Test(WW2T ww2t);
}
