/// <summary>
/// What the program is doing: the main menu, one of the editors, the scenario player's menus, or
/// playing a scenario.
/// </summary>
public enum WW2TMode {
	Menu,
	MapEditor,
	ScenarioEditor,
	ScenarioPlayer,
	Scenario
}
