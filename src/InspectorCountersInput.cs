/*
 * Turns clicks in a counter inspector grid into ww2t actions. Clicked looks up the counter ID
 * stored for the (row, col) cell and selects it, and the two inspect methods switch between
 * attacker and defender. SetInputManager and SetInspectorView must both run before Clicked.
 */
using UnityEngine;

public class InspectorCountersInput : MonoBehaviour, InputInterface {
	InputManager iM;
	InspectorCountersView inspectorView;

	public void Clicked(int row, int col) {
		// The cell key must be present in counterRowsColsToID; the ID is sent in string form.
		iM.ww2t.Do(iM.ww2t.guiActor, "SelectCounter", new object[]{inspectorView.counterRowsColsToID [new KeyPair (row, col)].ToString ()}, false);
	}

	public void InspectAttacker() {
		iM.ww2t.Do(iM.ww2t.guiActor, "InspectCountersAttacker", null, false, Net.DONT_SEND_OVER_NETWORK);
	}

	public void InspectDefender() {
		iM.ww2t.Do(iM.ww2t.guiActor, "InspectCountersDefender", null, false, Net.DONT_SEND_OVER_NETWORK);
	}

	#region InputInterface implementation

	public void SetInputManager (InputManager iM_) {
		this.iM = iM_;
	}

	public void SetInspectorView (InspectorCountersView iV) {
		this.inspectorView = iV;
	}

	public void OnPointerEnter(string item) {
	}

	public void OnPointerExit(string item) {
	}

	#endregion
}
