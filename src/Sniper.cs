/// <summary>
/// A side's sniper counter, made in the setup phase when the side's sniper activation number
/// (SAN) is 2 or more. It starts in a hex, is placed by its owner and is moved by sniper attacks.
/// </summary>
public class Sniper : PlayerCounter {
	public bool isPlaced;
	public bool isPinned;

	public Sniper() {
	}

	/// <summary>
	/// The sniper starts in the hex's location until its owner places it.
	/// </summary>
	public Sniper(string nationality_, string owner_, Hex hex_) {
		setupCondition = SetupCondition.DEFAULT();
		nationality = nationality_;
		owner = owner_;
		locationID = hex_.GetLocation().id;
	}

	public void Place(Location location_) {
		SetLocation(location_);
		isPlaced = true;
	}

	public void Pin() {
		isPinned = true;
	}

	/// <summary>
	/// The sniper is hit by an enemy sniper attack: its side's SAN drops by one.
	/// </summary>
	public void KillInAction() {
		if (owner == Scenario.SCENARIO_ATTACKER) {
			ww2t.scenario.sanAttacker--;
		}
		else {
			ww2t.scenario.sanDefender--;
		}
	}
}
