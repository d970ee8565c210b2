/*
 * Singleton that routes Escape presses to registered back callbacks. Update ignores input while
 * canProcess is false. Otherwise it calls only the newest callback, or, when none is registered,
 * shows a localized quit prompt whose confirm quits the application.
 */
using System.Collections.Generic;
using MisaFen;
using System;
using UnityEngine;

public class BackButtonManager : Singleton<BackButtonManager>
{
    List<Action> mBackCalls;

    /// <summary>
    /// True only when input is unlocked and loading is done, no loading screen exists, any tutorial
    /// controller reports FTUE complete with no active tutorial, and any wait indicator shows
    /// neither itself nor its dark panel.
    /// </summary>
    public bool canProcess
    {
        get
        {
            return (!InputLock.IsLocked()
            && LoadingManager.IsDoneLoading()
            && !Singleton<LoadingScreenController>.HasInstance
             && (!Singleton<TutorialController>.HasInstance || (Singleton<TutorialController>.Instance.IsFTUEComplete() && !Singleton<TutorialController>.Instance.IsAnyTutorialActive()))
             // Disable back button when there is blocking indicator
             && (!Singleton<ICWaitIndicator>.HasInstance || !(Singleton<ICWaitIndicator>.Instance.Shown || Singleton<ICWaitIndicator>.Instance.ShownDarkPanel)));
        }
    }

    public void AddBackCall(Action action)
    {
        // Duplicates are ignored, so a callback keeps its first position.
        if (!mBackCalls.Contains(action))
            mBackCalls.Add(action);
    }

    public void RemoveBackCall(Action action)
    {
        mBackCalls.Remove(action);
    }

    protected override void Awake()
    {
        base.Awake();
        mBackCalls = new List<Action>();
    }

    void Update()
    {
        if (!canProcess)
            return;

        if (Input.GetKeyDown(KeyCode.Escape))
        {
            if (mBackCalls.Count > 0)
            {
                // The last one added wins: with A then B registered, Escape calls B only, and once
                // B is removed the next press calls A.
                var lastCallback = mBackCalls[mBackCalls.Count - 1];
                lastCallback();
            }
            else
                Singleton<MisaFen.SimplePopupController>.Instance.ShowPrompt(
                    LORNETIALocalization.Get("!!QUIT_GAME_TITLE"),
                    LORNETIALocalization.Get("!!QUIT_GAME_MESSAGE"),
                    () => Application.Quit());
        }
    }
}
