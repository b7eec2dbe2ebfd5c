/// <summary>
/// What a map object carrying a TerrainLinecastIdentifier stands for.
/// </summary>
public enum TerrainLinecastIdentifierType {
	Location,
	HexSide,
	HexVertex
}
