/// <summary>
/// An action a player may take: Test_UI enables or disables its button, Test tells whether it may be
/// done now.
/// </summary>
public interface Rule {
	bool Test_UI(string actor);
	bool Test(string actor);
}
