using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// The tool bar over the map, shown while a map is: show or hide counters and objectives, watch
/// the opponent, show the scenario description. MapToolBarInput takes its clicks.
/// </summary>
public class MapToolBarView : AbstractView {
	public GameObject buttonPrefab;

	private static Dictionary<string, string> TOOLTIPS = new Dictionary<string, string>() {
		{ "Show/Hide Counters [H]", "Shows or hides the counters on the map" },
		{ "Show/Hide Objectives [V]", "Shows or hides the objectives of the victory condition" },
		{ "Watch opponent [F]", "The camera follows the hex the opponent selects; panning stops it" },
		{ "Show Scenario Description", "Shows the scenario's description and victory conditions" }
	};

	private Dictionary<string, Button> buttons = new Dictionary<string, Button>();

	public override void Log(string output) {
	}

	public override void Log(string output, int logType) {
	}

	/// <summary>
	/// Builds the buttons when the tool bar shows the first time.
	/// </summary>
	void Start() {
		MapToolBarInput input = GetComponent<MapToolBarInput>();
		foreach (string item in TOOLTIPS.Keys) {
			GameObject button = Instantiate(buttonPrefab);
			button.transform.SetParent(transform, false);
			button.GetComponentInChildren<Text>().text = item;
			string label = item;
			button.GetComponent<Button>().onClick.AddListener(delegate { input.Clicked(label); });
			button.GetComponent<ButtonEventHandler>().Initialize(input, label);
			buttons.Add(item, button.GetComponent<Button>());
		}
	}

	public void ShowMap(Map map) {
		gameObject.SetActive(true);
	}

	public void HideMap() {
		gameObject.SetActive(false);
	}

	/// <summary>
	/// Shows the item's tooltip at its button's top right corner.
	/// </summary>
	public void ShowMapToolBarTooltip(string item) {
		Image tooltip = GameObject.Find("Canvas/Tooltip").GetComponent<Image>();
		Vector3[] corners = new Vector3[4];
		buttons[item].GetComponent<RectTransform>().GetWorldCorners(corners);
		tooltip.GetComponent<RectTransform>().position = corners[2];
		tooltip.enabled = true;
		tooltip.GetComponentInChildren<Text>().text = TOOLTIPS[item];
	}
}
