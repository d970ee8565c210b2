/*
 * Holds a quest and difficulty for a road link. The constructor builds a quest redirect and then
 * calls the virtual Populate, which subclasses replace. CanSim and GetStarCount both read the
 * player's PVE progression from save data, while the getters return the stored values unchanged.
 */
using System;
using MisaFen;

public class FindDialoguePVELinkData : FindDialogueLinkData
{
	protected QuestData quest;
	protected int difficulty;
	protected string item;
	
	public FindDialoguePVELinkData(QuestData _q, int _diff, string _item)
	{
		this.quest = _q;
		this.difficulty = _diff;
		this.item = _item;
		this.redirect = new RedirectToQuest(this.quest, this.difficulty, null);
		// Because Populate is virtual, a subclass override runs here, before that subclass's own
		// constructor body. Overrides can therefore rely only on quest, difficulty and item.
		this.Populate();
	}

	public virtual bool CanSim()
	{
		WPPVEProgressionData prog = Singleton<PlayerInfoScript>.Instance.SaveData.PVEProgressionData;
		return prog.CanSim(this.quest, this.difficulty);
	}

	public int GetStarCount()
	{
		int stars = 0;
		WPPVEProgressionData prog = Singleton<PlayerInfoScript>.Instance.SaveData.PVEProgressionData;
		// Stars starts at 0 and is then set through the out parameter.
		prog.GetQuestStarCount(this.difficulty, this.quest, out stars);
		return stars;
	}

	public QuestData GetQuest()
	{
		return this.quest;
	}

	public int GetDifficulty()
	{
		return this.difficulty;
	}

	public string GetItem()
	{
		return this.item;
	}

	public override void Populate()
	{
		string s = LORNETIALocalization.Get("!!TOKEN_REDIRECT_THE_ROAD");
		s = s.Replace("<bookName>", LORNETIALocalization.Get(this.quest.League.BookName));
		s = s.Replace("<chapterName>", LORNETIALocalization.Get(this.quest.League.Name));
		s = s.Replace("<levelNumber>", this.quest.LevelNo);
		s = s.Replace("<levelName>", LORNETIALocalization.Get(this.quest.LevelName));
		// The difficulty's mode text is appended in square brackets after the filled token.
		this.Description = s + " [" + FindDialogueLinkTileScript.GetDifficultyModeText(this.difficulty) + "]";

		this.LinkType = FindDialogueLinkType.PVE;
	}
}
