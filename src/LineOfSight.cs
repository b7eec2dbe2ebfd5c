using System;

/// <summary>
/// The line of sight from one location to another: whether it exists, and the hindrance DRM
/// along it.
/// </summary>
public class LineOfSight {
	public bool hasLOS;
	public int hindranceDRM;

	public LineOfSight(WW2T ww2t, Location from, Location to) {
		throw new NotImplementedException();
	}
}
