using UnityEngine;

/// <summary>
/// The pointer as two touches: touch 0 is the left mouse button, touch 1 the right one. Each frame
/// it records where the pointer is, which touch went down this frame, which is held, and how far the
/// pointer moved.
/// </summary>
public class GameInput : MonoBehaviour {
	public Vector2[] touchPosition = new Vector2[2];
	public bool[] isTouchDown = new bool[2];
	public bool[] wasTouchDown = new bool[2];
	public Vector2[] touchPositionDelta = new Vector2[2];

	private static KeyCode[] BUTTONS = { KeyCode.Mouse0, KeyCode.Mouse1 };

	void Update() {
		for (int i = 0; i < BUTTONS.Length; i++) {
			Vector2 position = Input.mousePosition;
			touchPositionDelta[i] = position - touchPosition[i];
			touchPosition[i] = position;
			isTouchDown[i] = Input.GetKeyDown(BUTTONS[i]);
			wasTouchDown[i] = Input.GetKey(BUTTONS[i]);
		}
	}
}
