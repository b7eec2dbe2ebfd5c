/// <summary>
/// The saved record of who controls a location (by its id): Scenario keeps one per location that
/// changed hands and gives it back to the map's location when loaded.
/// </summary>
public class LocControl {
	public int loc;
	public string side;
	/// <summary>
	/// Whether the control was taken by a dummy unit, to be removed when the scenario ends.
	/// </summary>
	public bool byDummyUnit;

	public LocControl() {
	}

	public LocControl(int loc_, string side_) {
		loc = loc_;
		side = side_;
	}

	public void SetControl(string side_, bool byDummyUnit_) {
		side = side_;
		byDummyUnit = byDummyUnit_;
	}

	/// <summary>
	/// Takes away a control that a dummy unit gave: the location is controlled by nobody.
	/// </summary>
	public void RemoveDummyControl(WW2T ww2t) {
		ww2t.map.GetLocationByID(loc).control = null;
		side = null;
		byDummyUnit = false;
	}
}
