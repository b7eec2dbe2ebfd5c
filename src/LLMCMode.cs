/// <summary>
/// What a leader loss morale or task check covers: nothing pending, the units of the leader's side
/// in his Location, or the units of the moving stack. Location is the mode fire on a Location and
/// the first commit's callers set; LocationCheck is the name the leader loss events test for it.
/// </summary>
public enum LLMCMode {
	None,
	Location,
	MovingStack,
	LocationCheck = Location
}
