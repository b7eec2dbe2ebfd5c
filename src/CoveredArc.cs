using System;
using System.Collections.Generic;

/// <summary>
/// The covered arc of a support weapon: the direction it covers and whether it is a valid arc
/// over the locations the weapon attacked. A hexside direction covers the 60° wedge between the
/// two hexspines beside that hexside (hexes on a hexspine lie in both wedges). Saved with its
/// weapon.
/// </summary>
public class CoveredArc {
	public CADirection direction;
	public bool isValid;
	/// <summary>
	/// The hexside directions whose wedge holds every attacked hex, or, when none does, those
	/// holding any of them.
	/// </summary>
	public List<CADirection> validDirections = new List<CADirection>();

	public CoveredArc() {
	}

	/// <summary>
	/// An arc from the weapon's location over the attacked ones: Up or Down when they all lie in
	/// its own hex, else the first valid hexside direction.
	/// </summary>
	public CoveredArc(Location from, IEnumerable<Location> attacked) {
		List<Location> targets = new List<Location>(attacked);
		List<Location> others = targets.FindAll(l => l.hex != from.hex);
		if (others.Count == 0) {
			direction = targets[0].level > from.level ? CADirection.Up : CADirection.Down;
			isValid = true;
			return;
		}
		for (int d = 0; d < 6; d++) {
			if (others.TrueForAll(l => Holds(from.hex, l.hex, d))) {
				validDirections.Add((CADirection)d);
			}
		}
		for (int d = 0; d < 6 && validDirections.Count == 0; d++) {
			if (others.Exists(l => Holds(from.hex, l.hex, d))) {
				validDirections.Add((CADirection)d);
			}
		}
		direction = validDirections[0];
		isValid = true;
	}

	/// <summary>
	/// Turns the arc one hexside clockwise ("cw") or counterclockwise ("ccw").
	/// </summary>
	public void Turn(string direction_) {
		direction = (CADirection)(((int)direction + (direction_ == "cw" ? 1 : 5)) % 6);
		isValid = validDirections.Contains(direction);
	}

	/// <summary>
	/// Whether the hex lies in the wedge of the hexside direction, measured on the map with north
	/// up and angles clockwise.
	/// </summary>
	private static bool Holds(Hex from, Hex to, int d) {
		double east = 1.5 * (to.cubeCoord.x - from.cubeCoord.x);
		double north = Math.Sqrt(3) / 2 * ((to.cubeCoord.y - from.cubeCoord.y) - (to.cubeCoord.z - from.cubeCoord.z));
		double angle = Math.Atan2(east, north) * 180 / Math.PI - 60 * d;
		return Math.Abs(((angle % 360) + 540) % 360 - 180) <= 30.001;
	}
}
