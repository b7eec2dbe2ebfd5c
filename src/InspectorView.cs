using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// An inspector panel: it lists lines of text and buttons whose pointer events go to its input.
/// </summary>
public abstract class InspectorView : AbstractView {
	public GameObject textPrefab;
	public GameObject buttonPrefab;

	protected void AddText(string s) {
		GameObject go = Instantiate(textPrefab);
		go.transform.SetParent(transform, false);
		go.GetComponent<Text>().text = s;
	}

	protected Button AddButton(string label, InputInterface input) {
		GameObject go = Instantiate(buttonPrefab);
		go.transform.SetParent(transform, false);
		go.GetComponentInChildren<Text>().text = label;
		go.GetComponent<ButtonEventHandler>().Initialize(input, label);
		return go.GetComponent<Button>();
	}

	public override void Log(string output) {
	}

	public override void Log(string output, int logType) {
	}
}
