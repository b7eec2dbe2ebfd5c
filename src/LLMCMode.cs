/// <summary>
/// What a leader loss morale or task check covers: nothing pending, the units of the leader's side
/// in his Location, or the units of the moving stack. Fire on a Location and a sniper set Location;
/// LocationCheck, the same value, is the name the leader loss events test for it.
/// </summary>
public enum LLMCMode {
	None,
	Location,
	MovingStack,
	LocationCheck = Location
}
