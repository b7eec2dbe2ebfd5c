using UnityEngine;

public class InspectorHexInput : MonoBehaviour, InputInterface {
	InputManager iM;
	InspectorHexView inspectorView;
	/// <summary>
	/// Turns hex inspector clicks into actions: a column click selects the location whose ID sits
	/// at that column in locationColsToID, and a setup area click either selects the area or
	/// toggles its display. SetInputManager and SetInspectorView must both run before Clicked.
	/// </summary>
	public void Clicked(int col) {
		// Holding left Shift picks "SelectLocationAdd" instead of "SelectLocation"; both send the
		// ID as a string.
		if (Input.GetKey(KeyCode.LeftShift)) {
			iM.ww2t.Do(iM.ww2t.guiActor, "SelectLocationAdd", new object[]{inspectorView.locationColsToID [col].ToString ()});
		} else {
			iM.ww2t.Do(iM.ww2t.guiActor, "SelectLocation", new object[]{inspectorView.locationColsToID [col].ToString ()});
		}
	}

	public void ClickedSetupAreaShow(int setupAreaID) {
		// The view only shows or hides the area, with no game action.
		iM.ww2t.game.vM.Display("ShowHideSetupArea", setupAreaID);
	}

	public void ClickedSetupAreaSelect(int setupAreaID) {
		// The area ID is sent as a string, like the other action parameters.
		iM.ww2t.Do (iM.ww2t.guiActor, "SelectSetupArea", new object[]{setupAreaID.ToString ()});
	}

	#region InputInterface implementation

	public void SetInputManager (InputManager iM_) {
		this.iM = iM_;
	}

	public void SetInspectorView (InspectorHexView iV) {
		this.inspectorView = iV;
	}

	public void OnPointerEnter(string item) {
	}

	public void OnPointerExit(string item) {
	}

	#endregion
}
