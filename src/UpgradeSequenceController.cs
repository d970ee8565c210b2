/*
 * A screen that plays the gear upgrade animation for up to six currencies passed in ScreenInfo,
 * then closes itself. PushRoutine gathers CURRENCY_ID_1 to CURRENCY_ID_6 into currencyIDs, starts
 * the sequence coroutine and then runs the base push. The coroutine spawns one gear tile for each
 * slot and staggers their jumps toward destinationTarget. It then plays the arrows and a level-up
 * banner, and plays the superstar hub's return tween before closing.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class UpgradeSequenceController : UIScreen
{
	public const string prefabName = "frontEnd_upgradeSequence";

	[SerializeField] private GameObject GearTilePrefab;
	[SerializeField] private GameObject[] GearTileSlots; //tiles that get added.

	[SerializeField] private GameObject BannerAttachRoot; //banner attach

	[SerializeField] private GameObject destinationTarget;

	[SerializeField] private UITweenController UpgradeArrowsTween;

	private List<string> currencyIDs;

	private void Start()
	{}

	public override void Setup()
	{}

	public override IEnumerator PushRoutine(ScreenInfo info)
	{
		if (info != null)
		{
			string idOne = info.TryGet<string>("CURRENCY_ID_1");
			string idTwo = info.TryGet<string>("CURRENCY_ID_2");
			string idThree = info.TryGet<string>("CURRENCY_ID_3");
			string idFour = info.TryGet<string>("CURRENCY_ID_4");
			string idFive = info.TryGet<string>("CURRENCY_ID_5");
			string idSix = info.TryGet<string>("CURRENCY_ID_6");

			// The list is rebuilt on every push. A null info keeps the previous list, which is
			// still null on the first push.
			this.currencyIDs = new List<string>();
			this.currencyIDs.Add(idOne);
			this.currencyIDs.Add(idTwo);
			this.currencyIDs.Add(idThree);
			this.currencyIDs.Add(idFour);
			this.currencyIDs.Add(idFive);
			this.currencyIDs.Add(idSix);
		}
	
		this.StartGearSequence();
	
		yield return base.PushRoutine(info);
	}

	public void StartGearSequence()
	{
		StartCoroutine(this.UpgradeGearSequence());
	}

	private IEnumerator UpgradeGearSequence()
	{
		List<UpgradeSequence_GearTile> gearScripts = new List<UpgradeSequence_GearTile>();
		
		// There must be at least as many currency IDs as slots, because slot i reads
		// currencyIDs[i].
		for (int i = 0; i < this.GearTileSlots.Length; i++)
		{
			GameObject gameObject = this.GearTileSlots[i].InstantiateAsChild(this.GearTilePrefab);
			gameObject.transform.localPosition = Vector3.zero;
			gearScripts.Add(gameObject.GetComponent<UpgradeSequence_GearTile>());
			
			bool isRightSide = true;
			// Slots 0 to 2 are treated as the left side and later slots as the right side.
			if (i == 0 || i == 1 || i == 2) isRightSide = false;
			gearScripts[i].Populate(this.currencyIDs[i], isRightSide);
		}

		//jump tiles into position
		for (int i = 0; i < gearScripts.Count; i++)
		{
			gearScripts[i].PlayTriggerTween(this.destinationTarget);
			// Tiles start 0.15 s apart. With six slots the last one starts 0.75 s after the first.
			yield return new WaitForSeconds(0.15f);
		}

		yield return new WaitForSeconds(1f);

		this.UpgradeArrowsTween.Play();
		yield return new WaitForSeconds(0.5f);

		BannerController.CreateAndShowBanner(BannerAttachRoot, "!!LOC_GEARLEVELUP", 2f);
		yield return new WaitForSeconds(2.5f);

		// The hub screen has to be open already, because its tween is played straight away with no
		// null check.
		RosterSuperstarHubController hub = MisaFen.Singleton<UIManager>.Instance.GetScreen<RosterSuperstarHubController>();
		hub.ShowFromUpgradeSeq.Play();

		this.CloseScreen();
	}
}
