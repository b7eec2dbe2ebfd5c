using System;
using System.IO;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// The file inspector, the menu object vM.fileInspector ("Canvas/File Inspector"): a list of the
/// files of a folder, one button each; FileInspectorInput sends the list's action for the file
/// clicked.
/// </summary>
public class FileInspectorView : AbstractView {
	public GameObject fileButtonPrefab;

	/// <summary>
	/// Lists the maps of the folder for the map editor to load.
	/// </summary>
	public void EnableMapLoadMenu(string folder) {
		List(folder, "LoadMap");
	}

	/// <summary>
	/// Lists the scenarios of the folder for the scenario editor to load.
	/// </summary>
	public void EnableScenarioLoadMenu(string folder) {
		List(folder, "LoadScenario");
	}

	/// <summary>
	/// Lists the matches of the folder for the scenario player to play from their last save, and
	/// a Create Match button that opens the create-match menu.
	/// </summary>
	public void EnableMatchLoadMenu(string folder) {
		List(folder, "Play", "false");
		FileInspectorInput input = GetComponent<FileInspectorInput>();
		GameObject button = Instantiate(fileButtonPrefab);
		button.transform.SetParent(transform, false);
		button.GetComponentInChildren<Text>().text = FileInspectorInput.CREATE_MATCH;
		button.GetComponent<Button>().onClick.AddListener(input.CreateMatch);
		button.GetComponent<ButtonEventHandler>().Initialize(input, FileInspectorInput.CREATE_MATCH);
	}

	/// <summary>
	/// Lists the scenarios of the folder to pick one for a new online match: a click puts it in
	/// the online Create Match menu's scenario field and closes the list.
	/// </summary>
	public void EnableScenarioSelectMenu(string folder) {
		List(folder, null);
	}

	private void SelectScenario(string file) {
		vM.webService.GetComponent<WebServiceInput>().inputFieldCreateMatchScenario.text = file;
		gameObject.SetActive(false);
	}

	/// <summary>
	/// Replaces the list by the files of the folder (hidden ones left out), in name order; a click
	/// sends the action with the file name and then the given parameters (no action: selects it).
	/// </summary>
	private void List(string folder, string action, params string[] parameters) {
		foreach (Transform child in transform) {
			Destroy(child.gameObject);
		}
		FileInspectorInput input = GetComponent<FileInspectorInput>();
		input.SetAction(action, parameters);
		string[] files = Directory.GetFiles(folder);
		Array.Sort(files, StringComparer.Ordinal);
		foreach (string file in files) {
			string name = Path.GetFileName(file);
			if (name.StartsWith(".")) {
				continue;
			}
			GameObject button = Instantiate(fileButtonPrefab);
			button.transform.SetParent(transform, false);
			button.GetComponentInChildren<Text>().text = name;
			button.GetComponent<Button>().onClick.AddListener(delegate { if (action != null) { input.Clicked(name); } else { SelectScenario(name); } });
			button.GetComponent<ButtonEventHandler>().Initialize(input, name);
		}
	}

	public override void Log(string output) {
	}

	public override void Log(string output, int logType) {
	}
}
