/// <summary>
/// One of the nine phases of a player turn, holding the rules that may be used during it.
/// </summary>
public interface Phase {
	void StartPhase();
	void Refresh();
	void Test_UI(string actor);
	void EndPhaseCommand(string actor);
	void AddRule(Rule rule);
	void RemoveRule(Rule rule);
}
