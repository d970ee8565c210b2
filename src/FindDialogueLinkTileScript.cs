/*
 * Fills a UI tile that links to a destination described by a FindDialogueLinkData. Populate stores
 * the data, passes the tile to it, applies the lock state and block colour, then refreshes the sim
 * controls and the icon button and tints the plate by link type. UpdateSimButton,
 * ActivateIconButton and both click handlers read the stored Data, so Populate must run before
 * them. OnClickGo closes the hub and item finder screens and hands the tap to the data, and
 * OnClickSim opens a loot info popup for PVE links.
 */
using UnityEngine;
using MisaFen;
using TMPro;
using UnityEngine.UI;

public class FindDialogueLinkTileScript : MonoBehaviour
{
	[Header("Trainer Token Tile")]
	[SerializeField]
	public TMPro.LORNETIATextMeshProUGUI description;

	[SerializeField]
	public Color BGDailyReward;

	[SerializeField]
	public Color BGFightCard;

	[SerializeField]
	public Color BGLoot;

	[SerializeField]
	public Color BGPVE;

	[SerializeField]
	public Color BGPVP;

	[SerializeField]
	public Color BGRBE;

	[SerializeField]
	public Color BGMission;

	[SerializeField]
	public Color BGStore;

	[SerializeField]
	public Image BGPlate;

	[Header("Background Coloring")]
	[SerializeField]
	public Image BackgroundBlock;

	[SerializeField]
	public Color UnlockedBlockColor;

	[SerializeField]
	public Color LockedBlockColor;

	[SerializeField]
	public Color SimmableBlockColor;

	[Header("Sim")]
	[SerializeField]
	GameObject SimButton;

	[SerializeField]
	GameObject SimNotReadyBG;

	[SerializeField]
	GameObject SimReadyBG;

	[SerializeField]
	Image[] EmptyStars;

	[SerializeField]
	Image[] ProgressStars;

	[Header("SimEvent")]
	[SerializeField]
	public GameObject SimEventGroup;

	[SerializeField]
	public GameObject SimEventReadyGroup;

	[SerializeField]
	public GameObject SimEventNotReadyGroup;

	[SerializeField]
	public TMPro.LORNETIATextMeshProUGUI StarCountText;

	[SerializeField]
	public TMPro.LORNETIATextMeshProUGUI AvailableSimCountText;

	[SerializeField]
	GameObject goLock;

	[SerializeField]
	GameObject goGoButton;

	[SerializeField]
	GameObject goGoWithIconButton;

	[SerializeField]
	Image iconImage;

	private FindDialogueLinkData Data;

	/// <summary>
	/// Maps a difficulty index to a localized mode label: 0, 1 and 2 give normal, hard and hell,
	/// and any other value gives an empty string.
	/// </summary>
	public static string GetDifficultyModeText(int _difficulty)
	{
		switch (_difficulty)
		{
		case 0:
			return LORNETIALocalization.Get("!!MODE_NORMAL");
		case 1:
			return LORNETIALocalization.Get("!!MODE_HARD");
		case 2:
			return LORNETIALocalization.Get("!!MODE_HELL");
		default:
			return string.Empty;
		}
	}

	public void Populate(FindDialogueLinkData _data)
	{
		// Stored first because the methods called below and the click handlers read Data rather
		// than the argument.
		Data = _data;
		if (goGoWithIconButton != null)
		{
			// Hidden up front so that only ActivateIconButton turns it back on, when the link has
			// an icon path or is a mission.
			goGoWithIconButton.SetActive(false);
		}
		if (_data != null)
		{
			// The data is given this tile to fill in, and the lock-driven settings below are
			// applied after it.
			_data.UpdateTile(this);
			goLock.SetActive(_data.bModeLocked);
			goGoButton.SetActive(!_data.bModeLocked);
			// A later call to UpdateSimButton can override this with SimmableBlockColor, so the
			// sim refresh has to come after this line.
			BackgroundBlock.color = ((!_data.bModeLocked) ? UnlockedBlockColor : LockedBlockColor);
		}
		// Icon handling runs after the lock step because it may hide the go button that the lock
		// step just showed.
		UpdateSimButton();
		ActivateIconButton();
		// Link types that are not listed keep the plate's current colour.
		switch (_data.LinkType)
		{
		case FindDialogueLinkType.DailyReward:
			BGPlate.color = BGDailyReward;
			break;
		case FindDialogueLinkType.FightCard:
			BGPlate.color = BGFightCard;
			break;
		case FindDialogueLinkType.Store:
			BGPlate.color = (BGPlate.color = BGLoot);
			break;
		case FindDialogueLinkType.Loot:
			BGPlate.color = (BGPlate.color = BGStore);
			break;
		case FindDialogueLinkType.PVE:
			BGPlate.color = BGPVE;
			break;
		case FindDialogueLinkType.PVP:
			BGPlate.color = BGPVP;
			break;
		case FindDialogueLinkType.RBE:
			BGPlate.color = (BGPlate.color = BGRBE);
			break;
		case FindDialogueLinkType.Mission:
			BGPlate.color = (BGPlate.color = BGMission);
			break;
		case FindDialogueLinkType.GrabBag:
			BGPlate.color = (BGPlate.color = BGStore);
			break;
		}
	}

	public void ActivateIconButton()
	{
		string text = string.Empty;
		switch (Data.LinkType)
		{
		// The enum's zero value, RBE and Store links take their icon from the data's path, while
		// other types leave the text empty and keep the plain go button.
		case default(FindDialogueLinkType):
		case FindDialogueLinkType.RBE:
		case FindDialogueLinkType.Store:
			text = Data.GetIconPath();
			break;
		// Mission links always use the shared mission sprite and the icon button, and they return
		// before the path check.
		case FindDialogueLinkType.Mission:
			if (iconImage != null)
			{
				iconImage.sprite = Singleton<SharedSpritesHolder>.Instance.IconMissionMenu;
			}
			if (goGoWithIconButton != null)
			{
				goGoWithIconButton.SetActive(true);
			}
			goGoButton.SetActive(false);
			return;
		}
		if (string.IsNullOrEmpty(text))
		{
			return;
		}
		if (goGoWithIconButton != null)
		{
			goGoWithIconButton.SetActive(true);
		}
		if (iconImage != null)
		{
			// The plain go button is hidden only when there is an image to load the texture at the
			// path into.
			goGoButton.SetActive(false);
			LORNETIASingleton<LORNETIAResourceManager>.Instance.LoadOnDemandLooseTextureToImage(text, iconImage, null, null, false, true, null, 0.25f, true);
		}
	}

	public void UpdateSimButton()
	{
		// Both sim displays start hidden. Only an unlocked PVE or FightCard link turns its own
		// display back on, so locked tiles show neither.
		SimButton.SetActive(false);
		if (SimEventGroup != null)
		{
			SimEventGroup.SetActive(false);
		}
		if (!Data.bModeLocked)
		{
			if (Data.LinkType == FindDialogueLinkType.PVE)
			{
				FindDialoguePVELinkData findDialoguePVELinkData = (FindDialoguePVELinkData)Data;
				int starCount = findDialoguePVELinkData.GetStarCount();
				// Fills as many stars as have been earned. For example, with a star count of 2 and
				// three stars, indices 0 and 1 show filled and index 2 shows empty. EmptyStars
				// needs at least as many entries as ProgressStars.
				for (int i = 0; i < ProgressStars.Length; i++)
				{
					if (i <= starCount - 1)
					{
						ProgressStars[i].gameObject.SetActive(true);
						EmptyStars[i].gameObject.SetActive(false);
					}
					else
					{
						ProgressStars[i].gameObject.SetActive(false);
						EmptyStars[i].gameObject.SetActive(true);
					}
				}
				SimButton.SetActive(true);
				Button component = SimButton.GetComponent<Button>();
				if (component != null)
				{
					// Three or more stars make the sim button usable, swap in the ready background
					// and tint the block with SimmableBlockColor.
					if (starCount >= 3)
					{
						component.interactable = true;
					}
					else
					{
						component.interactable = false;
					}
				}
				SimNotReadyBG.SetActive(starCount < 3);
				SimReadyBG.SetActive(starCount >= 3);
				if (starCount >= 3)
				{
					BackgroundBlock.color = SimmableBlockColor;
				}
			}
			else if (Data.LinkType == FindDialogueLinkType.FightCard)
			{
				FindDialogueFightCardLinkData findDialogueFightCardLinkData = (FindDialogueFightCardLinkData)Data;
				if (SimEventGroup != null)
				{
					SimEventGroup.SetActive(true);
				}
				if (findDialogueFightCardLinkData.CanSim())
				{
					if (SimEventReadyGroup != null)
					{
						SimEventReadyGroup.SetActive(true);
					}
					if (SimEventNotReadyGroup != null)
					{
						SimEventNotReadyGroup.SetActive(false);
					}
				}
				else
				{
					if (SimEventReadyGroup != null)
					{
						SimEventReadyGroup.SetActive(false);
					}
					// When the quest can't be simmed, the completed and total quests for its
					// league at this difficulty are counted, and progress is shown only if at
					// least one quest is complete.
					LeagueData league = findDialogueFightCardLinkData.GetQuest().League;
					int difficulty = findDialogueFightCardLinkData.GetDifficulty();
					int questTotalCount;
					int compQuestsCount;
					Singleton<PlayerInfoScript>.Instance.SaveData.PVEProgressionData.LeagueQuestCompRate(difficulty, league, out questTotalCount, out compQuestsCount, true);
					if (compQuestsCount > 0)
					{
						if (SimEventNotReadyGroup != null)
						{
							SimEventNotReadyGroup.SetActive(true);
						}
						if (StarCountText != null)
						{
							// For example, 4 completed quests out of 10 shows "4/10".
							StarCountText.text = $"{compQuestsCount}/{questTotalCount}";
						}
						int simCount = Singleton<PlayerInfoScript>.Instance.SaveData.PVEProgressionData.GetSimCount(league, difficulty);
						if (AvailableSimCountText != null)
						{
							// The localized text's "<Count>" placeholder is replaced with the sim
							// count, and a count of zero leaves the text empty.
							AvailableSimCountText.text = ((simCount > 0) ? LORNETIALocalization.Get("!!SIM_COUNT_SHORT").Replace("<Count>", simCount.ToString()) : string.Empty);
						}
					}
					else if (SimEventNotReadyGroup != null)
					{
						SimEventNotReadyGroup.SetActive(false);
					}
				}
			}
		}
	}

	public void OnClickGo()
	{
		// Only the wrestler hiding waits for the hub's outro to finish. The item finder screen
		// closes and OnTapGo runs right away.
		RosterSuperstarHubController rosterSuperstarHubController = Singleton<UIManager>.Instance.TryGetScreen<RosterSuperstarHubController>();
		if (rosterSuperstarHubController != null)
		{
			rosterSuperstarHubController.OutroTween.PlayWithCallback(delegate
			{
				Singleton<FrontEndWrestlerController>.Instance.HideWrestlerInSSHub();
			}, true);
		}
		Singleton<UIManager>.Instance.TryGetScreen<FindItemController>()?.CloseScreen();
		Data.OnTapGo();
	}

	public void OnClickSim()
	{
		// Assumes a PVE link, since UpdateSimButton only shows the sim button for unlocked PVE
		// links.
		FindDialoguePVELinkData findDialoguePVELinkData = (FindDialoguePVELinkData)Data;
		LootInfoController.CreateLootInfoPopup(findDialoguePVELinkData.GetQuest(), LootInfoMode.SIM_AVAILABLE, findDialoguePVELinkData.GetDifficulty(), findDialoguePVELinkData.GetItem());
	}

	public void ConfigureMinWidth(float newWidth)
	{
		// Has no effect if the tile has no LayoutElement.
		LayoutElement component = GetComponent<LayoutElement>();
		if (component != null)
		{
			component.minWidth = newWidth;
		}
	}

	public void Update()
	{
	}
}
