/*
 * Shows one row of an event leaderboard: rank, score and names, colored by whether the row is the
 * player's. Individual events show the player name. Other event types show the alliance name,
 * level, member count and logo. RefreshOverlay runs last and sets the self/other groups and the
 * alternating background. A click opens the contextual menu for the row's user and alliance.
 */
using UnityEngine;
using UnityEngine.UI;
using MisaFen;
using UnityEngine.EventSystems;
using TMPro;

public class RBELeaderboardTileScript : MonoBehaviour 
{
	public LORNETIATextMeshProUGUI scoreText;	// Score number
	public LORNETIATextMeshProUGUI rankText;		// Rank number
	public LORNETIATextMeshProUGUI primaryNameText;	// First line of name.
	public LORNETIATextMeshProUGUI secondayNameText;	// Second line of the name.
	public GameObject 		MySelfGroup;		// The single tile of Player's own tile
	public GameObject		NotSelfGroup;		// Other's tile
	public Color 			highlightTextColor;	// Highlighting text color.
	public Color 			greenishTextColor;	// Normal text color
	public Image 			TileBGImage;		// Alternating tile bg image. static
	public Image			factionIcon;		// Faction icon image.

	RBEEventData			mEvent;
	RBEEntry				mEntry;
	bool					mIsMe				= false;

	/// <summary>
	/// Populates Player's standing entry.
	/// </summary>
	/// <param name="ev">Rule-based event.</param>
	/// <param name="entry">Player entry.</param>
	/// <param name="myself">If set to <c>true</c> myself.</param>
	public void Populate( RBEEventData ev, RBEEntry entry, bool myself  )
	{
		mEvent = ev;
		mEntry = entry;
		mIsMe = myself;

		rankText.text = entry.Rank.ToString();
		rankText.color = myself? highlightTextColor: greenishTextColor;

		scoreText.text = entry.Score.ToString();
		scoreText.color = myself? highlightTextColor: greenishTextColor;

		// The alliance name goes on the second line only when it is non-empty. For non-individual
		// events, this line is rewritten below with level and members.
		if( mEntry.AllianceName != null && !string.IsNullOrEmpty( mEntry.AllianceName ) )
		{
			secondayNameText.gameObject.SetActive(true);
			secondayNameText.text = mEntry.AllianceName;
		}
		else
		{
			secondayNameText.gameObject.SetActive(false);
		}

		primaryNameText.color = myself ? Color.white : highlightTextColor;

		if( mEvent.EventType == RBEEventType.Individual )
		{

			// When the name equals the user ID, a localized default name is shown instead of the
			// raw ID.
			primaryNameText.text = mEntry.UserName == mEntry.UserId? LORNETIALocalization.Get("!!RBE_LEADERBOARD_PLAYER_NAME_DEFAULT"): mEntry.UserName;

			factionIcon.gameObject.SetActive(false);
		}
		else
		{
			bool isSelfAlliance = false;

			if( primaryNameText != null )
				primaryNameText.gameObject.SetActive( !string.IsNullOrEmpty( mEntry.AllianceName ) );
			
			// The primary line is hidden when there is no alliance name. isSelfAlliance is set
			// only when the row's alliance ID equals the player's alliance ID.
			if ( !string.IsNullOrEmpty( mEntry.AllianceName ) )
			{	
				if( primaryNameText != null )
					primaryNameText.text = mEntry.AllianceName;
				if( mEntry.AllianceID == Singleton<AllianceManager>.Instance.PlayerAlliance.ID )
					isSelfAlliance = true;
			}
				
			if( secondayNameText != null )
				secondayNameText.text = LORNETIALocalization.Get("!!LV") + " " + mEntry.AllianceLevel.ToString () + " / " + string.Format( LORNETIALocalization.Get( "!!ALLIANCE_NUM_MEMBERS" ), mEntry.AllianceMembers, mEntry.AllianceMaxCount );

			factionIcon.gameObject.SetActive(true);

			// The sprite comes from the logo data manager when a symbol exists. If the image still
			// has no sprite, the logo is loaded from ODL into it.
			if( mEntry.AllianceSymbol != null )
			{
				factionIcon.sprite = DataManager<AllianceLogoDataManager, AllianceLogoData>.Instance.GetSprite( mEntry.AllianceSymbol );
			}

			if (factionIcon.sprite == null)
			{
				DataManager<AllianceLogoDataManager, AllianceLogoData>.Instance.LoadLogoIconFromODL( mEntry.AllianceSymbol, factionIcon );
			}


			// RefreshOverlay, called after this, sets MySelfGroup again from mIsMe. The final
			// state therefore follows the myself flag.
			MySelfGroup.SetActive( isSelfAlliance );
		}

		RefreshOverlay();
	}


	private void RefreshOverlay()
	{
		MySelfGroup.SetActive( mIsMe );

		NotSelfGroup.SetActive(!mIsMe);

		if( TileBGImage )
		{
			// The background is shown only on even ranks, so rank 2 shows it and rank 3 hides it,
			// giving alternating rows.
			TileBGImage.gameObject.SetActive( mEntry.Rank % 2 == 0);
		}

	}


	public void OnClick()
	{
		PlayerContextualMenu.Show( this.gameObject, mEntry.UserId, mEntry.AllianceID );
	}


}
