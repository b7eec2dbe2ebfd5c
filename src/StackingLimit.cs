using System.Collections.Generic;

/// <summary>
/// The stacking limit of a location: each side may have 3 squad equivalents (a half squad counts
/// half) and 4 SMC in it. A unit entering pays 1 extra MF per squad equivalent or SMC it puts
/// over the limit (half a MF for a half squad); dummies do not count.
/// </summary>
public class StackingLimit {
	private const float SQUADS = 3;
	private const float SMCS = 4;

	public Location location;

	public StackingLimit(Location location_) {
		location = location_;
	}

	/// <summary>
	/// The extra MF the unit pays for overstacking the location when it enters; for example a
	/// squad entering beside three squads pays 1, a half squad 0.5.
	/// </summary>
	public float SimulateAddCounter(Unit unit) {
		List<Unit> units = Others(new List<Unit> { unit });
		float before = Overstack(units);
		units.Add(unit);
		return Overstack(units) - before;
	}

	public bool WouldBeOverstackedWhenAdded(List<Unit> units) {
		List<Unit> all = Others(units);
		all.AddRange(units);
		return Overstack(all) > 0;
	}

	/// <summary>
	/// The units of the adding side in the location, leaving out those being added.
	/// </summary>
	private List<Unit> Others(List<Unit> added) {
		return location.GetUnits(added[0].owner).FindAll(u => !added.Contains(u));
	}

	/// <summary>
	/// By how much the units exceed the limits: squad equivalents over 3 plus SMC over 4.
	/// </summary>
	private static float Overstack(List<Unit> units) {
		float squads = 0;
		float smcs = 0;
		foreach (Unit unit in units) {
			if (unit.Is(typeof(Squad))) {
				squads += 1;
			}
			else if (unit.Is(typeof(HalfSquad))) {
				squads += 0.5f;
			}
			else if (unit.Is(typeof(SMC))) {
				smcs += 1;
			}
		}
		return System.Math.Max(squads - SQUADS, 0) + System.Math.Max(smcs - SMCS, 0);
	}
}
