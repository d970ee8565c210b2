/*
 * A single gear tile in the upgrade sequence. Populate builds an item tile for a currency and
 * reveals it with a left or right show tween. PlayTriggerTween moves the tile's own target marker
 * to the given object's position and then plays the trigger tween.
 */
using UnityEngine;

public class UpgradeSequence_GearTile : MonoBehaviour
{
	[SerializeField] private CanvasGroup alphaRoot;
	[SerializeField] private GameObject itemRoot;

	[SerializeField] private UITweenController ShowTweenLeft;
	[SerializeField] private UITweenController ShowTweenRight;
	[SerializeField] private UITweenController TriggerTween;

	[SerializeField] private GameObject startTarget;
	[SerializeField] private GameObject destinationTarget;

	private void Start()
	{}

	public void Populate(string currency_id, bool isRightSide)
	{
		ItemTileScript itemTile = ItemTileScript.CreateItemTile(this.itemRoot.transform);
					
		CurrencyData data = CurrencyDataManager.Instance.GetData(currency_id, true);
		// An unknown currency still gets an item tile, but the tile is left unpopulated and the
		// alpha and show tweens are not touched.
		if (data != null)
		{
			RewardEntry reward = new RewardEntry(currency_id, 1);

			itemTile.Populate(reward, ItemNumberOrientation.None, -1, null, null);
			
			this.alphaRoot.alpha = 1f;
			
			if (isRightSide) this.ShowTweenRight.Play();
			else this.ShowTweenLeft.Play();
		}
	}

	public void PlayTriggerTween(GameObject destinationTarget)
	{
		// Copies the position into the serialized field's object, which the parameter shadows,
		// before the trigger tween plays.
		this.destinationTarget.transform.position = destinationTarget.transform.position;
		TriggerTween.Play();
	}
}
