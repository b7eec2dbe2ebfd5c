using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// The event panel: each event shown is a child "Event" whose background is the event's colour,
/// holding one "Line" per line of the ViewEvent and one text per value. The newest event is the
/// last child, drawn on top.
/// </summary>
public class EventView : AbstractView {
	public GameObject eventTextPrefab;

	private List<GameObject> events = new List<GameObject>();

	public void ShowEventPanel() {
		gameObject.SetActive(true);
	}

	/// <summary>
	/// A plain event: white background, values without a colour in black.
	/// </summary>
	public void ShowEvent(ViewEvent viewEvent) {
		Show(viewEvent, Color.white, Color.black);
	}

	/// <summary>
	/// An event on a background of the given colour, such as red for an event waiting for an
	/// answer; values without a colour are white.
	/// </summary>
	public void ShowEventColored(ViewEvent viewEvent, Color color) {
		Show(viewEvent, color, Color.white);
	}

	/// <summary>
	/// Back in the main menu the panel is cleared and hidden.
	/// </summary>
	public void EnableMainMenu() {
		ResetEvents();
		gameObject.SetActive(false);
	}

	/// <summary>
	/// Clears the panel, at the start of each phase.
	/// </summary>
	public void ResetEvents() {
		foreach (GameObject e in events) {
			Destroy(e);
		}
		events.Clear();
	}

	/// <summary>
	/// Dismisses the newest event shown.
	/// </summary>
	public void RemoveTopMostEvent() {
		if (events.Count > 0) {
			Destroy(events[events.Count - 1]);
			events.RemoveAt(events.Count - 1);
		}
	}

	private void Show(ViewEvent viewEvent, Color background, Color defaultTextColor) {
		GameObject eventObject = new GameObject("Event", typeof(Image));
		eventObject.transform.SetParent(transform, false);
		eventObject.GetComponent<Image>().color = background;
		foreach (List<ViewEvent.Value> line in viewEvent.lines) {
			GameObject lineObject = new GameObject("Line");
			lineObject.transform.SetParent(eventObject.transform, false);
			foreach (ViewEvent.Value value in line) {
				GameObject textObject = Instantiate(eventTextPrefab);
				textObject.transform.SetParent(lineObject.transform, false);
				Text text = textObject.GetComponent<Text>();
				text.text = value.text;
				text.color = value.color ?? defaultTextColor;
			}
		}
		events.Add(eventObject);
	}

	public override void Log(string output) {
	}

	public override void Log(string output, int logType) {
	}
}
