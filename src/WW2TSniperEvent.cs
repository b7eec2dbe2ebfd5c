/// <summary>
/// A sniper attack against againstSide, triggered by a roll of that side: the sniper's owner
/// targets it (or forfeits the attack and moves the sniper), the sniper's dr deciding the effect.
/// </summary>
public class WW2TSniperEvent : WW2TEvent {
	public string againstSide;
	/// <summary>
	/// The sniper's dr: 1 kills or breaks the target, any other value wounds or pins it.
	/// </summary>
	public int dr;

	public WW2TSniperEvent() {
	}

	public WW2TSniperEvent(bool isBlocking_, string previousActor_, string againstSide_, int dr_) : base(isBlocking_, previousActor_) {
		againstSide = againstSide_;
		dr = dr_;
	}

	/// <summary>
	/// Tests whether the original dice roll dr of a check made by owner's unit in the Location
	/// activates the enemy sniper, and queues the attack if so.
	/// </summary>
	public static void Probe(WW2T ww2t, string owner, int dr, Location location) {
		throw new System.NotImplementedException();
	}

	public override void IsInitialized() {
		base.IsInitialized();
		hasBeenDisplayed = false;
	}

	public override void Display() {
		throw new System.NotImplementedException();
	}

	public override void Block() {
		throw new System.NotImplementedException();
	}

	public override void Free() {
		throw new System.NotImplementedException();
	}
}
