using System;
using UnityEngine;

namespace MisaFen
{
	/// <summary>
	/// Which of the game's scenes is open, the moves between them, and where the front end returns
	/// to after a battle.
	/// </summary>
	public class SceneFlowManager : LORNETIASingleton<SceneFlowManager>
	{
		public enum Scene
		{
			StartUp,
			FrontEnd,
			Battle
		}

		public enum ReturnLocation
		{
			NotSet,
			MainMenu,
			FightMenu,
			FightCardHub,
			FactionFeud,
			FactionFeudPrep,
			Pvp,
			PvpPreMatch,
			Roster
		}

		Scene mCurrentScene = Scene.StartUp;
		Scene mPreviousScene = Scene.StartUp;
		ReturnLocation mReturnLocation = ReturnLocation.NotSet;
		ReturnLocation mDeepLinkJumpLocation = ReturnLocation.NotSet;

		public Scene GetCurrentScene()
		{
			return mCurrentScene;
		}

		public Scene GetPreviousScene()
		{
			return mPreviousScene;
		}

		public string GetNameFromScene(Scene scene)
		{
			return scene.ToString();
		}

		public bool InBattleScene()
		{
			return mCurrentScene == Scene.Battle;
		}

		public bool InFrontEnd()
		{
			return mCurrentScene == Scene.FrontEnd;
		}

		public void SetReturnLocation(ReturnLocation location)
		{
			mReturnLocation = location;
		}

		public ReturnLocation GetReturnLocation()
		{
			return mReturnLocation;
		}

		public void SetDeepLinkJumpLocation(ReturnLocation location)
		{
			mDeepLinkJumpLocation = location;
		}

		public ReturnLocation GetDeepLinkJumpLocation()
		{
			return mDeepLinkJumpLocation;
		}

		public void LoadFrontEndScene()
		{
			LoadScene(Scene.FrontEnd);
		}

		/// <summary>
		/// The flags say whether the battle is a replay and whether it skips its intro; the battle
		/// scene reads them from the state data, so the scene load is the same.
		/// </summary>
		public void LoadBattleScene(bool isReplay = false, bool skipIntro = false)
		{
			LoadScene(Scene.Battle);
		}

		// The loading scene comes first: its LoadingScreenController reads the current scene from
		// here and loads it.
		void LoadScene(Scene scene)
		{
			mPreviousScene = mCurrentScene;
			mCurrentScene = scene;
			LORNETIASingleton<LORNETIASceneManager>.Instance.LoadLevel(LoadingSceneName);
		}

		public const string LoadingSceneName = "Loading";
	}
}
