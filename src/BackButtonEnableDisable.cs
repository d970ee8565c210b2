/*
 * Keeps a callback registered with BackButtonManager while this component is enabled and removes
 * it when disabled, passing each back press on to subscribers of onBackButton.
 */
using System;
using MisaFen;
using UnityEngine;

public class BackButtonEnableDisable : MonoBehaviour
{
    public event Action onBackButton;

    private void OnEnable()
    {
        RegisterBackButton(true);
    }

    private void OnDisable()
    {
        // Unregisters only when a manager instance exists; OnEnable makes no such check.
        if (Singleton<BackButtonManager>.HasInstance)
            RegisterBackButton(false);
    }

    private void RegisterBackButton(bool yes)
    {
        if (yes)
            Singleton<BackButtonManager>.Instance.AddBackCall(OnBackButtonCallback);
        else
            Singleton<BackButtonManager>.Instance.RemoveBackCall(OnBackButtonCallback);
    }

    private void OnBackButtonCallback()
    {
        // With no subscribers the press still reaches this callback and nothing happens.
        if (onBackButton != null)
            onBackButton();
    }
}
