using UnityEngine;

// Struct to hold pool data and weight for each pool in the list
public struct GrabBagPoolWeight {
	/// <summary>
	/// Value struct; weight defaults to 0 and data to default(GrabBagPoolData).
	/// </summary>
	public GrabBagPoolData data;
	public int weight;
}
