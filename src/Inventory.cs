/*
 * Holds only the Relic enum, naming ten relic kinds, with no behavior.
 */
using UnityEngine;

public class Inventory : MonoBehaviour
{
	public enum Relic
	{
		AngelWings,
		Pitchfork,
		Boomerang,
		Crown,
		Stopwatch,
		Dynamite,
		Spyglass,
		Gear,
		StrawHat,
		HeartContainer
	};
}
