using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.EventSystems;
using TMPro;
using MisaFen;

/// <summary>
/// Controller for RBE Event list screen. List all the events player has progress in.
/// </summary>
public class RBEEventListController : PopupContentScreen 
{
	public const string prefabName = "frontEnd_rbe_event_list";

	public Image	brandingImage;			// Dynamic branding image - current rbe-event's branding icon
	public GameObject scrollListContent;	// ListItems will be added under this Content object
	public GameObject scrollListTilePrefab;	// Tile's prefab

	List<RBEEventListTileScript> mTiles = new List<RBEEventListTileScript>() ;

    //=========================================================================
    public override void Setup()
    {
		//--- Branding iamge resource
		string brandingLogoPath = DataManager<ODLMiscDataManager,ODLMiscData>.Instance.GetODLPath( "RBE_Logo" );
		LORNETIAResourceManager.Instance.LoadOnDemandLooseTextureToImage(brandingLogoPath, brandingImage);

		base.Setup();
		SetTitle("!!RBE_EVENT_PANEL_TITLE");
    }

	//=========================================================================
	/// <summary>
	/// Pushing UIScreen routine. Populate every time the screen is pushing.
	/// </summary>
	/// <param name="info">Info.</param>
    public override IEnumerator PushRoutine(UIScreen.ScreenInfo info) 
	{
		// The list is rebuilt on every push, so it shows fresh server progress each time the
		// screen opens.
		RefreshDataAndPopulate();

	    yield return base.PushRoutine(info);
    }

	/// <summary>
	/// Gets server data and refresh the event list.
	/// </summary>
	public void RefreshDataAndPopulate()
	{
		// The request completes in OnGetRBEProgress, which rebuilds the tiles from
		// RBEManager.lastRBEEvents.
		var op = Multiplayer.Multiplayer.GetRulesBasedEventsProgress( Singleton<SessionManager>.Instance.theSession, OnGetRBEProgress);
		// The UI is blocked until the reply arrives, so the player cannot open the list again in
		// the meantime.
		Singleton<ICMultiplayer>.Instance.BlockTillMessage( 3401, null, op );
		op.Execute();
	}

	/// <summary>
	/// Raises the get RBE progress callback.
	/// </summary>
	/// <param name="success">If set to <c>true</c> success.</param>
	/// <param name="dict">Dict.</param>
	public void OnGetRBEProgress(bool success, Dictionary<string, object> dict)
	{
		// The list is rebuilt even when success is false, so it shows whatever events RBEManager
		// already holds.
		Populate();
	}


	/// <summary>
	/// Populates the rbe-events that player has progress in.
	/// </summary>
	public void Populate()
	{
		var events = Singleton<RBEManager>.Instance.lastRBEEvents;

		// Old tiles are destroyed before new ones are made, so repeated refreshes do not stack
		// duplicate rows.
		if (scrollListContent != null &&  scrollListContent.transform.childCount > 0 )
		{
			scrollListContent.transform.DestroyAllChildren();
			mTiles.Clear();
		}

		foreach( var _event in events )
		{
			var tileObj = scrollListContent.InstantiateAsChild( scrollListTilePrefab );
			var tileScript = tileObj.GetComponent<RBEEventListTileScript>();
			tileScript.Populate( _event );
			mTiles.Add( tileScript );
		}
	}



	/// <summary>
	/// On focus each tile is refreshed with its stored event (null keeps that event), updating
	/// score, rank and badge without another server call.
	/// </summary>
	public override void OnFocus()
	{
		foreach( var tile in mTiles )
		{
			tile.Populate( null );
		}

		base.OnFocus();
	}



	/// <summary>
	/// Returns null when no tile has the given event ID.
	/// </summary>
	public RBEEventListTileScript GetEventTile(string eventID)
	{
		var ret = mTiles.Find(m => m.EventID == eventID);

		return ret;
	}

	//=========================================================================
	/// <summary>
	/// Shows the rbe event detail.
	/// </summary>
	/// <param name="_event">Event.</param>
	
    public static void ShowRBEEventDetail(RBEEventData _event)
    {
		// The details screen is queued only from the callback, after the event's progress request
		// has finished; success is not checked.
		var op = Multiplayer.Multiplayer.GetRulesBasedEventProgress( Singleton<SessionManager>.Instance.theSession, _event.ID,  
			(bool success, Dictionary<string, object> dict) =>
			{
				var info = new UIScreen.ScreenInfo();
				info.Add("MenuType", MenuType.RBEEvent_Detail );
				info.Add("event", _event );

				Singleton<UIManager>.Instance.QueuePush( 
					UIPrefabs.GetPrefab<UIScreen>( "frontEnd_rbe_event_details" ), info );
			});

		Singleton<ICMultiplayer>.Instance.BlockTillMessage( 3401, null, op );
		op.Execute();

    }
}
