using UnityEngine;

/// <summary>
/// The input of the close combat inspector: sends what its clicks ask for as the player at the
/// screen (CloseCombatInspectorView tells which unit, row and location).
/// </summary>
public class CloseCombatInspectorInput : MonoBehaviour, InputInterface {
	InputManager iM;

	public void AssignUnitToCCGroup(int locationID, int row, int unitID) {
		iM.ww2t.Do(iM.ww2t.guiActor, "AssignUnitToCCGroup", locationID.ToString(), row.ToString(), unitID.ToString());
	}

	public void AssignSMCToCCMMC(int locationID, int smcID, int mmcID) {
		iM.ww2t.Do(iM.ww2t.guiActor, "AssignSMCToCCMMC", locationID.ToString(), smcID.ToString(), mmcID.ToString());
	}

	public void SwitchCCAttackMode(Location location, int row) {
		iM.ww2t.Do(iM.ww2t.guiActor, "SwitchCCAttackMode", location.hex.x.ToString(), location.hex.y.ToString(), location.type, row.ToString());
	}

	public void CloseCombat(int locationID) {
		iM.ww2t.Do(iM.ww2t.guiActor, "CloseCombat", locationID.ToString());
	}

	public void Close() {
		gameObject.SetActive(false);
	}

	public void SetInputManager(InputManager iM_) {
		iM = iM_;
	}

	public void OnPointerEnter(string item) {
	}

	public void OnPointerExit(string item) {
	}
}
