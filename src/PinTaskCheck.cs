using System.Collections.Generic;

/// <summary>
/// A pin task check of a group of units, counting those it pinned.
/// </summary>
public class PinTaskCheck {
	public int unitsPinned;

	/// <summary>
	/// Each unit rolls its own check with the modifier. The leader loss event passes false for
	/// option, whose meaning is for the pin task check's own issue to settle.
	/// </summary>
	public PinTaskCheck(List<Unit> units, int drm, bool option) {
		throw new System.NotImplementedException();
	}
}
