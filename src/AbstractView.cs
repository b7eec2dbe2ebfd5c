using UnityEngine;

/// <summary>
/// A part of the screen that the ViewManager reaches by the names of its methods.
/// </summary>
public abstract class AbstractView : MonoBehaviour {
	public ViewManager vM;

	public abstract void Log(string output);

	public abstract void Log(string output, int logType);
}
