using UnityEngine;

//!! keep this order!!

public enum Good {
	Fish,
	Textil,
	Timber,
	Sugar,
	Rum,
	Coffee,

	/// <summary>
	/// Not a good: its value, 6, equals the number of goods.
	/// </summary>
	Last
}
