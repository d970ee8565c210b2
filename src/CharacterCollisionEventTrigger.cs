/*
 * Forwards pointer down, up and click events on the character to the button on its hero portrait
 * in the battle HUD, so tapping the character acts like pressing the portrait. The button is
 * looked up lazily on pointer down and cached. Up and click do nothing until a down has found it.
 */
using UnityEngine;
using UnityEngine.UI;
using MisaFen;
using HighlightingSystem;

using UnityEngine.EventSystems;
public class CharacterCollisionEventTrigger : MonoBehaviour, IPointerClickHandler, IPointerDownHandler, IPointerUpHandler, IEventSystemHandler
{
    LORNETIAButton button;

    /// <summary>
    /// Returns at once when the button is already cached. If the HUD has no portrait for this
    /// player, the field stays null and the lookup runs again on the next pointer down.
    /// </summary>
    void Init()
    {
        if (button != null)
            return;

        WrestlerModel model = GetComponent<WrestlerModel>();
        HUDCharacterUIController heroPortrait = Singleton<BattleHUDControllerATL>.Instance.GetHeroPortrait(model.Player);

        if (heroPortrait == null)
            return;

        button = heroPortrait.GetComponent<LORNETIAButton>();
    }

    #region IPointerDownHandler, IPointerUpHandler, IPointerClickHandler Members
    public void OnPointerDown(PointerEventData eventData)
    {
        Init();

        if (button != null)
        {
            button.OnPointerDown(eventData);
        }
    }

    public void OnPointerUp(PointerEventData eventData)
    {
        if (button != null)
        {
            button.OnPointerUp(eventData);
        }
    }

    public void OnPointerClick(PointerEventData eventData=null)
    {
        if (button != null)
        {
            button.OnPointerClick(eventData);
        }
    }
    #endregion
}
