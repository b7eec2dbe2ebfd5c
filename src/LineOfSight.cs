using System;
using System.Collections.Generic;

/// <summary>
/// The line of sight from one location to another, traced from hex centre to hex centre over
/// level ground: an intervening building or woods hex blocks it, unless the higher of the two
/// locations is at a building level at least as high as the obstacle (woods and each building
/// level count one); running along a hexside, it is blocked only if the hexes on both sides
/// block. Each intervening hindrance hex (on both sides of a hexside it runs along) adds its DRM.
/// The same hex always has LOS.
/// </summary>
public class LineOfSight {
	public bool hasLOS;
	public int hindranceDRM;

	/// <summary>
	/// Points traced per hex of range; each is looked at nudged to both sides, so a point on a
	/// hexside shows the hexes on either side of it.
	/// </summary>
	private static int STEPS_PER_HEX = 12;
	private static double NUDGE = 1e-6;

	public LineOfSight(WW2T ww2t, Location from, Location to) {
		hasLOS = true;
		int viewLevel = Math.Max(from.level, to.level);
		int distance = from.hex.DistanceFrom(to.hex);
		HexCubeCoord a = from.hex.cubeCoord;
		HexCubeCoord b = to.hex.cubeCoord;
		List<Hex> crossed = new List<Hex>();
		List<Hex[]> alongHexSides = new List<Hex[]>();
		for (int i = 1; i < distance * STEPS_PER_HEX; i++) {
			double t = (double)i / (distance * STEPS_PER_HEX);
			Hex left = HexAt(ww2t.map, a, b, t, NUDGE);
			Hex right = HexAt(ww2t.map, a, b, t, -NUDGE);
			if (left == right) {
				if (!crossed.Contains(left)) {
					crossed.Add(left);
				}
			}
			else {
				alongHexSides.Add(new Hex[] { left, right });
			}
		}
		foreach (Hex hex in crossed) {
			if (hex != from.hex && hex != to.hex) {
				hasLOS &= !Blocks(ww2t, hex, viewLevel);
				hindranceDRM += Hindrance(ww2t, hex);
			}
		}
		foreach (Hex[] pair in alongHexSides) {
			// a hexside of a hex the line crosses counts with that hex
			if (!crossed.Contains(pair[0]) && !crossed.Contains(pair[1])) {
				hasLOS &= !(Blocks(ww2t, pair[0], viewLevel) && Blocks(ww2t, pair[1], viewLevel));
				hindranceDRM += Math.Min(Hindrance(ww2t, pair[0]), Hindrance(ww2t, pair[1]));
			}
		}
	}

	/// <summary>
	/// Whether the hex is an obstacle higher than the view level; a line between hexes at the
	/// map's ragged top or bottom edge can run along a hexside of a hex off the map (null), which
	/// is level ground.
	/// </summary>
	private static bool Blocks(WW2T ww2t, Hex hex, int viewLevel) {
		if (hex == null) {
			return false;
		}
		int height = hex.building != null ? hex.building.levels : ww2t.terrainChart.IsObstacle(hex.terrain) ? 1 : 0;
		return height > viewLevel;
	}

	private static int Hindrance(WW2T ww2t, Hex hex) {
		return hex == null ? 0 : ww2t.terrainChart.GetHindrance(hex.terrain);
	}

	/// <summary>
	/// The hex at fraction t of the way from centre a to centre b, nudged off the line.
	/// </summary>
	private static Hex HexAt(Map map, HexCubeCoord a, HexCubeCoord b, double t, double nudge) {
		double x = a.x + (b.x - a.x) * t + nudge;
		double y = a.y + (b.y - a.y) * t + 2 * nudge;
		double z = a.z + (b.z - a.z) * t - 3 * nudge;
		int rx = (int)Math.Round(x);
		int ry = (int)Math.Round(y);
		int rz = (int)Math.Round(z);
		double dx = Math.Abs(rx - x);
		double dy = Math.Abs(ry - y);
		double dz = Math.Abs(rz - z);
		if (dx > dy && dx > dz) {
			rx = -ry - rz;
		}
		else if (dy > dz) {
			ry = -rx - rz;
		}
		else {
			rz = -rx - ry;
		}
		return map.GetHexByCubeCoord(new HexCubeCoord(rx, ry, rz));
	}
}
