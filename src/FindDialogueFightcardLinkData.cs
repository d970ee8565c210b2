/*
 * Turns a PVE link into a fight card link. The base constructor stores the quest and passes the
 * tier as the difficulty. It then calls this class's Populate, and only afterwards does this
 * constructor replace the quest redirect with a fight card one. Sim availability is checked per
 * league, not per quest.
 */
using System;
using MisaFen;

public class FindDialogueFightCardLinkData : FindDialoguePVELinkData
{
	protected int fcTier;
	
	public FindDialogueFightCardLinkData(QuestData _q, int _tier, string _item)
		: base(_q, _tier, null)
	{
		this.redirect = new RedirectToFightCard(false, _q.League);
	}

	public override bool CanSim()
	{
		WPPVEProgressionData prog = Singleton<PlayerInfoScript>.Instance.SaveData.PVEProgressionData;
		return prog.CanSim(this.quest.League, this.difficulty);
	}

	public override void Populate()
	{
		// Difficulty is zero-based while the displayed tier is one-based, so difficulty 0 shows as
		// tier 1.
		this.fcTier = this.difficulty + 1;
		string s = LORNETIALocalization.Get("!!TOKEN_REDIRECT_FIGHTCARD");
		s = s.Replace("<fc_name>", LORNETIALocalization.Get(this.quest.League.Name));
		s = s.Replace("<tier>", this.fcTier.ToString());
		s = s.Replace("<levelNumber>", this.quest.LevelNo);

		FightCard fc = Singleton<FightCardManager>.Instance.GetFightCardOfLeagueID(this.quest.League.ID);
		// With no fight card for the league, the timer placeholder is blanked so the raw tag never
		// shows.
		if (fc != null)
		{
			s = s.Replace("<timer>", PlayerInfoScript.BuildSeasonDaysString((int)fc.GetTimeRemaining()));
		}
		else
		{
			s = s.Replace("<timer>", string.Empty);
		}

		this.Description = s;
		this.LinkType = FindDialogueLinkType.FightCard;
	}
}
