/// <summary>
/// An input of the screen: it gets the InputManager that reaches the game, and is told when the
/// pointer enters or leaves one of its items.
/// </summary>
public interface InputInterface {
	void SetInputManager(InputManager iM);
	void OnPointerEnter(string item);
	void OnPointerExit(string item);
}
