/*
 * Shows one skin icon with a lock or "new" marker, and keeps the marker current by subscribing to
 * NewSkinsStackManager for the skin's data ID. Populate unsubscribes from the previous skin before
 * replacing skinVisual and then subscribes again, so a reused tile only listens to its current
 * skin. The texture load handle is kept so OnDestroy can cancel a pending load before
 * unsubscribing.
 */
using MisaFen;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

public class PosterSkinTileScript : MonoBehaviour
{
    [SerializeField]
    private Image skinImage;
    [SerializeField]
    private GameObject lockIcon;
    [SerializeField]
    private GameObject stackIcon;
    [SerializeField]
    private LORNETIATextMeshProUGUI stackLabel;

    /// <summary>
    /// Handle returned by the on-demand texture load. CancelSkinImageLoad needs it to stop that
    /// particular load.
    /// </summary>
    private int skinImageLoadId;

    public SkinVisualData skinVisual { get; private set; }

    public void Populate(WrestlerItem wrestler, SkinVisualData skinVisual)
    {
        // This has to run before skinVisual is replaced, because the unsubscribe looks up the skin
        // data through the current skinVisual.
        UnsubscribeToSkinStackChanged();
        this.skinVisual = skinVisual;
        SubscribeToSkinStackChanged();

        skinImageLoadId = LORNETIAResourceManager.Instance.LoadOnDemandLooseTextureToImage(this.skinVisual.SkinIcon, skinImage);

        // Every marker starts hidden, and the stack label is never shown again by this class. The
        // default skin keeps all of them hidden because the check below skips it.
        lockIcon.SetActive(false);
        stackIcon.SetActive(false);
        stackLabel.gameObject.SetActive(false);

        // The default skin never shows a lock or new marker
        if (wrestler.Form.SSGroup.DefaultSkinVisualID != skinVisual.ID)
        {
            // Applies the current stack state once now. Later changes arrive through the
            // subscription made above.
            UpdateSkinStack(Singleton<NewSkinsStackManager>.Instance.GetStackType(skinVisual.GetSkinDataID()));
        }
    }

    private void OnDestroy()
    {
        // During teardown the manager may already be gone; skip rather than create it.
        if (LORNETIAResourceManager.HasInstance)
            CancelSkinImageLoad();
        UnsubscribeToSkinStackChanged();
    }

    private void CancelSkinImageLoad()
    {
        LORNETIAResourceManager.Instance.StopLoadResourceCoroutine(skinImageLoadId, true);
        LORNETIAResourceManager.Instance.RemoveOdlLoadingIcon(skinImage);
    }

    private void SubscribeToSkinStackChanged()
    {
        // Returns without doing anything when no skin is set yet or the manager has no instance,
        // so it never creates the manager. A skin with no SkinData is also skipped.
        if (skinVisual == null || !Singleton<NewSkinsStackManager>.HasInstance)
        {
            return;
        }

        SkinData skinData = skinVisual.GetSkinData();
        if (skinData != null)
        {
            Singleton<NewSkinsStackManager>.Instance.SubscribeToChanged(skinData.ID, UpdateSkinStack);
        }
    }

    private void UnsubscribeToSkinStackChanged()
    {
        if (skinVisual == null || !Singleton<NewSkinsStackManager>.HasInstance)
        {
            return;
        }

        SkinData skinData = skinVisual.GetSkinData();
        if (skinData != null)
        {
            Singleton<NewSkinsStackManager>.Instance.UnsubscribeFromChanged(skinData.ID, UpdateSkinStack);
        }
    }

    /// <summary>
    /// Locked shows only the lock, New shows only the stack icon, and any other value hides both.
    /// </summary>
    private void UpdateSkinStack(SkinStackType StackCountType)
    {
        switch (StackCountType)
        {
            case SkinStackType.Locked:
                lockIcon.SetActive(true);
                stackIcon.SetActive(false);
                break;
            case SkinStackType.New:
                lockIcon.SetActive(false);
                stackIcon.SetActive(true);
                break;
            default:
                lockIcon.SetActive(false);
                stackIcon.SetActive(false);
                break;
        }
    }
}
