using System.Collections.Generic;

/* Class Overview:
 *		A status effect on a player for a number of turns. Its blueprint row (name, description,
 *	icon and on whose turn it ticks) is found by its effect type.
 */
public class StatusEffectInfo
{
	public int turnsLeft;
	public StatusEffectData Data { get; private set; }

	public bool isPositiveEffect { get; protected set; }

	public string name
	{
		get { return Data != null ? Data.Name : string.Empty; }
	}

	public string description
	{
		get { return Data != null ? Data.Description : string.Empty; }
	}

	public string iconPath
	{
		get { return Data != null ? Data.IconPath : string.Empty; }
	}

	protected StatusEffectInfo(StatusEffectData.EffectType type, int turnCount, bool positive)
	{
		turnsLeft = turnCount;
		isPositiveEffect = positive;
		foreach (StatusEffectData data in StatusEffectDataManager.Instance.GetDatabase())
		{
			if (data.Type == type)
			{
				Data = data;
				break;
			}
		}
	}

	// A negative count lasts until it is removed.
	public string GetTurnsLeftText()
	{
		return turnsLeft < 0 ? "\u221e" : turnsLeft.ToString();
	}
}
