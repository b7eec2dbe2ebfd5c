using System;
using System.IO;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// The Create Match menu ("Canvas/Create Match"), opened from the match list to make a new match
/// (the CreateMatch action: match name, scenario, side): a field with the match's name (at first
/// matchN.xml, after the first N free in the matches folder), the scenario and side chosen, a
/// button for each scenario of the scenarios folder and each side, and OK. CreateMatchInput takes
/// its clicks.
/// </summary>
public class CreateMatchView : AbstractView {
	public static string BUTTON_ATTACKER = "Attacker";
	public static string BUTTON_DEFENDER = "Defender";
	public static string BUTTON_OK = "OK";

	public GameObject buttonPrefab;
	public InputField matchName;
	public string scenario;
	public string role;

	private Text chosen;

	public void EnableCreateMatchMenu() {
		gameObject.SetActive(true);
		foreach (Transform child in transform) {
			Destroy(child.gameObject);
		}
		int n = 1;
		while (File.Exists(Path.Combine(Game.CONFIG[Game.CONFIG_DIR_MATCHES], "match" + n + ".xml"))) {
			n++;
		}
		matchName = Child("Match Name", typeof(InputField)).GetComponent<InputField>();
		matchName.text = "match" + n + ".xml";
		chosen = Child("Chosen", typeof(Text)).GetComponent<Text>();
		string[] files = Directory.GetFiles(Game.CONFIG[Game.CONFIG_DIR_SCENARIOS]);
		Array.Sort(files, StringComparer.Ordinal);
		CreateMatchInput input = GetComponent<CreateMatchInput>();
		scenario = string.Empty;
		foreach (string file in files) {
			string name = Path.GetFileName(file);
			if (!name.StartsWith(".")) {
				AddButton(input, name);
				scenario = scenario == string.Empty ? name : scenario;
			}
		}
		AddButton(input, BUTTON_ATTACKER);
		AddButton(input, BUTTON_DEFENDER);
		AddButton(input, BUTTON_OK);
		Choose(scenario, Scenario.SCENARIO_ATTACKER);
	}

	/// <summary>
	/// Sets the scenario and side the match is made with.
	/// </summary>
	public void Choose(string scenario_, string role_) {
		scenario = scenario_;
		role = role_;
		chosen.text = "Scenario " + scenario + ", side " + (role == Scenario.SCENARIO_ATTACKER ? BUTTON_ATTACKER : BUTTON_DEFENDER);
	}

	/// <summary>
	/// The match list replaces the menu once the match is made.
	/// </summary>
	public void EnableMatchLoadMenu(string folder) {
		gameObject.SetActive(false);
	}

	private GameObject Child(string name, Type component) {
		GameObject child = new GameObject(name, component);
		child.transform.SetParent(transform, false);
		return child;
	}

	private void AddButton(CreateMatchInput input, string label) {
		GameObject button = Instantiate(buttonPrefab);
		button.transform.SetParent(transform, false);
		button.GetComponentInChildren<Text>().text = label;
		button.GetComponent<Button>().onClick.AddListener(delegate { input.Clicked(label); });
		button.GetComponent<ButtonEventHandler>().Initialize(input, label);
	}

	public override void Log(string output) {
	}

	public override void Log(string output, int logType) {
	}
}
