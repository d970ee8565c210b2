using UnityEngine;
using System.Collections.Generic;

/* Class Overview:
 *		A line of matched gems (or a group of gems destroyed together). The gem type, modifier and
 *	multiplier of each gem are remembered when it is added, so the match can still be read after
 *	its blocks are destroyed. For a potential move the swapped cells and the AI priority are kept too.
 */
public class GemMatch
{
	public List<PZGameGridCell> matches = new List<PZGameGridCell>();
	public List<PZGameBlock> gems = new List<PZGameBlock>();
	public List<PZGameBlock> SwappedGems = new List<PZGameBlock>();
	public List<PZGameBlock> destroyedGems = new List<PZGameBlock>();
	public PZGameGridCell[] SwappedGridCells = new PZGameGridCell[2];

	public int origMatchCount;
	public bool isCombo;
	public bool isPotentialMatch;

	public int CachedAIPriority { get; private set; }

	List<GemType> gemTypes = new List<GemType>();
	List<GemModifier> gemModifiers = new List<GemModifier>();
	List<int> gemModifierOwners = new List<int>();
	List<int> multipliers = new List<int>();
	List<int> blockIDs = new List<int>();

	public GemMatch(bool potential = false)
	{
		isPotentialMatch = potential;
	}

	public void Add(PZGameGridCell gc)
	{
		if (gc == null)
		{
			return;
		}
		PZGameBlock block = gc.block;
		matches.Add(gc);
		gems.Add(block);
		gemTypes.Add(block != null ? block.gemType : GemType.None);
		gemModifiers.Add(block != null ? block.gemModifier : GemModifier.None);
		gemModifierOwners.Add(block != null ? block.ownerPlayerIndex : -1);
		multipliers.Add(block != null ? block.GetMultiplier() : 1);
		blockIDs.Add(block != null ? block.GetInstanceID() : 0);
		// more than three gems in one line makes a combo
		isCombo = matches.Count > PZGame.STANDARD_MATCH_COUNT;
	}

	public bool Contains(PZGameGridCell gc)
	{
		return matches.Contains(gc);
	}

	public bool IsInGemMatch(PZGameGridCell gc)
	{
		return gc != null && (matches.Contains(gc) || (gc.block != null && gems.Contains(gc.block)));
	}

	public bool IsInGemMatch(PZGameBlock block)
	{
		return block != null && gems.Contains(block);
	}

	public bool IsInGemMatch(List<PZGameBlock> blocks)
	{
		if (blocks != null)
		{
			foreach (PZGameBlock block in blocks)
			{
				if (IsInGemMatch(block))
				{
					return true;
				}
			}
		}
		return false;
	}

	public int GetMatchIndex(PZGameBlock block)
	{
		return gems.IndexOf(block);
	}

	public GemType GetGemType(int index)
	{
		return index >= 0 && index < gemTypes.Count ? gemTypes[index] : GemType.None;
	}

	public GemModifier GetGemModifier(int index, int playerIndex)
	{
		if (index < 0 || index >= gemModifiers.Count)
		{
			return GemModifier.None;
		}
		return PZGameBlock.GetGemModifierForPlayer(gemModifiers[index], gemModifierOwners[index], playerIndex);
	}

	public int GetMultiplier(int index)
	{
		return index >= 0 && index < multipliers.Count ? multipliers[index] : 1;
	}

	public int GetBlockInstanceID(int index)
	{
		return index >= 0 && index < blockIDs.Count ? blockIDs[index] : 0;
	}

	public bool ContainsGemType(GemType gemType)
	{
		foreach (GemType t in gemTypes)
		{
			if (PZGameBlock.DoBlockColorsMatch(t, gemType, PZGameBlock.BlockColorMatchType.MatchAll))
			{
				return true;
			}
		}
		return false;
	}

	public bool ContainsGemModifier(GemModifier modifier)
	{
		return gemModifiers.Contains(modifier);
	}

	// The modifier as it acts on the player, so an owned modifier counts only for its players.
	public bool ContainsGemModifier(GemModifier modifier, int playerIndex)
	{
		for (int i = 0; i < gemModifiers.Count; ++i)
		{
			if (GetGemModifier(i, playerIndex) == modifier)
			{
				return true;
			}
		}
		return false;
	}

	public List<GemType> GetUniqueGemTypes()
	{
		List<GemType> unique = new List<GemType>();
		foreach (GemType t in gemTypes)
		{
			if (t != GemType.None && !unique.Contains(t))
			{
				unique.Add(t);
			}
		}
		return unique;
	}

	/// <summary>
	/// Indices of the gems of the given colour; a multi-colour gem counts for every colour.
	/// </summary>
	public List<int> GetGemIndices(GemType gemType)
	{
		List<int> indices = new List<int>();
		for (int i = 0; i < gemTypes.Count; ++i)
		{
			if (PZGameBlock.DoBlockColorsMatch(gemTypes[i], gemType, PZGameBlock.BlockColorMatchType.MatchAll))
			{
				indices.Add(i);
			}
		}
		return indices;
	}

	public int GetGemCount(GemType gemType, GemModifier modifier, int playerIndex)
	{
		int count = 0;
		for (int i = 0; i < gemTypes.Count; ++i)
		{
			if ((gemType == GemType.None || PZGameBlock.DoBlockColorsMatch(gemTypes[i], gemType, PZGameBlock.BlockColorMatchType.MatchAll)) &&
				(modifier == GemModifier.None || gemModifiers[i] == modifier) &&
				(playerIndex < 0 || gemModifierOwners[i] < 0 || gemModifierOwners[i] == playerIndex))
			{
				++count;
			}
		}
		return count;
	}

	/// <summary>
	/// Ability meter points of the match for one colour: each gem of that colour gives its
	/// multiplier, silenced gems give nothing.
	/// </summary>
	public int CalcAbilityFillAmount(GemType gemType)
	{
		int amount = 0;
		foreach (int i in GetGemIndices(gemType))
		{
			amount += CalcAbilityFillAmount(i, gemType);
		}
		return amount;
	}

	public int CalcAbilityFillAmount(int index, GemType gemType)
	{
		if (index < 0 || index >= gemTypes.Count || gemModifiers[index] == GemModifier.Silenced)
		{
			return 0;
		}
		return PZGameBlock.DoBlockColorsMatch(gemTypes[index], gemType, PZGameBlock.BlockColorMatchType.MatchAll) ? multipliers[index] : 0;
	}

	/// <summary>
	/// The damage that the match deals for the player; index -1 adds up every gem.
	/// </summary>
	public int CalculateDamage(PlayerState player, int index = -1)
	{
		CalculatedNumberComposite damage = new CalculatedNumberComposite(CalculatedNumberType.GemMatch.ToString(), true);
		if (index >= 0)
		{
			PZGameBlock.CalculateDamage(player, this, index, null, damage);
		}
		else
		{
			for (int i = 0; i < matches.Count; ++i)
			{
				PZGameBlock.CalculateDamage(player, this, i, null, damage);
			}
		}
		return damage.GetFinalValue();
	}

	/// <summary>
	/// Pin meter notches that the match moves for the player: one per strike or submission gem.
	/// </summary>
	public int CalcPinMeterNotchMovementCount(int playerIndex)
	{
		int count = 0;
		for (int i = 0; i < gemModifiers.Count; ++i)
		{
			GemModifier m = GetGemModifier(i, playerIndex);
			if (m == GemModifier.Strike || m == GemModifier.Submission)
			{
				count += multipliers[i];
			}
		}
		return count;
	}

	/// <summary>
	/// How much the modifier of the block helps the player, from the player's AI priorities.
	/// Pinned or in submission, only modifiers that help to break free count.
	/// </summary>
	public int CalcGemModifierPriority(PlayerState player, PZGameBlock block, List<PZGameBlock> ignoredBlocks, GemMatch otherMatch, bool pinned, bool inSubmission)
	{
		if (player == null || block == null || (ignoredBlocks != null && ignoredBlocks.Contains(block)))
		{
			return 0;
		}
		GemModifier modifier = block.GetGemModifier(player.Type.IntValue);
		if (modifier == GemModifier.None)
		{
			return 0;
		}
		if ((pinned || inSubmission) && modifier != GemModifier.Strike && modifier != GemModifier.Submission && modifier != GemModifier.Power)
		{
			return 0;
		}
		bool ownsIt = block.ownerPlayerIndex < 0 || block.ownerPlayerIndex == player.Type.IntValue;
		return ownsIt ? player.GetAIGemModifierPriority_AffectsSelf(modifier) : player.GetAIGemModifierPriority_AffectsOpponent(modifier);
	}

	/// <summary>
	/// Scores the match for the AI: the damage, the ability charge and the modifiers it takes,
	/// the AI level's five-match priority for a line of five, and a bonus per gem over three when
	/// the lookahead allows.
	/// </summary>
	public void CacheAIPriority(bool forOpponent, int lookaheadLevel, bool pinned, bool inSubmission, List<PZGameBlock> ignoredBlocks = null, List<PZGameBlock> destroyedBlocks = null, PlayerState player = null)
	{
		WPGame game = WPGame.Instance;
		if (player == null && game != null)
		{
			player = game.CurrentPlayer;
		}
		int priority = matches.Count * 10;
		if (player != null)
		{
			PlayerState target = game != null ? game.GetCurrentTarget(player) : null;
			priority += target != null ? CalculateDamage(player, -1) : 0;
			foreach (GemType t in GetUniqueGemTypes())
			{
				priority += CalcAbilityFillAmount(t);
			}
			for (int i = 0; i < gems.Count; ++i)
			{
				// gems that another move destroys first are not there to take
				if (destroyedBlocks == null || !destroyedBlocks.Contains(gems[i]))
				{
					priority += CalcGemModifierPriority(player, gems[i], ignoredBlocks, null, pinned, inSubmission);
				}
			}
			if (matches.Count >= 5)
			{
				priority += player.GetAIFiveMatchPriority();
			}
		}
		if (lookaheadLevel > 0 && matches.Count > PZGame.STANDARD_MATCH_COUNT)
		{
			priority += (matches.Count - PZGame.STANDARD_MATCH_COUNT) * 100;
		}
		CachedAIPriority = forOpponent ? -priority : priority;
	}
}
