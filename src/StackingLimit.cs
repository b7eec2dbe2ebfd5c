using System;
using System.Collections.Generic;

/// <summary>
/// The stacking limit of a location: what units entering it cost in extra MF, and whether they
/// would overstack it.
/// </summary>
public class StackingLimit {
	public Location location;

	public StackingLimit(Location location_) {
		location = location_;
	}

	/// <summary>
	/// The extra MF the unit pays for overstacking the location when it enters.
	/// </summary>
	public float SimulateAddCounter(Unit unit) {
		throw new NotImplementedException();
	}

	public bool WouldBeOverstackedWhenAdded(List<Unit> units) {
		throw new NotImplementedException();
	}
}
