/*
 * Fills one player's deploy tile: the portrait goes on every assigned image, the health fill shows
 * HP over max HP, and state tweens play for deployed or eliminated players. ShowSelected plays the
 * select or deselect tween on request.
 */
using UnityEngine;
using UnityEngine.UI;
using MisaFen;

public class DeployCharScript : MonoBehaviour
{
	public Image[] charPortraits;
	
	public Image healthFill;
	
	public UITweenController eliminatedStateTween;
	public UITweenController activeStateTween;
	
	public UITweenController selectTween;
	public UITweenController deselectTween;
	
	public PlayerState player { get; private set; }

	public bool isDeployed { get; private set; }

	
	//---------------------------------------------
    public void Populate(PlayerState playerState, bool isDeployed)
	{
		this.player = playerState;
		this.isDeployed = isDeployed;
		
		Sprite charPortrait = Singleton<SharedSpritesHolder>.Instance.GetWrestlerPortrait(player.Wrestler);
		foreach(Image image in charPortraits)
		{
			if (image != null)
				image.sprite = charPortrait;
		}
		
		
		// HP and MaxHP are each cast to int before the float division, so their fractional parts
		// are dropped.
		float healthPercentage = (float)(int)player.HP/(float)(int)player.MaxHP;
		
		if (healthFill != null)
			healthFill.fillAmount = healthPercentage;
		
		// The two checks are independent, so a player who is both deployed and eliminated plays
		// both tweens, in that order.
		if (isDeployed && activeStateTween != null)
			activeStateTween.Play();
		
		if (player.Eliminated && eliminatedStateTween != null)
			eliminatedStateTween.Play();		
	}
	
	public void ShowSelected(bool isSelected = true)
	{
		if (isSelected)
		{
			if (selectTween!=null) 
				selectTween.Play();
		}
		else
		{
			if (deselectTween!=null) 
				deselectTween.Play();
		}			
	}
	
	//------------------------------------------
	#region Callback thunks
	//------------------------------------------
	public void OnClickThis()
	{
	}
	#endregion	// Callback thunks

}
