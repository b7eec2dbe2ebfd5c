using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// The on-screen log: one text line for each logged output, errors in red and messages between the
/// players in yellow. Only the newest lines are kept.
/// </summary>
public class ConsoleView : AbstractView {
	public GameObject logTextPrefab;

	private static int MAX_LINES = 200;

	public override void Log(string output) {
		Log(output, Game.LOG_TYPE_INFO);
	}

	public override void Log(string output, int logType) {
		GameObject go = Instantiate(logTextPrefab);
		go.transform.SetParent(this.transform, false);
		Text text = go.GetComponent<Text>();
		text.text = output;
		text.color = logType == Game.LOG_TYPE_ERROR ? Color.red : logType == Game.LOG_TYPE_MESSAGE ? Color.yellow : Color.white;
		if (transform.childCount > MAX_LINES) {
			Destroy(transform.GetChild(0).gameObject);
		}
	}
}
