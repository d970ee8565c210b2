/*
 * Shows a single status tile in one of two modes: a specific effect's icon, or a "+N" overage
 * count as text. Either Populate switches the mode and can play the show tween.
 * PlayVisibilityTween(false) plays the matching hide tween and destroys the tile when it finishes.
 */
using UnityEngine;
using UnityEngine.UI;
using MisaFen;
using TMPro;

public class StatusEffectTileScript : MonoBehaviour
{
	public StatusEffectInfo statusEffect { get; private set; }
    public int overageCount { get; private set; }

    [SerializeField]
	private Image			val_StatusEffectIcon;

	[SerializeField]
	LORNETIATextMeshProUGUI val_AdditionalFX_Text;
    
    [Header("Tween Controllers")]
    public UITweenController ShowPositiveStatusTween;
    public UITweenController ShowNegativeStatusTween;
    public UITweenController HidePositiveStatusTween;
    public UITweenController HideNegativeStatusTween;

    public void Populate(StatusEffectInfo _statusEffect, bool animate = true)
	{
        // Skips the call when given the same effect object. Setting overageCount to -1 ensures
        // that a later overage Populate with any count from 0 upward is not skipped.
        if (statusEffect == _statusEffect) return;

        statusEffect = _statusEffect;
        overageCount = -1;
        val_StatusEffectIcon.enabled = true;
        val_AdditionalFX_Text.enabled = false;

        val_StatusEffectIcon.sprite = LORNETIASingleton<LORNETIAResourceManager>.Instance.LoadResource<Sprite>(statusEffect.iconPath);

        if (animate)
        {
            PlayVisibilityTween(true);
        }
    }

    public void Populate(int _overageCount = 0, bool animate = true)
    {
        if (overageCount == _overageCount) return;

        statusEffect = null;
        overageCount = _overageCount;
        val_StatusEffectIcon.enabled = false;
        val_AdditionalFX_Text.enabled = true;
        // For example, an overage of 3 shows +3.
        val_AdditionalFX_Text.text = "+" + overageCount;

        if (animate)
        {
            PlayVisibilityTween(true);
        }
    }

    public void PlayVisibilityTween(bool show)
    {
        UITweenController tween = null;

        // Overage tiles have no effect, so they use the positive tweens.
        if (statusEffect == null || statusEffect.isPositiveEffect)
        {
            tween = (show) ? ShowPositiveStatusTween : HidePositiveStatusTween;
        }
        else
        {
            tween = (show) ? ShowNegativeStatusTween : HideNegativeStatusTween;
        }

        if(tween != null)
        {
            if (show)
            {
                tween.Play();
            }
            else//if not show
            {
                tween.PlayWithCallback(OnHideTweenFinished, true);
            }
        }
        else if (show == false)
        {
            OnHideTweenFinished();
        }
    }

    void OnHideTweenFinished()
    {
        Destroy(this.gameObject);
    }
}
