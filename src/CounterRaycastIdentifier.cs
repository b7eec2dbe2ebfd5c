using UnityEngine;

/// <summary>
/// Put on a counter's object on the map, so that a hit object tells which counter it is.
/// </summary>
public class CounterRaycastIdentifier : MonoBehaviour {
	public int counterID;
}
