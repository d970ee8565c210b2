using UnityEngine;
using UnityEngine.UI;

public class StoreAdTile : StoreTile
{
    protected CanvasGroup canvasGroup;
    protected Button button;

    /// <summary>
    /// This method gets called when the button on the addtile is clicked.
    /// </summary>
    public virtual void TileClicked()
    {
        
    }

    public override void Setup(OnProcess process, int idx)
    {
        base.Setup(process, idx);

        //get the button and setup the callback method
        button = gameObject.GetComponent(typeof(Button)) as Button;
        if (button != null)
        {
            // A listener is added on every Setup call, so calling Setup twice on one tile makes a
            // click run TileClicked twice.
            button.onClick.AddListener(() => { this.TileClicked(); });
        }

        canvasGroup = gameObject.GetComponent(typeof(CanvasGroup)) as CanvasGroup;
    }

    /// <summary>
    /// Tells the implementation that the tile is now enabled.
    /// </summary>
    public virtual void OnEnable()
    {
    }

    /// <summary>
    /// Tells the implementation that the tile is now disabled.
    /// </summary>
    public virtual void OnDisable()
    {
    }

    /// <summary>
    /// Enables or disables the button
    /// </summary>
    /// <param name="b"></param>
    public void EnableButton(bool b)
    {
        if (button != null)
        {
            button.interactable = b;
        }

        if (canvasGroup != null)
        {
            // Half alpha greys out the whole tile while disabled, in addition to making the button
            // non-interactable.
            canvasGroup.alpha = b ? 1.0f : 0.5f;
        }
    }
}
