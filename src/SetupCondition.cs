using System.Xml.Serialization;

/// <summary>
/// When and where a player counter enters play: in which turn and phase, and inside which setup
/// area (by counter id).
/// </summary>
public class SetupCondition {
	public int turn;
	public int phase;
	public int setupAreaID;
	/// <summary>
	/// The area of setupAreaID, found again by PlayerCounter.IsInitialized.
	/// </summary>
	[XmlIgnore]
	public SetupArea setupArea;

	public SetupCondition() {
	}

	public SetupCondition(int turn_, int phase_, int setupAreaID_) {
		turn = turn_;
		phase = phase_;
		setupAreaID = setupAreaID_;
	}

	/// <summary>
	/// Turn 0, phase 0, no setup area.
	/// </summary>
	public static SetupCondition DEFAULT() {
		return new SetupCondition(0, 0, Counter.NONE);
	}
}
