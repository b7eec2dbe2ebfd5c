using System;
using System.Collections.Generic;
using System.Globalization;
using System.Reflection;

/// <summary>
/// The fact base: it keeps the facts of the running game, hands every action to the Command_[Action]
/// methods of the facts that have one, and switches between the main menu, the editors and the
/// scenario player.
/// </summary>
public class WW2T {
	public static string ACTOR_ATTACKER = Scenario.SCENARIO_ATTACKER;
	public static string ACTOR_DEFENDER = Scenario.SCENARIO_DEFENDER;
	public static string ACTOR_BOTH = "both";
	public static string ACTOR_ENGINE = "engine";
	/// <summary>
	/// Separates actor, action and parameters in the string sent to the other player.
	/// </summary>
	public static char NETWORK_COMMAND_SEPARATOR = '\t';

	public Game game;
	public WW2TMode ww2tmode;
	public string guiActor;
	public LLMCMode llmcMode;

	public Scenario scenario;
	public ScenarioPlayer scenarioPlayer;
	public ScenarioEditor scenarioEditor;
	public MapEditor mapEditor;
	public Map map;
	public Match match;
	public Selection selection;
	public Inspection inspection;
	public Dice dice;
	public WebService webService;
	public TerrainChart terrainChart;
	public NationalCapabilitiesChart nationalCapabilitiesChart;

	private List<AbstractFact> facts;

	public WW2T(Game game_) {
		game = game_;
		facts = new List<AbstractFact>();
		ww2tmode = WW2TMode.Menu;
		guiActor = ACTOR_ENGINE;
		llmcMode = LLMCMode.None;
		dice = new Dice();
		terrainChart = new TerrainChart();
		nationalCapabilitiesChart = new NationalCapabilitiesChart();
		selection = new Selection();
		Add(selection);
		inspection = new Inspection();
		Add(inspection);
		webService = new WebService();
		Add(webService);
	}

	public void Add(object o) {
		AbstractFact fact = (AbstractFact)o;
		fact.ww2t = this;
		fact.vM = game.vM;
		facts.Add(fact);
		fact.IsInitialized();
	}

	public void Remove(object o) {
		AbstractFact fact = (AbstractFact)o;
		if (fact != null && facts.Remove(fact)) {
			fact.Remove();
		}
	}

	public Counter GetCounterByID(int id) {
		return scenario.GetCounterByID(id);
	}

	public void Do(string actor, string action) {
		Do(actor, action, null);
	}

	public void Do(string actor, string action, params object[] parameters) {
		Do(actor, action, parameters, true);
	}

	public void Do(string actor, string action, object[] parameters, bool log) {
		Do(actor, action, parameters, log, true);
	}

	/// <summary>
	/// Calls Command_[action](actor, parameters...) on this and on every fact that has it, the
	/// highest priority first. String parameters are turned into the types the method takes. With
	/// send, a handled action is also sent to the other player of a network game.
	/// </summary>
	public void Do(string actor, string action, object[] parameters, bool log, bool send) {
		if (parameters == null) {
			parameters = new object[0];
		}
		if (log) {
			game.vM.Log(actor + " > " + action + (parameters.Length > 0 ? " " + string.Join(" ", parameters) : string.Empty));
		}
		List<object> handlers = new List<object>();
		handlers.Add(this);
		List<AbstractFact> ordered = new List<AbstractFact>(facts);
		// a stable sort, so facts of the same priority keep the order they were added in
		ordered.Sort((a, b) => b.priority != a.priority ? b.priority.CompareTo(a.priority) : facts.IndexOf(a).CompareTo(facts.IndexOf(b)));
		handlers.AddRange(ordered);
		bool handled = false;
		foreach (object handler in handlers) {
			// a fact removed by an earlier handler of this action no longer takes it
			if (handler != this && !facts.Contains((AbstractFact)handler)) {
				continue;
			}
			MethodInfo method = FindCommand(handler.GetType(), action, parameters.Length + 1);
			if (method != null) {
				method.Invoke(handler, BindingFlags.DoNotWrapExceptions, null, Arguments(method, actor, parameters), null);
				handled = true;
			}
		}
		if (!handled) {
			game.vM.Log("No handler takes " + action + " with " + parameters.Length + " parameter(s)", Game.LOG_TYPE_ERROR);
		}
		else if (send && game.net.netSync != null && scenarioPlayer != null &&
			(scenarioPlayer.multiPlayerChoice == Scenario.MULTIPLAYER_TYPE_LAN || scenarioPlayer.multiPlayerChoice == Scenario.MULTIPLAYER_TYPE_WAN)) {
			string[] words = new string[parameters.Length + 2];
			words[0] = actor;
			words[1] = action;
			for (int i = 0; i < parameters.Length; i++) {
				words[i + 2] = Convert.ToString(parameters[i], CultureInfo.InvariantCulture);
			}
			game.net.netSync.SendCommand(string.Join(NETWORK_COMMAND_SEPARATOR.ToString(), words));
		}
	}

	private static MethodInfo FindCommand(Type type, string action, int parameterCount) {
		foreach (MethodInfo method in type.GetMethods(BindingFlags.Public | BindingFlags.Instance)) {
			if (method.Name == "Command_" + action && method.GetParameters().Length == parameterCount) {
				return method;
			}
		}
		return null;
	}

	private static object[] Arguments(MethodInfo method, string actor, object[] parameters) {
		ParameterInfo[] infos = method.GetParameters();
		object[] arguments = new object[infos.Length];
		arguments[0] = actor;
		for (int i = 0; i < parameters.Length; i++) {
			Type type = infos[i + 1].ParameterType;
			object value = parameters[i];
			if (value != null && !type.IsInstanceOfType(value)) {
				value = Convert.ChangeType(value, type, CultureInfo.InvariantCulture);
			}
			arguments[i + 1] = value;
		}
		return arguments;
	}

	/// <summary>
	/// Runs a command the other player sent, without sending it back.
	/// </summary>
	public void ParseNetworkCommandString(string command) {
		string[] words = command.Split(NETWORK_COMMAND_SEPARATOR);
		object[] parameters = new object[words.Length - 2];
		Array.Copy(words, 2, parameters, 0, parameters.Length);
		Do(words[0], words[1], parameters, true, Net.DONT_SEND_OVER_NETWORK);
	}

	public void Command_OpenScenarioPlayer(string actor) {
		OpenScenarioPlayer();
	}

	public void OpenScenarioPlayer() {
		ww2tmode = WW2TMode.ScenarioPlayer;
		scenarioPlayer = new ScenarioPlayer(this);
		Add(scenarioPlayer);
	}

	/// <summary>
	/// Leaves the scenario player, stopping a network game, and goes back to the main menu.
	/// </summary>
	public void CloseScenarioPlayer() {
		if (scenarioPlayer.multiPlayerChoice == Scenario.MULTIPLAYER_TYPE_LAN || scenarioPlayer.multiPlayerChoice == Scenario.MULTIPLAYER_TYPE_WAN) {
			game.net.StopNetwork();
			game.net.SetNetSync(null);
		}
		Remove(scenarioPlayer);
		scenarioPlayer = null;
		match = null;
		scenario = null;
		OpenMainMenu();
	}

	public void Command_OpenScenarioEditor(string actor) {
		ww2tmode = WW2TMode.ScenarioEditor;
		scenarioEditor = new ScenarioEditor(this);
		Add(scenarioEditor);
	}

	public void Command_CloseScenarioEditor(string actor) {
		Remove(scenarioEditor);
		scenarioEditor = null;
		OpenMainMenu();
	}

	public void Command_OpenMapEditor(string actor) {
		ww2tmode = WW2TMode.MapEditor;
		mapEditor = new MapEditor();
		Add(mapEditor);
	}

	public void Command_CloseMapEditor(string actor) {
		Remove(mapEditor);
		mapEditor = null;
		OpenMainMenu();
	}

	public void OpenMainMenu() {
		ww2tmode = WW2TMode.Menu;
		guiActor = ACTOR_ENGINE;
		game.vM.Display("EnableMainMenu", null);
	}
}
