/// <summary>
/// What a leader loss morale or task check covers: nothing pending, the units of a Location, the
/// units of the moving stack, or the leader's own side in his Location.
/// </summary>
public enum LLMCMode {
	None,
	Location,
	MovingStack,
	LocationCheck
}
