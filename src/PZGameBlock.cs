using UnityEngine;
using System.Collections.Generic;

/* Class Overview:
 *		A gem on the puzzle board: its colour (GemType bit flags, so a Rainbow gem matches every
 *	colour), its modifier with the modifier's owner and parameters, and its movement from cell to cell.
 */
public class PZGameBlock : MonoBehaviour
{
	public enum DestroyType
	{
		None,
		ColorMatch,
		Directional,
		Blast,
		Ability,
	}

	public enum BlockColorMatchType
	{
		// the colours share at least one bit
		MatchAny,
		// the block has every bit of the colour asked for
		MatchAll,
	}

	public delegate void BlockDestroyedCallback(PZGameBlock block);

	public GemType gemType = GemType.None;
	public GemModifier gemModifier = GemModifier.None;
	public int ownerPlayerIndex = -1;
	public object gemModifierParam1;
	public object gemModifierParam2;
	public AbilityState gemModifierAbilityState;
	// The modifier's texture over the gem, as the player sees its owner's (db_GemModifier's Texture1 or Texture2).
	public Texture2D gemModifierTexture;
	public int Counter = 1;
	public GemType respawnGemType = GemType.None;

	public PZGameGridCell gridCell;
	public bool isBeingDestroyed;
	public bool directionalGemTriggered;
	public bool willChangeOrBeDestroyed;
	public bool isSelected { get; private set; }
	public bool isAISelected { get; private set; }
	public Vector3 OriginPos;

	float interpolatedParamsValue;

	Vector3 moveFrom;
	Vector3 moveTo;
	float moveDuration;
	float moveTime;
	bool moving;

	#region Colours

	public static bool DoBlockColorsMatch(GemType a, GemType b, BlockColorMatchType matchType)
	{
		if (a == GemType.None || b == GemType.None)
		{
			return false;
		}
		return matchType == BlockColorMatchType.MatchAll ? (a & b) == b : (a & b) != 0;
	}

	public static bool CanMatchMultipleColors(GemType gemType)
	{
		int bits = (int)gemType;
		return bits != 0 && (bits & (bits - 1)) != 0;
	}

	public void ChangeGemType(GemType newType)
	{
		gemType = newType;
		UpdateSpriteColor();
	}

	#endregion

	#region Modifiers

	/* Function Overview:
	 *		The modifier as it acts on the given player: an owned modifier acts only on the players
	 *	its blueprint names.
	 */
	public static GemModifier GetGemModifierForPlayer(GemModifier modifier, int owner, int playerIndex)
	{
		if (modifier == GemModifier.None || playerIndex < 0)
		{
			return modifier;
		}
		GemModifierData data = GemModifierDataManager.Instance.GetData(modifier.ToString(), true);
		if (data == null || data.AffectsPlayer(playerIndex, owner))
		{
			return modifier;
		}
		return GemModifier.None;
	}

	public GemModifier GetGemModifier()
	{
		return gemModifier;
	}

	public GemModifier GetGemModifier(int playerIndex)
	{
		return GetGemModifierForPlayer(gemModifier, ownerPlayerIndex, playerIndex);
	}

	public GemModifier GetGemModifierForOwner(int playerIndex)
	{
		return (ownerPlayerIndex < 0 || ownerPlayerIndex == playerIndex) ? gemModifier : GemModifier.None;
	}

	public bool HasOwnership()
	{
		if (gemModifier == GemModifier.None)
		{
			return false;
		}
		GemModifierData data = GemModifierDataManager.Instance.GetData(gemModifier.ToString(), true);
		return data == null ? ownerPlayerIndex >= 0 : data.HasOwnership();
	}

	public void SetGemOwner(int owner)
	{
		ownerPlayerIndex = owner;
	}

	public bool CanReceiveGemModifier(GemModifier modifier)
	{
		if (isBeingDestroyed || willChangeOrBeDestroyed || gemType == GemType.None)
		{
			return false;
		}
		if (modifier == GemModifier.None)
		{
			return true;
		}
		GemModifierData data = GemModifierDataManager.Instance.GetData(modifier.ToString(), true);
		return data == null || data.ValidGemIDs.Count == 0 || data.IsValidGemType(gemType);
	}

	/* Function Overview:
	 *		Puts the modifier on the gem for the owner. The strength is drawn between the two
	 *	parameters when both are numbers; a countdown gem counts down from it.
	 */
	public void SetGemModifier(GemModifier modifier, object param1, object param2, AbilityState abilityState, int owner, bool animate = true)
	{
		gemModifier = modifier;
		gemModifierParam1 = param1;
		gemModifierParam2 = param2;
		gemModifierAbilityState = abilityState;
		ownerPlayerIndex = modifier == GemModifier.None ? -1 : owner;

		float min, max;
		if (TryGetNumber(param1, out min))
		{
			max = TryGetNumber(param2, out max) ? max : min;
			interpolatedParamsValue = Mathf.Round(Random.Range(Mathf.Min(min, max), Mathf.Max(min, max)));
		}
		else
		{
			interpolatedParamsValue = 0f;
		}
		Counter = modifier == GemModifier.Countdown ? Mathf.Max(1, (int)interpolatedParamsValue) : 1;
		UpdateGemModifierTexture();
	}

	void UpdateGemModifierTexture()
	{
		GemModifierData data = gemModifier == GemModifier.None ? null : GemModifierDataManager.Instance.GetData(gemModifier.ToString(), true);
		string path = data != null ? data.GetTexturePath(ownerPlayerIndex, GetMultiplier()) : null;
		gemModifierTexture = path != null ? Resources.Load<Texture2D>(path) : null;
		UpdateSpriteColor();
	}

	static bool TryGetNumber(object o, out float value)
	{
		value = 0f;
		if (o is int)
		{
			value = (int)o;
			return true;
		}
		if (o is float)
		{
			value = (float)o;
			return true;
		}
		return false;
	}

	public float GetInterpolatedParamsValue()
	{
		return interpolatedParamsValue;
	}

	public int GetMultiplier()
	{
		return gemModifier == GemModifier.Multiplier ? Mathf.Max(1, (int)interpolatedParamsValue) : 1;
	}

	public static bool CanChargeAbility(GemModifier modifier)
	{
		return modifier != GemModifier.Silenced;
	}

	public bool CanChargeAbility(int playerIndex)
	{
		return gemType != GemType.Loot && CanChargeAbility(GetGemModifier(playerIndex));
	}

	public PZGameBoard.SavedBlockInfo SaveBlock()
	{
		PZGameBoard.SavedBlockInfo info = new PZGameBoard.SavedBlockInfo();
		info.block = this;
		info.gemType = gemType;
		info.gemModifier = gemModifier;
		info.ownerPlayerIndex = ownerPlayerIndex;
		info.param1 = gemModifierParam1;
		info.param2 = gemModifierParam2;
		info.abilityState = gemModifierAbilityState;
		info.counter = Counter;
		info.interpolatedParamsValue = interpolatedParamsValue;
		return info;
	}

	public void RestoreBlock(PZGameBoard.SavedBlockInfo info)
	{
		if (info == null)
		{
			return;
		}
		gemType = info.gemType;
		gemModifier = info.gemModifier;
		ownerPlayerIndex = info.ownerPlayerIndex;
		gemModifierParam1 = info.param1;
		gemModifierParam2 = info.param2;
		gemModifierAbilityState = info.abilityState;
		Counter = info.counter;
		interpolatedParamsValue = info.interpolatedParamsValue;
		UpdateGemModifierTexture();
	}

	public string GetDisplayName()
	{
		GemData gemData = GemDataManager.Instance.GetDataByGemType(gemType);
		string gemName = gemData != null ? gemData.DisplayName : gemType.ToString();
		if (gemModifier != GemModifier.None)
		{
			GemModifierData data = GemModifierDataManager.Instance.GetData(gemModifier.ToString(), true);
			gemName += " (" + (data != null ? data.DisplayName : gemModifier.ToString()) + ")";
		}
		return gemName;
	}

	public string GetDescription(MisaFen.PlayerType player)
	{
		if (gemModifier == GemModifier.None)
		{
			return string.Empty;
		}
		GemModifierData data = GemModifierDataManager.Instance.GetData(gemModifier.ToString(), true);
		if (data == null)
		{
			return gemModifier.ToString();
		}
		bool affectsSelf = ownerPlayerIndex < 0 || ownerPlayerIndex == player.IntValue;
		return data.ParseDescription(this, affectsSelf ? data.Description_AffectsSelf : data.Description_AffectsOpponent, 1f);
	}

	#endregion

	#region Damage

	/* Function Overview:
	 *		Adds the damage of one gem of the match for the player: the player's stat for the gem's
	 *	colour times the gem's multiplier, raised by the player's gem damage boosts and buffs.
	 */
	public static void CalculateDamage(PlayerState player, GemMatch match, int matchIndex, PZGameBlock block, CalculatedNumberComposite result)
	{
		if (player == null || result == null)
		{
			return;
		}
		GemType t = match != null ? match.GetGemType(matchIndex) : (block != null ? block.gemType : GemType.None);
		int multiplier = match != null ? match.GetMultiplier(matchIndex) : (block != null ? block.GetMultiplier() : 1);
		GemModifier modifier = match != null ? match.GetGemModifier(matchIndex, player.Type.IntValue) : (block != null ? block.GetGemModifier(player.Type.IntValue) : GemModifier.None);
		if (t == GemType.None || t == GemType.Loot || modifier == GemModifier.Heal)
		{
			return;
		}
		CalculateDamage(player, t, multiplier, 0, modifier, result);
	}

	/* Function Overview:
	 *		The damage of one gem of the colour for the player, with extraBoostPercent added to the
	 *	player's own gem damage boosts (the AI weighs a boost before giving it); it is also added to
	 *	result when one is given.
	 */
	public static float CalculateDamage(PlayerState player, GemType t, int multiplier, int extraBoostPercent, GemModifier modifier, CalculatedNumberComposite result)
	{
		CalculatedNumberComposite gem = new CalculatedNumberComposite(CalculatedNumberType.GemTotal.ToString(), true);
		gem.Add(CalculatedNumberType.GemBaseAmount.ToString(), GetStat(player, t));
		gem.Multiply(CalculatedNumberType.GemMultiplier.ToString(), multiplier);
		if (modifier == GemModifier.Power)
		{
			gem.Multiply(CalculatedNumberType.PowerGem.ToString(), 2f);
		}
		int boost = player.CalculateDamageBoostPercent(t, DamageBoostInfo.DamageType.Gem) + extraBoostPercent;
		gem.Multiply(CalculatedNumberType.GemDamageBoostPercent.ToString(), 1f + boost / 100f);
		// the trainer, weapon and boost gem damage buffs and the class advantage on the target
		MisaFen.Singleton<BoostController>.Instance.ApplyGemDamage(player, (int)gem.GetFinalValue(), false, t, modifier, gem);
		if (result != null)
		{
			result.Apply(gem);
		}
		return gem.GetFinalValue();
	}

	/* Function Overview:
	 *		Adds the healing of one gem of the match: only heal and health steal gems heal.
	 */
	public static void CalculateHealing(PlayerState player, GemMatch match, int matchIndex, PZGameBlock block, CalculatedNumberComposite result)
	{
		if (player == null || result == null)
		{
			return;
		}
		GemType t = match != null ? match.GetGemType(matchIndex) : (block != null ? block.gemType : GemType.None);
		int multiplier = match != null ? match.GetMultiplier(matchIndex) : (block != null ? block.GetMultiplier() : 1);
		GemModifier modifier = match != null ? match.GetGemModifier(matchIndex, player.Type.IntValue) : (block != null ? block.GetGemModifier(player.Type.IntValue) : GemModifier.None);
		if (modifier == GemModifier.Heal || modifier == GemModifier.HealthSteal)
		{
			result.Add(CalculatedNumberType.GemBaseAmount.ToString(), GetStat(player, t) * multiplier);
		}
	}

	static float GetStat(PlayerState player, GemType t)
	{
		if (!CanMatchMultipleColors(t))
		{
			return player.GetStatForGemType(t);
		}
		// a multi-colour gem counts with the player's best colour
		int best = 0;
		for (int bit = 1; bit < (int)GemType.Loot; bit <<= 1)
		{
			if (((int)t & bit) != 0)
			{
				best = Mathf.Max(best, player.GetStatForGemType((GemType)bit));
			}
		}
		return best;
	}

	public int CalculateDamage(PlayerState player, GemMatch match)
	{
		CalculatedNumberComposite result = new CalculatedNumberComposite(CalculatedNumberType.GemGroup.ToString(), true);
		if (match != null && match.GetMatchIndex(this) >= 0)
		{
			CalculateDamage(player, match, match.GetMatchIndex(this), null, result);
		}
		else
		{
			CalculateDamage(player, null, -1, this, result);
		}
		return result.GetFinalValue();
	}

	#endregion

	#region Movement and destruction

	public void MoveTo(Vector3 target, float duration)
	{
		moveFrom = transform.position;
		moveTo = target;
		moveDuration = Mathf.Max(0f, duration);
		moveTime = 0f;
		moving = true;
		OriginPos = target;
		if (moveDuration <= 0f)
		{
			transform.position = target;
			moving = false;
		}
	}

	public bool IsMoving()
	{
		return moving;
	}

	void Update()
	{
		if (moving)
		{
			moveTime += Time.deltaTime;
			float t = moveDuration > 0f ? Mathf.Clamp01(moveTime / moveDuration) : 1f;
			transform.position = Vector3.Lerp(moveFrom, moveTo, t);
			if (t >= 1f)
			{
				moving = false;
			}
		}
	}

	public void CancelDrag(bool resetSprings)
	{
		isSelected = false;
		if (resetSprings && !moving)
		{
			transform.position = OriginPos;
		}
	}

	public void Unselect()
	{
		isSelected = false;
		isAISelected = false;
	}

	public void PlayAISelectedTween()
	{
		isAISelected = true;
	}

	public void UpdateSpriteColor()
	{
		name = "Gem_" + gemType + (gemModifierTexture != null && gemModifierTexture.name != "" ? "_" + gemModifierTexture.name : string.Empty) + (isBeingDestroyed ? "_destroyed" : string.Empty);
	}

	/* Function Overview:
	 *		Takes the block off the board and tells the board and the callback about it.
	 */
	public void DestroyBlock(GemMatch match = null, int matchIndex = -1, BlockDestroyedCallback callback = null, DestroyType destroyType = DestroyType.None, bool silent = false)
	{
		isBeingDestroyed = true;
		if (match != null && !match.destroyedGems.Contains(this))
		{
			match.destroyedGems.Add(this);
		}
		if (gridCell != null && gridCell.block == this)
		{
			gridCell.block = null;
		}
		if (PZGameBoard.HasInstance)
		{
			PZGameBoard.Instance.OnBlockDestroyed(this, destroyType, silent);
		}
		if (callback != null)
		{
			callback(this);
		}
		gridCell = null;
		Destroy(gameObject);
	}

	#endregion
}
