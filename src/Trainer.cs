/// <summary>
/// A trainer that an opponent's loadout or a server's wrestler data gives a wrestler: the trainer
/// ability's ID and level.
/// </summary>
public class Trainer
{
	public string ID;
	public int Level;
	public bool IsPlayerOwned;
	public bool IsNew;

	public Trainer(string id, int level, bool isPlayerOwned, bool isNew)
	{
		ID = id;
		Level = level;
		IsPlayerOwned = isPlayerOwned;
		IsNew = isNew;
	}
}
