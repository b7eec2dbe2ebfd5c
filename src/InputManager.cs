/*
 * Holds ww2t, the Game and the GameInput, and links input handlers to itself. AddInput hands the
 * manager to a handler; CreateMapInput gets a MapInput from the Game, gives it the GameInput,
 * links it and keeps it so DestroyMapInput can destroy its GameObject.
 */
using UnityEngine;

public class InputManager {
	public WW2T ww2t;

	public ConsoleInputNew consoleInput;

	Game game;
	GameInput gameInput;

	// Inputs
	MapInput mapInput;
	ScenarioDescriptionDialogInput scenarioDescriptionDialogInput;

	public InputManager (Game g, GameInput gI, WW2T ww2t_) {
		this.game = g;
		this.gameInput = gI;
		this.ww2t = ww2t_;
	}

	// Execute Command
	public void ExecuteCommand(Command c) {
		// Unpacks a Command into the actor, action and parameter arguments of ww2t.Do.
		ww2t.Do(c.actor, c.action, c.parametersWithoutAction);
	}

	// Inputs

	public void AddInput(InputInterface input) {
		input.SetInputManager(this);
	}

	public MapInput CreateMapInput () {
		this.mapInput = game.CreateMapInput ();
		this.mapInput.SetGameInput (this.gameInput);
		AddInput (this.mapInput);
		return this.mapInput;
	}

	public void DestroyMapInput () {
		if (this.mapInput != null) {
			GameObject.Destroy (this.mapInput.gameObject);
		}
	}
}
