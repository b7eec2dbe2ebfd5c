using System.Collections.Generic;
using System.Reflection;
using UnityEngine;

/// <summary>
/// Reaches the views: Display calls the method of that name on every view that has one taking the
/// given arguments, and Log writes to every view's log.
/// </summary>
public class ViewManager {
	public Game game;
	public GameObject fileInspector;
	public GameObject createMatch;
	public GameObject closeCombatInspector;
	public GameObject webService;

	private List<AbstractView> views;
	private GameObject scenarioDescriptionDialog;

	public ViewManager(Game game_) {
		game = game_;
		views = new List<AbstractView>();
	}

	public void AddView(AbstractView view) {
		view.vM = this;
		views.Add(view);
	}

	public void Display(string name, params object[] args) {
		if (args == null) {
			args = new object[0];
		}
		bool shown = false;
		foreach (AbstractView view in views.ToArray()) {
			foreach (MethodInfo method in view.GetType().GetMethods(BindingFlags.Public | BindingFlags.Instance)) {
				if (method.Name == name && Takes(method, args)) {
					method.Invoke(view, BindingFlags.DoNotWrapExceptions, null, args, null);
					shown = true;
					break;
				}
			}
		}
		if (!shown) {
			Debug.LogWarning("No view shows " + name);
		}
	}

	private static bool Takes(MethodInfo method, object[] args) {
		ParameterInfo[] parameters = method.GetParameters();
		if (parameters.Length != args.Length) {
			return false;
		}
		for (int i = 0; i < args.Length; i++) {
			if (args[i] != null && !parameters[i].ParameterType.IsInstanceOfType(args[i])) {
				return false;
			}
		}
		return true;
	}

	/// <summary>
	/// Opens the dialog showing the scenario's description: an instance of the Game's dialog
	/// prefab on the canvas, its view and input joined to the game.
	/// </summary>
	public void CreateScenarioDescriptionDialog() {
		scenarioDescriptionDialog = Object.Instantiate(game.scenarioDescriptionDialogPrefab);
		scenarioDescriptionDialog.name = game.scenarioDescriptionDialogPrefab.name;
		scenarioDescriptionDialog.transform.SetParent(GameObject.Find("/Canvas").transform, false);
		ScenarioDescriptionDialogView view = scenarioDescriptionDialog.GetComponent<ScenarioDescriptionDialogView>();
		AddView(view);
		ScenarioDescriptionDialogInput input = scenarioDescriptionDialog.GetComponent<ScenarioDescriptionDialogInput>();
		game.iM.AddInput(input);
		input.SetView(view);
		view.ShowScenarioDescription(game.ww2t.scenario);
	}

	/// <summary>
	/// Closes the scenario description dialog.
	/// </summary>
	public void DestroyScenarioDescriptionDialog() {
		views.Remove(scenarioDescriptionDialog.GetComponent<ScenarioDescriptionDialogView>());
		Object.Destroy(scenarioDescriptionDialog);
	}

	public void Log(string output) {
		foreach (AbstractView view in views) {
			view.Log(output);
		}
	}

	public void Log(string output, int logType) {
		foreach (AbstractView view in views) {
			view.Log(output, logType);
		}
	}
}
