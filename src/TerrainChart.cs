using System;

/// <summary>
/// The terrain chart: what terrain costs to enter and what it allows.
/// </summary>
public class TerrainChart {
	/// <summary>
	/// The MF a unit pays to move from one location into the other.
	/// </summary>
	public float GetMF(Location from, Location to) {
		throw new NotImplementedException();
	}

	/// <summary>
	/// Whether the location is in concealment terrain, where units may be concealed.
	/// </summary>
	public bool IsConcealment(Location location) {
		throw new NotImplementedException();
	}
}
