using UnityEngine;
using UnityEngine.UI;
using TMPro;
using System.Collections;
using System.Collections.Generic;
using MisaFen;
using JsonFx.Json;
using Multiplayer;

/// <summary>
/// Tile for RBE-Events list. Click the tile will jump to ShowRBEEventDetail.
/// </summary>
public class RBEEventListTileScript : MonoBehaviour 
{
	public Image			eventIconImage;		// Icon for the event.
	public Image			EventBannerImage;	// Banner for the event for event hub sprite
	public LORNETIATextMeshProUGUI eventNameText;	// Event Name
	public LORNETIATextMeshProUGUI eventRankText;	// Player's current rank
	public LORNETIATextMeshProUGUI eventScoreText;	// Player's current score 
	public LORNETIATextMeshProUGUI timerText;		// Count down timer string showing event's time left
	public GameObject		factionIcon;		// if the event is a faction's one. show this icon
	public StackBubbleSpawner stackSpawner;		// A little stacking spawner shows the number of coins/tickets player have.
	public AudioClip 		clickSound;			// Click a tile leads to detail screen. together with a sound.

	RBEEventData			mEvent = null;
	Coroutine 				timerCo = null;
	//=========================================================================

	public string EventID
	{
		get{ return mEvent.ID; }
	}


	//=========================================================================
	/// <summary>
	/// Populates the Tile with given data.
	/// </summary>
	/// <param name="data">Data.</param>
	public void Populate(RBEEventData data = null)
	{
		if( data != null)
		{
			// A null argument keeps the previous event, so Populate(null) refreshes the tile in
			// place.
			mEvent = data;
		}

		if(mEvent != null)
		{

			eventNameText.text = LORNETIALocalization.Get( mEvent.EventName );

			RBEUser playerRbe = Singleton<RBEManager>.Instance.GetRBEUser( mEvent.ID );
			// A dash marks events where the player has no RBEUser yet.
			eventScoreText.text = playerRbe == null ? "-" : playerRbe.Score.ToString();

			if( playerRbe != null )
			{
				// A rank of zero or less is shown as unranked.
				eventRankText.text = ( playerRbe.Rank <= 0 ? LORNETIALocalization.Get( "!!PVP_UNRANKED" ) : LORNETIALocalization.Get( "!!RANK" ) + " " + playerRbe.Rank.ToString() );
			}
			else
			{
				eventRankText.text = LORNETIALocalization.Get( "!!PVP_UNRANKED" );
			}

			factionIcon.gameObject.SetActive( mEvent.EventType == RBEEventType.Faction );

			var stackCount = Singleton<RBEManager>.Instance.GetRBEStackCountForEvent(mEvent.ID);
			// A count of -1 shows a "!" badge instead of a number; other non-positive counts set
			// the badge to zero.
			if( stackCount > 0 || stackCount == -1 )
			{
				stackSpawner.gameObject.SetActive(true);

				if ( stackCount == -1 )
				{
					stackSpawner.SetCountString("!", false);
				}
				else
				{
					stackSpawner.SetCount(stackCount, false);
				}
			}
			else
			{
				stackSpawner.SetCount(0, false);
			}

			LORNETIAResourceManager.Instance.LoadOnDemandLooseTextureToImage( mEvent.EventIcon, eventIconImage );

			//--- Rerfresh Event Banner If have
			if (EventBannerImage != null && !string.IsNullOrEmpty(mEvent.EventHubBannerTexture))
			{
				LORNETIAResourceManager.Instance.LoadOnDemandLooseTextureToImage(mEvent.EventHubBannerTexture, EventBannerImage);
			}
		}
	}



	void Start()
	{
		// The timer starts in Start, so mEvent must be set before the first frame; if it is still
		// null then, the loop exits at once and never restarts.
		timerCo = StartCoroutine( UpdateEventTimer() );
	}

	//=========================================================================
	/// <summary>
	/// Count down tiemr.
	/// </summary>
	/// <returns>The event timer.</returns>
	
    public IEnumerator UpdateEventTimer()
	{
		while( mEvent != null ) 
		{
			int eventSecondLeft = DataManager<RBEEventDataManager,RBEEventData>.Instance.SecondsUntilEventEnd(mEvent);

			// Zero or negative seconds left shows the ended text instead of a countdown.
			string timeString = eventSecondLeft <= 0? LORNETIALocalization.Get("!!ENDED"): PlayerInfoScript.BuildSeasonDaysString( eventSecondLeft );

			timerText.text = timeString;
			// The countdown text is refreshed once per second.
			yield return new WaitForSeconds(1);
		}

	}

	public void OnDestroy()
	{
		if( timerCo != null )
		{
			StopCoroutine(timerCo);
		}
	}

	//=========================================================================
	/// <summary>
	/// When the tile is clicked, jump to the event detail screen so player can earn rewards.
	/// </summary>
	public void OnClickEventTile()
	{
		// EventID reads mEvent.ID, so the tile must be populated before it can be clicked.
		var op = Multiplayer.Multiplayer.GetRulesBasedEventProgress( Singleton<SessionManager>.Instance.theSession, EventID, OnClickRBECallback);

		Singleton<ICMultiplayer>.Instance.BlockTillMessage( 3401, null, op );
		op.Execute();

		LORNETIASoundPlayer.Instance.PlayOneShot(clickSound);
	}

	private void OnClickRBECallback(bool success, Dictionary<string, object> dict)
	{
		var info = new UIScreen.ScreenInfo();
        
		info.Add("MenuType", MenuType.RBEEvent_Detail);
		// mEvent is read when the callback runs, not when the tile was clicked.
		info.Add("event", mEvent);

		Singleton<UIManager>.Instance.QueuePush( 
			UIPrefabs.GetPrefab<UIScreen>( "frontEnd_rbe_event_details" ), info );
	}


}
