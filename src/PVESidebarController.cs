/*
 * Runs the sidebar of promotional link buttons on the PVE map screen. Each push rebuilds the
 * buttons from the active map links and staggers their sparkle effects. Update then shows the
 * first sidebarLinkMaxCount buttons each frame. When more links exist than slots, a button whose
 * advert timer has expired is hidden and moved to the back of the list, so the visible set
 * rotates. The single sidebarLinkButton field backs a separate click path: OnClickSidebarLink
 * stores a reward of 1, and OnPopupClose spawns a hard-currency presentation for that amount.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using MisaFen;
using UnityEngine;
using UnityEngine.Events;

public class PVESidebarController : UIScreen
{
	public const string prefabName = "frontEnd_pve_sidebar";

	public PVESidebarController()
	{
	}

	/// <summary>
	/// Hides the single serialized link button; the map links are spawned separately as children of
	/// SidebarLinkParent.
	/// </summary>
	public override void Setup()
	{
		if (this.sidebarLinkButton.ButtonParent != null)
		{
			this.sidebarLinkButton.ButtonParent.SetActive(false);
		}
	}

	public override IEnumerator PushRoutine(UIScreen.ScreenInfo info)
	{
		this.Init();
		return base.PushRoutine(info);
	}

	/// <summary>
	/// Rebuilds the links before UpdateOffset and the intro tween, so the tween plays with the
	/// current buttons and the offset that matches the open screens.
	/// </summary>
	public void Init()
	{
		this.LoadSidebarLinkButtons();
		this.PreventTweens = true;
		this.UpdateOffset();
		if (this.IntroTween)
		{
			this.IntroTween.Play();
		}
	}

	public override IEnumerator PopRoutine()
	{
		this.PreventTweens = false;
		return base.PopRoutine();
	}

	public void Update()
	{
		this.UpdateSidebarLinks();
	}

	/// <summary>
	/// Destroys any earlier buttons, then instantiates one button per active map link. Each button
	/// starts hidden with a fresh advert timer and is revealed later by UpdateSidebarLinks. If the
	/// data manager is missing, the method returns after clearing, which leaves the sidebar empty.
	/// </summary>
	private void LoadSidebarLinkButtons()
	{
		if (this.sidebarLinkList != null)
		{
			foreach (SidebarLinkButton sidebarLinkButton in this.sidebarLinkList)
			{
				UnityEngine.Object.Destroy(sidebarLinkButton.ButtonParent);
			}
			this.sidebarLinkList.Clear();
		}
		List<SidebarLinkData> list = new List<SidebarLinkData>();
		if (DataManagerCore<SidebarLinkDataManager, SidebarLinkData>.Instance == null)
		{
			return;
		}
		list = DataManagerCore<SidebarLinkDataManager, SidebarLinkData>.Instance.GetActiveLinks(SidebarLinkLocation.Map, SidebarLinkType.All);
		if (list.Count > 0 && this.sidebarLinkButtonPrefab != null && this.SidebarLinkParent != null)
		{
			this.sidebarLinkList = new List<SidebarLinkButton>();
			for (int i = 0; i < list.Count; i++)
			{
				SidebarLinkButton sidebarLinkButton = new SidebarLinkButton();
				sidebarLinkButton = this.SidebarLinkParent.gameObject.InstantiateAsChild(this.sidebarLinkButtonPrefab).GetComponent<SidebarLinkButtonScript>().SidebarLinkBtn;
				if (sidebarLinkButton != null)
				{
					sidebarLinkButton.Populate(list[i], SidebarLinkLocation.Map);
					// Offer links open the store offer modal; any other link, including an offer
					// with no id, opens its URI.
					if (list[i].Type == SidebarLinkType.Offer && !string.IsNullOrEmpty(list[i].OfferId))
					{
						sidebarLinkButton.button.onClick.AddListener(delegate()
						{
							StoreMain.OpenOfferModal(sidebarLinkButton.GetOfferID());
						});
					}
					else
					{
						sidebarLinkButton.button.onClick.AddListener(new UnityAction(sidebarLinkButton.OpenUriLink));
					}
					sidebarLinkButton.ResetAdvertTimer();
					sidebarLinkButton.ButtonParent.SetActive(false);
					this.sidebarLinkList.Add(sidebarLinkButton);
				}
			}
			// Sparkles are staggered over the visible slots only, with a delay of (j + 1) ×
			// sidebarSparkleDelay; with the defaults 0.5 and 3 slots, they start at 0.5, 1.0 and
			// 1.5 seconds.
			for (int j = 0; j < this.sidebarLinkList.Count && j < this.sidebarLinkMaxCount; j++)
			{
				base.StartCoroutine(this.sidebarLinkList[j].ActivateSparkleWithDelay(this.sidebarSparkleDelay + (float)j * this.sidebarSparkleDelay));
			}
		}
	}

	/// <summary>
	/// Called every frame. Only the first sidebarLinkMaxCount entries are shown or rotated, then
	/// every active button is ticked.
	/// </summary>
	private void UpdateSidebarLinks()
	{
		if (this.sidebarLinkList != null && this.sidebarLinkList.Count > 0)
		{
			for (int i = 0; i < this.sidebarLinkList.Count && i < this.sidebarLinkMaxCount; i++)
			{
				// A hidden button whose timer has not expired gets its show tween, unless one is
				// already playing.
				if (!this.sidebarLinkList[i].ButtonParent.activeInHierarchy && !this.sidebarLinkList[i].advertTimerExpired)
				{
					SidebarLinkButton sidebarLinkButton = this.sidebarLinkList[i];
					if (sidebarLinkButton != null && !sidebarLinkButton.ShowButtonTween.AnyTweenPlaying())
					{
						this.sidebarLinkList[i].DoShowTween();
					}
				}
				else if (this.sidebarLinkList[i].advertTimerExpired && this.sidebarLinkList.Count > this.sidebarLinkMaxCount)
				{
					SidebarLinkButton linkButton = this.sidebarLinkList[i];
					if (linkButton != null && !linkButton.HideButtonTween.AnyTweenPlaying())
					{
						// Clearing first keeps callbacks from earlier rotations from stacking up.
						// When the tween ends, the callbacks hide the button, restart its timer
						// and move it to the end of the list, so the next link in line fills the
						// slot on a later frame.
						linkButton.HideButtonTween.OnFinished.Clear();
						linkButton.HideButtonTween.OnFinished.Add(new EventDelegate(delegate()
						{
							linkButton.ButtonParent.SetActive(false);
						}));
						linkButton.HideButtonTween.OnFinished.Add(new EventDelegate(delegate()
						{
							linkButton.ResetAdvertTimer();
						}));
						linkButton.HideButtonTween.OnFinished.Add(new EventDelegate(delegate()
						{
							this.sidebarLinkList.Remove(linkButton);
						}));
						linkButton.HideButtonTween.OnFinished.Add(new EventDelegate(delegate()
						{
							this.sidebarLinkList.Add(linkButton);
						}));
						linkButton.HideButtonTween.Play();
					}
				}
			}
			using (List<SidebarLinkButton>.Enumerator enumerator = this.sidebarLinkList.GetEnumerator())
			{
				while (enumerator.MoveNext())
				{
					SidebarLinkButton sidebarLinkButton2 = enumerator.Current;
					if (sidebarLinkButton2 != null && sidebarLinkButton2.ButtonParent.activeInHierarchy)
					{
						sidebarLinkButton2.Update();
						// A button whose data is no longer set is removed and destroyed. The loop
						// breaks at once because removing an item ends the enumerator; at most one
						// such button is dropped per frame.
						if (!sidebarLinkButton2.isDataSet)
						{
							this.sidebarLinkList.Remove(sidebarLinkButton2);
							UnityEngine.Object.Destroy(sidebarLinkButton2.ButtonParent);
							break;
						}
					}
				}
			}
		}
	}

	/// <summary>
	/// Moves the sidebar down by 28 units while a FightClubController screen is open, and back to
	/// the origin otherwise.
	/// </summary>
	public void UpdateOffset()
	{
		FightClubController fightClubController = Singleton<UIManager>.Instance.TryGetScreen<FightClubController>();
		if (fightClubController == null)
		{
			this.SidebarOffset.transform.localPosition = Vector3.zero;
		}
		else
		{
			this.SidebarOffset.transform.localPosition = new Vector3(0f, -28f, 0f);
		}
	}

	public void OnClickSidebarLink()
	{
		this.sidebarLinkButton.OpenUriLink();
		// This is the amount OnPopupClose later passes to CreateMapExpPresentation.
		this.rewardAmount = 1;
	}

	public void ResetLinkData()
	{
		if (this.sidebarLinkButton != null)
		{
			this.sidebarLinkButton.ForceDataReset();
		}
	}

	public void OnPopupClose()
	{
		this.CreateMapExpPresentation(this.rewardAmount);
	}

	/// <summary>
	/// Spawns the map experience prefab under the top menu's root node and populates it with a
	/// hard-currency reward from 0 to _amount, positioned at the hard currency target. Nothing
	/// happens if the top menu does not exist.
	/// </summary>
	public void CreateMapExpPresentation(int _amount)
	{
		TopMenuController instance = Singleton<TopMenuController>.Instance;
		if (instance != null)
		{
			Vector3 position = instance.HardCurrencyTarget.transform.position;
			GameObject gameObject = instance.MapExperience_RootNode.InstantiateAsChild(this.MapExperience_prefab);
			MapExperienceController component = gameObject.GetComponent<MapExperienceController>();
			if (component != null)
			{
				component.Populate(0f, (float)_amount, MapExperienceController.RewardType.HardCurrency, position);
			}
		}
	}

	public SidebarLinkButton sidebarLinkButton;

	public GameObject sidebarLinkButtonPrefab;

	private List<SidebarLinkButton> sidebarLinkList;

	public GameObject SidebarLinkParent;

	public GameObject SidebarOffset;

	public GameObject isOffsetDetermined;

	[SerializeField]
	private GameObject MapExperience_prefab;

	/// <summary>
	/// Number of sidebar slots that are shown at once and given a sparkle.
	/// </summary>
	public int sidebarLinkMaxCount = 3;

	public float sidebarSparkleDelay = 0.5f;

	private int rewardAmount;
}
