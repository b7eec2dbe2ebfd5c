using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Cube coordinates of a hex (x + y + z = 0), in which neighbours, distances and rings are plain
/// vector sums.
/// </summary>
public class HexCubeCoord {
	/// <summary>
	/// One step in each Direction, indexed by its value.
	/// </summary>
	public static HexCubeCoord[] CUBE_DIRECTIONS = new HexCubeCoord[] {
		new HexCubeCoord(0, 1, -1),
		new HexCubeCoord(1, 0, -1),
		new HexCubeCoord(1, -1, 0),
		new HexCubeCoord(0, -1, 1),
		new HexCubeCoord(-1, 0, 1),
		new HexCubeCoord(-1, 1, 0)
	};

	public int x;
	public int y;
	public int z;

	public HexCubeCoord(int x_, int y_, int z_) {
		x = x_;
		y = y_;
		z = z_;
	}

	public static HexCubeCoord ADD(HexCubeCoord a, HexCubeCoord b) {
		return new HexCubeCoord(a.x + b.x, a.y + b.y, a.z + b.z);
	}

	public static HexCubeCoord SCALE(HexCubeCoord a, int k) {
		return new HexCubeCoord(a.x * k, a.y * k, a.z * k);
	}

	public static int DISTANCE(HexCubeCoord a, HexCubeCoord b) {
		return (Mathf.Abs(a.x - b.x) + Mathf.Abs(a.y - b.y) + Mathf.Abs(a.z - b.z)) / 2;
	}

	/// <summary>
	/// The 6 × radius coordinates at the given distance from center, walking the ring clockwise
	/// from the corner radius steps SW of it.
	/// </summary>
	public static List<HexCubeCoord> RING(HexCubeCoord center, int radius) {
		List<HexCubeCoord> ring = new List<HexCubeCoord>();
		HexCubeCoord hex = ADD(center, SCALE(CUBE_DIRECTIONS[(int)Direction.SW], radius));
		for (int i = 0; i < 6; i++) {
			for (int j = 0; j < radius; j++) {
				ring.Add(hex);
				hex = ADD(hex, CUBE_DIRECTIONS[i]);
			}
		}
		return ring;
	}
}
