using System.Collections.Generic;

/// <summary>
/// A setup area of the scenario: the locations a side's counters may set up in (their setup
/// condition names the area), with the concealment points the side may spend there. The counter
/// itself sits in its first location.
/// </summary>
public class SetupArea : MapCounter {
	public List<int> locationIDs;
	public int concealmentPoints;
	/// <summary>
	/// Ids of the locations where concealment was bought, one point each.
	/// </summary>
	public List<int> locationsWithConcealedUnits;
	/// <summary>
	/// Set when setup is over: the map no longer draws the area.
	/// </summary>
	public bool isHidden;

	public SetupArea() {
		locationIDs = new List<int>();
		locationsWithConcealedUnits = new List<int>();
	}

	public SetupArea(List<Location> locations) : this() {
		foreach (Location location_ in locations) {
			locationIDs.Add(location_.id);
		}
		locationID = locations[0].id;
	}

	/// <summary>
	/// The hex inspector shows the area's concealment points, so it shows them again.
	/// </summary>
	public override void Refresh() {
		ww2t.inspection.Refresh();
	}

	public override void Hide() {
		isHidden = true;
	}
}
