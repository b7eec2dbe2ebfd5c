using UnityEngine;

/// <summary>
/// Put on the map's terrain and collider objects, so that a hit object tells which location,
/// hexside or vertex it is.
/// </summary>
public class TerrainLinecastIdentifier : MonoBehaviour {
	public TerrainLinecastIdentifierType type;
	public Location location;
	public HexSide hexSide;
	public HexVertex hexVertex;
}
