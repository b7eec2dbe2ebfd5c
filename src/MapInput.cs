/*
 * Polls pointer and keyboard each frame to drive map cursors, selection, inspection and camera pan
 * and zoom. Update raycasts from the touch position into terrain, map colliders and, when counters
 * are shown, player counters; the layer hit decides which cursors show and which hex a click
 * refers to. Touch index 0 sends a select action and index 1 an inspect action, with left Shift
 * choosing the Add variants. Camera state lives in cameraMove and cameraZoom and reaches MapView
 * only while a key is held or the wheel turns. SetInputManager, SetGameInput and SetMapAndView
 * must all run before the first Update.
 */
using UnityEngine;
using UnityEngine.EventSystems;

public class MapInput : MonoBehaviour, InputInterface {
	InputManager iM;

	MapView mapView;

	GameInput gameInput;

	/// <summary>
	/// Pending pan; x and y are set by key presses and cleared by releases or when no key is held.
	/// </summary>
	Vector3 cameraMove;
	/// <summary>
	/// Target orthographic size, seeded from the camera in SetMapAndView and kept clamped between
	/// CAMERA_MAX_ZOOM and CAMERA_MIN_ZOOM.
	/// </summary>
	float cameraZoom;
	Vector2 lastMouseDownPosition;
	bool isMouseDown;

	/// <summary>
	/// Pan scales with zoom: at cameraZoom 200, pressing D sets cameraMove.x to 0.025 * 200 = 5.
	/// </summary>
	static float SCROLL_SPEED = 0.025f;
	static float ZOOM_SPEED = 2;
	static float ZOOM_SPEED_MOUSE = 4;
	/// <summary>
	/// MIN_ZOOM is the larger orthographic size (widest view) and MAX_ZOOM the smaller, which is
	/// why Clamp takes MAX_ZOOM as its lower bound.
	/// </summary>
	static float CAMERA_MIN_ZOOM = 500;
	static float CAMERA_MAX_ZOOM = 50;

	/// <summary>
	/// Each layer constant is shifted into its own bit; counters are left out while hidden, so a
	/// click falls through to the terrain below.
	/// </summary>
	static int MASK_WITH_COUNTERS = 1 << Game.LAYER_MASK_MAP_TERRAIN | 1 << Game.LAYER_MASK_PLAYER_COUNTER | 1 << Game.LAYER_MASK_MAP_COLLIDER;
	static int MASK_WITHOUT_COUNTERS = 1 << Game.LAYER_MASK_MAP_TERRAIN | 1 << Game.LAYER_MASK_MAP_COLLIDER;

	#region InputInterface implementation

	public void SetInputManager (InputManager iM_) {
		this.iM = iM_;
	}

	/// <summary>
	/// The Map argument is not kept; only the view and its camera's current size are.
	/// </summary>
	public void SetMapAndView (Map m, MapView mV) {
		this.mapView = mV;
		this.cameraZoom = mapView.mapCamera.orthographicSize;
		this.cameraMove = Vector3.zero;
	}

	public void SetGameInput (GameInput gI) {
		this.gameInput = gI;
	}

	void Update () {
		// While the pointer is over a UI element, all map handling, camera keys included, is
		// skipped.
		if (!EventSystem.current.IsPointerOverGameObject ()) {

			//Update Cursor
			RaycastHit2D hit = Physics2D.Raycast(mapView.mapCamera.ScreenToWorldPoint(gameInput.touchPosition[0]), Vector2.zero, 500, mapView.areCountersVisible?MASK_WITH_COUNTERS:MASK_WITHOUT_COUNTERS);
			// hit is false when nothing on the masked layers lies under the point, and then no
			// cursor or selection work runs.
			if (hit) {
				Hex hex = null;
				// hex stays null for a collider that is neither a side nor a vertex, which keeps
				// the click branches below from running.
				if (hit.transform.gameObject.layer == Game.LAYER_MASK_MAP_TERRAIN) {
					hex = hit.transform.GetComponent<TerrainLinecastIdentifier> ().location.hex;
					mapView.SetHexCursorPosition(hex);
				}

				HexSide hexSide = null;
				HexVertex hexVertex = null;
				// A side or vertex hit also hides the hex cursor and the other edge cursor, so
				// only one of them shows.
				if (hit.transform.gameObject.layer == Game.LAYER_MASK_MAP_COLLIDER) {
					TerrainLinecastIdentifier terrainLinecastIdentifier = hit.transform.GetComponent<TerrainLinecastIdentifier> ();
					if (terrainLinecastIdentifier.type == TerrainLinecastIdentifierType.HexSide) {
						hexSide = hit.transform.GetComponent<TerrainLinecastIdentifier> ().hexSide;
						hex = hexSide.hex;
						mapView.ShowHexSideCursor (hexSide);
						mapView.HideHexVertexCursor ();
					} else if (terrainLinecastIdentifier.type == TerrainLinecastIdentifierType.HexVertex) {
						hexVertex = hit.transform.GetComponent<TerrainLinecastIdentifier> ().hexVertex;
						hex = hexVertex.hex;
						mapView.ShowHexVertexCursor (hexVertex);
						mapView.HideHexSideCursor ();
					}
					mapView.HideHexCursorPosition ();
				} else {
					mapView.HideHexSideCursor ();
					mapView.HideHexVertexCursor ();
				}

				// A counter hit replaces hex with the counter's own hex and shows the counter
				// cursor in place of the hex cursor.
				if (hit.transform.gameObject.layer == Game.LAYER_MASK_PLAYER_COUNTER) {
					int counterID = hit.transform.GetComponent<CounterRaycastIdentifier> ().counterID;
					Counter counter = iM.ww2t.GetCounterByID(counterID);
					hex = counter.hex;
					mapView.ShowCounterCursor(counter);
					mapView.HideHexCursorPosition ();
				} else {
					mapView.HideCounterCursor();
				}

				// Coordinates and directions are sent as strings: a side on hex (3, 4) with
				// direction 2 sends "3", "4", "2".
				if (gameInput.isTouchDown [0]) {
					if (hit.transform.gameObject.layer == Game.LAYER_MASK_PLAYER_COUNTER && hex != null) {
						if (Input.GetKey(KeyCode.LeftShift)) {
							iM.ww2t.Do(iM.ww2t.guiActor, "SelectPlayerCountersAdd", new object[]{hex.x.ToString(), hex.y.ToString()}, false);
						} else {
							iM.ww2t.Do(iM.ww2t.guiActor, "SelectPlayerCountersNew", new object[]{hex.x.ToString(), hex.y.ToString()}, false);
						}
					} else if (hit.transform.gameObject.layer == Game.LAYER_MASK_MAP_TERRAIN && hex != null) {
						if (Input.GetKey(KeyCode.LeftShift)) {
							iM.ww2t.Do(iM.ww2t.guiActor, "SelectHexAdd", new object[]{hex.x.ToString(), hex.y.ToString()}, false);
						} else {
							iM.ww2t.Do(iM.ww2t.guiActor, "SelectHex", new object[]{hex.x.ToString(), hex.y.ToString()}, false);
						}
					} else if (hit.transform.gameObject.layer == Game.LAYER_MASK_MAP_COLLIDER && hex != null) {
						if (hexSide != null) {
							if (Input.GetKey(KeyCode.LeftShift)) {
								iM.ww2t.Do(iM.ww2t.guiActor, "SelectHexSideAdd", new object[]{hex.x.ToString(), hex.y.ToString(), ((int)(hexSide.direction)).ToString()}, false);
							} else {
								iM.ww2t.Do(iM.ww2t.guiActor, "SelectHexSide", new object[]{hex.x.ToString(), hex.y.ToString(), ((int)(hexSide.direction)).ToString()}, false);
							}
						} else if (hexVertex != null) {
							if (Input.GetKey(KeyCode.LeftShift)) {
								iM.ww2t.Do(iM.ww2t.guiActor, "SelectHexVertexAdd", new object[]{hex.x.ToString(), hex.y.ToString(), ((int)(hexVertex.direction)).ToString()}, false);
							} else {
								iM.ww2t.Do(iM.ww2t.guiActor, "SelectHexVertex", new object[]{hex.x.ToString(), hex.y.ToString(), ((int)(hexVertex.direction)).ToString()}, false);
							}
						}
					}
				} else if (gameInput.isTouchDown [1]) {
					// The inspect actions pass Net.DONT_SEND_OVER_NETWORK, unlike the select
					// actions; collider hits have no inspect action.
					if (hit.transform.gameObject.layer == Game.LAYER_MASK_MAP_TERRAIN && hex != null) {
						iM.ww2t.Do(iM.ww2t.guiActor, "InspectHex", new object[]{hex.x.ToString(), hex.y.ToString()}, false, Net.DONT_SEND_OVER_NETWORK);
					} else if (hit.transform.gameObject.layer == Game.LAYER_MASK_PLAYER_COUNTER && hex != null) {
						if (Input.GetKey(KeyCode.LeftShift)) {
							iM.ww2t.Do(iM.ww2t.guiActor, "InspectPlayerCountersAdd", new object[]{hex.x.ToString(), hex.y.ToString()}, false, Net.DONT_SEND_OVER_NETWORK);
						} else {
							iM.ww2t.Do(iM.ww2t.guiActor, "InspectPlayerCountersNew", new object[]{hex.x.ToString(), hex.y.ToString()}, false, Net.DONT_SEND_OVER_NETWORK);
						}
					}
				}
			}

			// Only one branch of pans and zooms runs per frame in this order, so pressing A and W in
			// the same frame sets only the x move; each released pan key is handled on its own.
			if (Input.GetKeyDown (KeyCode.A) || Input.GetKeyDown (KeyCode.D)) {
				cameraMove.x = Input.GetKeyDown (KeyCode.A) ? -SCROLL_SPEED * cameraZoom : SCROLL_SPEED * cameraZoom;
			} else if (Input.GetKeyDown (KeyCode.W) || Input.GetKeyDown (KeyCode.S)) {
				cameraMove.y = Input.GetKeyDown (KeyCode.W) ? SCROLL_SPEED * cameraZoom : -SCROLL_SPEED * cameraZoom;
			} else if (Input.GetKey (KeyCode.Y) || Input.GetKey (KeyCode.Z)) {
				// Z
				cameraZoom = Mathf.Clamp (cameraZoom - ZOOM_SPEED, CAMERA_MAX_ZOOM, CAMERA_MIN_ZOOM);				
			} else if (Input.GetKey (KeyCode.X)) {
				// X
				cameraZoom = Mathf.Clamp (cameraZoom + ZOOM_SPEED, CAMERA_MAX_ZOOM, CAMERA_MIN_ZOOM);
			}
			// A release clears only a move in its own direction, so releasing A leaves a rightward
			// move set by D.
			if (Input.GetKeyUp (KeyCode.A)) {
				if (cameraMove.x < 0) {
					cameraMove.x = 0;
				}
			}
			if (Input.GetKeyUp (KeyCode.D)) {
				if (cameraMove.x > 0) {
					cameraMove.x = 0;
				}
			}
			if (Input.GetKeyUp (KeyCode.W)) {
				if (cameraMove.y > 0) {
					cameraMove.y = 0;
				}
			}
			if (Input.GetKeyUp (KeyCode.S)) {
				if (cameraMove.y < 0) {
					cameraMove.y = 0;
				}
			}

			// Input.anyKey also counts mouse buttons, so a held button lets the drag pan below
			// run; any key also deactivates the console input.
			if (Input.anyKey) {
				iM.consoleInput.Deactivate ();

				// Key pan wins over drag pan. A drag turns touchPositionDelta[1] into world units
				// by projecting it and the screen origin and subtracting, then moves by the
				// negative, so the map follows the pointer.
				if (cameraMove != Vector3.zero) {
					mapView.WatchOpponentOff("Watch opponent [F]");
					mapView.MoveCamera (cameraMove);
				} else if (gameInput.wasTouchDown [1]) {
					mapView.WatchOpponentOff("Watch opponent [F]");
					Vector2 touch = gameInput.touchPositionDelta [1];
					Vector2 delta = mapView.mapCamera.ScreenToWorldPoint (touch) - mapView.mapCamera.ScreenToWorldPoint (Vector2.zero);
					mapView.MoveCamera (-delta);
				}

				// The view is called only when the target differs from the camera's current size.
				if (cameraZoom != mapView.mapCamera.orthographicSize) {
					mapView.ZoomCameraKeyboard (cameraZoom);
				}
			} else {
				if (Input.mouseScrollDelta != Vector2.zero) {
					// Each wheel event moves the zoom by a fixed ZOOM_SPEED_MOUSE: a scroll y of 3
					// or 0.1 both add 4, a negative one subtracts 4.
					cameraZoom = Mathf.Clamp (cameraZoom + ZOOM_SPEED_MOUSE * Mathf.Sign (Input.mouseScrollDelta.y), CAMERA_MAX_ZOOM, CAMERA_MIN_ZOOM);
					mapView.ZoomCameraMouseWheel (cameraZoom);
				}
				// Clears a pending pan even when its key was released while the pointer was over
				// UI and the release checks did not run.
				cameraMove = Vector3.zero;
			}
		}
	}

	public void OnPointerEnter(string item) {
	}

	public void OnPointerExit(string item) {
	}

	#endregion
}
