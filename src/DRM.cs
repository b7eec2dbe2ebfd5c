using System.Collections.Generic;

/// <summary>
/// The modifiers of a dice roll, one value per name; result is their total.
/// </summary>
public class DRM {
	public List<DRModifier> modifiers;

	public DRM() {
		modifiers = new List<DRModifier>();
	}

	public float result {
		get {
			float total = 0f;
			foreach (DRModifier modifier in modifiers) {
				total += modifier.value;
			}
			return total;
		}
	}

	/// <summary>
	/// Replaces the value of the modifier's name.
	/// </summary>
	public void SetModifier(DRModifier modifier) {
		DRModifier existing = Find(modifier.name);
		if (existing != null) {
			existing.value = modifier.value;
		}
		else {
			modifiers.Add(new DRModifier(modifier.name, modifier.value));
		}
	}

	/// <summary>
	/// Adds the modifier's value to what its name already holds.
	/// </summary>
	public void AddModifier(DRModifier modifier) {
		DRModifier existing = Find(modifier.name);
		if (existing != null) {
			existing.value += modifier.value;
		}
		else {
			modifiers.Add(new DRModifier(modifier.name, modifier.value));
		}
	}

	/// <summary>
	/// The value held under the name, 0 when there is none.
	/// </summary>
	public float GetModifier(string name) {
		DRModifier existing = Find(name);
		return existing != null ? existing.value : 0f;
	}

	private DRModifier Find(string name) {
		foreach (DRModifier modifier in modifiers) {
			if (modifier.name == name) {
				return modifier;
			}
		}
		return null;
	}
}
