/*
 * Takes ownership of modified gems owned by other players. The gems can be filtered by color or by
 * modifier and picked at random or by hand. CalcPriority builds a candidate list and scores each
 * gem as a one-cell match. It then adds up the priorities the selection rule would pick. Trigger
 * boosts the count. The random rule goes straight to PZGameBoard.StealRandomGems. The manual rule
 * stores gemCount, gemType and gemModifier, shows help for the user or sets up the AI, switches to
 * Play, and starts SelectGridCell. Later callbacks can read those stored fields.
 */
using System.Collections.Generic;
using MisaFen;
using UnityEngine;

namespace LORNETIA.Ability.TriggerScript
{
	public class StealGems : AbilityTriggerScript
	{
		public override int CalcPriority(Dictionary<string, object> values)
		{
			AbilityState state = values["AbilityState"] as AbilityState;
			PlayerState player = state.OwnerPlayer;
			int count = (int)values["val1"];
			object param2 = values["TriggerMinVal2"];
			// Any value in TriggerMinVal3 that is not a GemSelectionType falls back to Random.
			GemSelectionType gemSelectionRule = (values["TriggerMinVal3"].GetType() != typeof(GemSelectionType)) ? GemSelectionType.Random : (GemSelectionType)values["TriggerMinVal3"];
			ScriptTriggerType type = (ScriptTriggerType)values["TriggerType"];

			GemType gemType = GemType.None;
			GemModifier gemModifier = GemModifier.None;
			// The boxed type of TriggerMinVal2 decides the filter. If it is neither a GemType nor
			// a GemModifier, both stay None and no color or modifier filter applies.
			if (param2.GetType() == typeof(GemType))
				gemType = (GemType)param2;
			else if (param2.GetType() == typeof(GemModifier))
				gemModifier = (GemModifier)param2;

			PZGameBoard board = PZGameBoard.Instance;
			List<SortItem> items = new List<SortItem>();
			for (int x = 0; x < board.gridWidth; ++x)
			{
				for (int y = 0; y < board.gridHeight; ++y)
				{
					PZGameGridCell gridCell = board.GetGridCell(x, y);
					// A candidate must be owned by someone other than the ability's owner and must
					// carry some modifier, even when filtering by color. Pending blocks are left
					// out.
					if (gridCell != null &&
					    gridCell.block != null &&
					    gridCell.block.HasOwnership() &&
					    gridCell.block.ownerPlayerIndex != state.Owner.IntValue &&
					    ((int)gemType == (int)GemType.None || gridCell.block.gemType == gemType) &&
					    ((int)gemModifier == (int)GemModifier.None || gridCell.block.gemModifier == gemModifier) &&
					    gridCell.block.gemModifier != GemModifier.None &&
					    !gridCell.block.willChangeOrBeDestroyed)
					{
						// A one-cell GemMatch reuses CacheAIPriority to score a single gem.
						GemMatch match = new GemMatch();
						match.Add(gridCell);
						match.CacheAIPriority(false, player.GetAILookaheadLevel(), player.pinned, player.inSubmission);

						SortItem item = new SortItem();
						item.priority = match.CachedAIPriority;
						item.param = gridCell;
						items.Add(item);
					}
				}
			}

			int priority = 0;

			// Manual sorts by CompareSortItems so the loop takes from the front in that order.
			// Random picks at random. Any other rule takes gems in scan order, x then y.
			if (gemSelectionRule == GemSelectionType.Manual)
				items.Sort(CompareSortItems);

			// A negative count takes every candidate. Otherwise the loop stops at count or when
			// the candidates run out. For example, count 3 with only 2 candidates adds 2
			// priorities.
			for (int i = 0; items.Count > 0 && (count < 0 || i < count); ++i)
			{
				int index = 0;

				if (gemSelectionRule == GemSelectionType.Random)
					index = LORNETIARandom.GetRandomIndex(items.Count);

				SortItem item = items[index];
				items.RemoveAt(index);
				priority += item.priority;
			}

			return priority;
		}

		public override void Trigger(Dictionary<string, object> values)
		{
			AbilityState item = values["AbilityState"] as AbilityState;
			int num = (int)values["val1"];
			object param2 = values["TriggerMinVal2"];
			GemSelectionType selectionType = (values["TriggerMinVal3"].GetType() != typeof(GemSelectionType)) ? GemSelectionType.Random : (GemSelectionType)values["TriggerMinVal3"];
			ScriptTriggerType triggerType = (ScriptTriggerType)values["TriggerType"];
			bool isSecond = (bool)values["Secondly"];
			// The count is boosted only when filtering by modifier and the trigger type is
			// boostable.
			if (param2.GetType() == typeof(GemModifier) && IsBoostableAbility(triggerType))
			{
				// Turns the boxed value into a GemModifier by way of its name.
				GemModifier gemModifier = (GemModifier)System.Enum.Parse(typeof(GemModifier), param2.ToString());
				num = Singleton<BoostController>.Instance.ApplyStealGem(item.OwnerPlayer, num, gemModifier, isSecond);
			}
			// Selection rules other than Random and Manual do nothing here.
			if (selectionType != GemSelectionType.Random)
			{
				if (selectionType == GemSelectionType.Manual)
				{
					string value = (string)values["AbilityName"];
					string value2 = (string)values["Instructions"];
					// gemCount, gemType and gemModifier are base-class members. They are set here
					// before Show and SelectGridCell so the callbacks can see them.
					gemCount = num;
					if (param2.GetType() == typeof(GemType))
					{
						gemType = (GemType)param2;
						gemModifier = GemModifier.None;
					}
					else if (param2.GetType() == typeof(GemModifier))
					{
						gemType = GemType.None;
						gemModifier = (GemModifier)param2;
					}
					// A zero or negative count skips selection and just calls WaitAndDropBlocks.
					if (gemCount > 0)
					{
						// A human owner gets the help panel with a confirmation callback. The AI
						// gets SetupForAI with the same count.
						if (item.Owner == PlayerType.User)
							Singleton<AbilityHelp>.Instance.Show(value, value2, gemCount, StealGems_ConfirmedCallback);
						else
							Singleton<AbilityHelp>.Instance.SetupForAI(gemCount);
						// The puzzle state is set to Play before SelectGridCell starts collecting
						// cells.
						PZGame.Instance.SetPuzzleState(PZGame.PuzzleState.Play);
						int count = gemCount;
						SelectGridCell(count, StealGems_SelectGridCellCallback);
					}
					else
						PZGame.Instance.WaitAndDropBlocks();
				}
			}
			else if (param2.GetType() == typeof(GemType))
				PZGameBoard.Instance.StealRandomGems(item.Owner.IntValue, num, (GemType)param2, triggerType);
			else if (param2.GetType() == typeof(GemModifier))
				PZGameBoard.Instance.StealRandomGems(item.Owner.IntValue, num, (GemModifier)param2, triggerType);
		}
	}
}
