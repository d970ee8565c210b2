/*
 * A limited-time tours variant of the PVE link that keeps the base quest redirect and stored data.
 * It replaces only the description text, which the base constructor fills by calling this
 * Populate.
 */
using System;
using MisaFen;

public class FindDialogueLTPVELinkData : FindDialoguePVELinkData
{
	public FindDialogueLTPVELinkData(QuestData _q, int _diff, string item)
		: base(_q, _diff, item) {	}

	public override void Populate()
	{
		string s = LORNETIALocalization.Get("!!TOKEN_REDIRECT_LT_TOURS");
		s = s.Replace("<bookName>", LORNETIALocalization.Get(this.quest.League.BookName));
		s = s.Replace("<chapterName>", LORNETIALocalization.Get(this.quest.League.Name));
		s = s.Replace("<levelNumber>", this.quest.LevelNo);
		s = s.Replace("<levelName>", LORNETIALocalization.Get(this.quest.LevelName));
		// Unlike the standard road text, this one adds the league's remaining time and has no
		// difficulty suffix.
		s = s.Replace("<timer>", PlayerInfoScript.BuildSeasonDaysString((int)this.quest.League.GetTimeLeft()));
		

		this.Description = s;
		this.LinkType = FindDialogueLinkType.PVE;
	}

}
