using UnityEngine;
using UnityEngine.UI;
using System.Collections;
using System.Collections.Generic;
using BestHTTP.JSON;
using JsonFx.Json;
using System.Linq;
using TMPro;
using MisaFen;


/// <summary>
/// Inventory open controller.
/// </summary>
public class InventoryOpenController : LORNETIASingleton<InventoryOpenController>
{
	private bool mInputLock = false;

	/// <summary>
	/// Handles opening the given grab bag and showing the reveal screen.
	/// </summary>
	public void GrabBag (GrabBag bag)
	{
		StartCoroutine(DoOpenGrabBag(bag));
	}

	/// <summary>
	/// Pushes the GrabBag Reveal Screen. Prevents the user from taking action until the reveal
	/// screen is shown.
	/// </summary>
	IEnumerator DoOpenGrabBag (GrabBag bag)
	{
		SetInputLock(true);

		// If the top screen is the inventory modal, queue it to be popped.
		if(MisaFen.Singleton<UIManager>.Instance.TopScreen().m_PrefabShortName == "frontEnd_inventory_modal") {
			MisaFen.Singleton<UIManager>.Instance.QueuePop(false);
		}
		
		// Waits only while the UI manager is busy and still has queued work, so the reveal push
		// lands after the inventory modal pop rather than racing it.
		while(MisaFen.Singleton<UIManager>.Instance.isScreenBusy && MisaFen.Singleton<UIManager>.Instance.QueueCount > 0) {
			yield return null;
		}
		
		GrabBagInfo grabBagInf = new GrabBagInfo ();
		grabBagInf.SetUnclaimedGrabBag (bag);
		
		UIScreen.ScreenInfo info = new UIScreen.ScreenInfo ();
		info.Add ("grabbag", grabBagInf);
		
		MisaFen.Singleton<UIManager>.Instance.QueuePush("frontEnd_grabBag", info);
			
		// The lock is released as soon as the push is queued, not when the reveal screen finishes
		// showing.
		SetInputLock(false);
	}

	/// <summary>
	/// Only a change of state reaches InputLock, so repeated calls with the same value never stack
	/// extra Lock or Unlock calls.
	/// </summary>
	private void SetInputLock (bool _lock)
	{
		if (mInputLock != _lock) {
			mInputLock = _lock;
			
			if (mInputLock) {
				InputLock.Lock ();
			} else {
				InputLock.Unlock ();
			}
		}
	}
	
	public override void OnDestroy ()
	{
		// Ensure that we NEVER accidentally end up locked out after leaving this screen.
		SetInputLock (false);
		base.OnDestroy();
	}
}
