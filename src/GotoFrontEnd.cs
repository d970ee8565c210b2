/*
 * Takes the player back to the front-end scene and then deep-links into the menu named by a return
 * location. To creates one persistent host object and runs DoToUIScreen on it. The coroutine fades
 * to black, asks SceneFlowManager to load the front end and locks the loading screen so it cannot
 * finish. It then waits for the main menu, starts the deep-link jump that matches the location,
 * and waits for the jump to end. Last, it unlocks the loading screen and destroys its own object.
 */
using UnityEngine;
using System.Collections;

public class GotoFrontEnd : MonoBehaviour {
	/// <summary>
	/// Upper bound, in seconds, on how long DoToUIScreen waits for the main menu to report
	/// isPopulated before jumping anyway.
	/// </summary>
	public const float populatedWaitDelay = 3;

	/// <summary>
	/// Only To sets this. Once the host is destroyed, Unity's overloaded null check treats it as
	/// null again, so a later call can start a new run.
	/// </summary>
	static GotoFrontEnd mInstance;

	public static void To( MisaFen.SceneFlowManager.ReturnLocation returnLoc )	{
		// A call made while a run is in progress is ignored, along with its returnLoc.
		if( mInstance == null ){
			GameObject go;
			go = new GameObject( "_GotoFrontEnd" );
			mInstance = go.AddComponent<GotoFrontEnd>();
			
			mInstance.StartCoroutine( mInstance.DoToUIScreen( returnLoc ) );
		}
	}
	
	void Awake(){
		// The coroutine has to survive the front-end scene load that it triggers itself, so the
		// host is kept across scene changes.
		DontDestroyOnLoad(gameObject);
	}
	
	IEnumerator DoToUIScreen( MisaFen.SceneFlowManager.ReturnLocation returnLoc ){ 
		//Fade Out, and destroy self.
		bool isFading = true;
		// The fade's completion delegate clears isFading, and the loop below polls that flag once
		// per frame.
		MisaFen.Singleton<ScreenFadeController>.Instance.ShowBlackFade( delegate() { isFading = false; } , false );
		while( isFading == true ){
			yield return null;
		}

		//Load the front end scene.
		MisaFen.LORNETIASingleton<MisaFen.SceneFlowManager>.Instance.LoadFrontEndScene( );
		//Then Fixedly waits to Loading Scene ready & lock.
		while( MisaFen.Singleton<LoadingScreenController>.HasInstance == false ){
			yield return null;
		}
		// The lock makes LoadingScreenController's display coroutine wait before it finishes the
		// front-end load, until the lock is released after the jump.
		MisaFen.Singleton<LoadingScreenController>.Instance.SetLock(true);

		//Then Fixedly waits MainMenuController been Populated.
		while( MisaFen.Singleton<MainMenuController>.HasInstance == false ){
			yield return null;
		}
		float _t = 0;
		// Time.deltaTime adds up once per frame, so at 60 fps this loop gives up after about 180
		// frames even if the menu never populates.
		while( MisaFen.Singleton<MainMenuController>.Instance.isPopulated == false && _t < populatedWaitDelay ){
			_t += Time.deltaTime;
			yield return null;
		}

		// The league is handed to DeepLinkManager here, before the second switch starts the jump.
		switch( returnLoc )
		{
		case MisaFen.SceneFlowManager.ReturnLocation.FightMenu:
		{
			QuestData latestQuest = MisaFen.Singleton<PlayerInfoScript>.Instance.StateData.CurrentActiveQuest;
			if( latestQuest != null )		
			{
				MisaFen.Singleton<DeepLinkManager>.Instance.SetLeagueToOpen( latestQuest.League );
			}
			break;
		}
		default:
			break;
		}

		switch( returnLoc )
		{
		case MisaFen.SceneFlowManager.ReturnLocation.FightMenu:
		{
			MisaFen.LORNETIASingleton<MisaFen.SceneFlowManager>.Instance.SetDeepLinkJumpLocation( MisaFen.SceneFlowManager.ReturnLocation.FightMenu );
			MisaFen.Singleton<DeepLinkManager>.Instance.StartDeepLinkJump(true);
			break;
		}
		case MisaFen.SceneFlowManager.ReturnLocation.FightCardHub:
		{
			// Like FightMenu, this case reads latestQuest.League and latestQuest.ID only when a
			// quest is active.
			QuestData latestQuest = MisaFen.Singleton<PlayerInfoScript>.Instance.StateData.CurrentActiveQuest;
			if( latestQuest != null )
			{
				// A quest with no league passes an empty league ID.
				MisaFen.Singleton<DeepLinkManager>.Instance.JumpToPvELeague( latestQuest.League == null? string.Empty : latestQuest.League.ID, latestQuest.ID, latestQuest.Difficulty, false );
			}
			MisaFen.LORNETIASingleton<MisaFen.SceneFlowManager>.Instance.SetDeepLinkJumpLocation( MisaFen.SceneFlowManager.ReturnLocation.FightCardHub );
			MisaFen.Singleton<DeepLinkManager>.Instance.StartDeepLinkJump(true);
			break;
		}
		case MisaFen.SceneFlowManager.ReturnLocation.FactionFeud:
		{
			MisaFen.LORNETIASingleton<MisaFen.SceneFlowManager>.Instance.SetDeepLinkJumpLocation( MisaFen.SceneFlowManager.ReturnLocation.FactionFeud );
			MisaFen.Singleton<DeepLinkManager>.Instance.StartDeepLinkJump(true);
			break;
		}
		case MisaFen.SceneFlowManager.ReturnLocation.FactionFeudPrep:
		{
			MisaFen.LORNETIASingleton<MisaFen.SceneFlowManager>.Instance.SetDeepLinkJumpLocation( MisaFen.SceneFlowManager.ReturnLocation.FactionFeudPrep );
			MisaFen.Singleton<DeepLinkManager>.Instance.StartDeepLinkJump(true);
			break;
		}
		case MisaFen.SceneFlowManager.ReturnLocation.Pvp:
		{
			MisaFen.Singleton<DeepLinkManager>.Instance.JumpToPvPTournament();
			MisaFen.Singleton<DeepLinkManager>.Instance.StartDeepLinkJump(true);
			break;
		}
		case MisaFen.SceneFlowManager.ReturnLocation.PvpPreMatch:
		{
			MisaFen.Singleton<DeepLinkManager>.Instance.JumpToPvPTournament();
			MisaFen.LORNETIASingleton<MisaFen.SceneFlowManager>.Instance.SetDeepLinkJumpLocation( MisaFen.SceneFlowManager.ReturnLocation.PvpPreMatch );
			MisaFen.Singleton<DeepLinkManager>.Instance.StartDeepLinkJump(true);
			break;
		}
		}

		while( MisaFen.Singleton<DeepLinkManager>.Instance.JumpActive == true )
		{
			yield return null;
		}
		
		// The HasInstance check means SetLock is called only when a loading screen still exists.
		if( MisaFen.Singleton<LoadingScreenController>.HasInstance == true )
		{
			MisaFen.Singleton<LoadingScreenController>.Instance.SetLock(false);
		}

		//self destroy
		Destroy(gameObject);
	}
}
