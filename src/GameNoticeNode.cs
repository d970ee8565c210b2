using System.Collections.Generic;

/// <summary>
/// A notice kept in the player's data until the player has seen it and taken what it gives, such
/// as the rewards of a new rank. Each kind of notice is a subclass that shows itself
/// (PopulateAndStart), gives its reward and removes itself (GiveReward), and writes its data to the
/// save (Serialize, Deserialize).
/// </summary>
public abstract class GameNoticeNode
{
	public string ID;
	// Seconds to wait before the notice shows, once it is asked to.
	public float WaitSec;
	protected Dictionary<string, object> mDataDict;
	// True while the notice is on show.
	protected bool mActive;

	public void Init(string id, Dictionary<string, object> dataDict)
	{
		ID = id;
		mDataDict = dataDict ?? new Dictionary<string, object>();
	}

	public abstract void PopulateAndStart();

	public abstract void GiveReward();

	public abstract void Serialize(Dictionary<string, object> dict);

	public abstract void Deserialize(Dictionary<string, object> dict);

	public virtual bool IsActive()
	{
		return mActive;
	}
}
