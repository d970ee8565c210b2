/*
 * Shows a debug list of buttons built from a sequence of option strings. Init creates one button
 * per option and sets the starting selection. Selecting an option makes its button
 * non-interactable and restores the previous one, then raises onSelect with the option index. Open
 * does nothing until Init has run. Awake hides the panel and wires up the close button.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// A utility class which generates a dropdown menu.
/// </summary>
public class DebugMenuDropdown : MonoBehaviour
{
    //---------------------------------------------
    //	Inspector Variables
    //---------------------------------------------

    [SerializeField] LORNETIATextMeshProUGUI     header;
    [SerializeField] LayoutGroup            dropdownHolder;
    [SerializeField] Button                 dropdownItemPrefab;
    [SerializeField] Button                 buttonClose;

    //---------------------------------------------
    //	Member Variables
    //---------------------------------------------

    bool                                    isInited;
    /// <summary>
    /// Starts at -1, meaning nothing is selected. SetItemEnabled ignores out-of-range indices, so
    /// -1 is safe to pass.
    /// </summary>
    int                                     _selectionIdx = -1;

    //---------------------------------------------
    //	Event Handling
    //---------------------------------------------

    public class OnSelectEvent : UnityEngine.Events.UnityEvent<int> { }
    public OnSelectEvent onSelect = new OnSelectEvent();

    //---------------------------------------------
    //	MonoBehavior Methods
    //---------------------------------------------

    void Awake()
    {
        RegisterWidgetListeners();
        Close();
    }

    private void RegisterWidgetListeners()
    {
        if (buttonClose != null)
        {
            buttonClose.onClick.AddListener(Close);
        }
    }

    //---------------------------------------------
    //	Public Methods
    //---------------------------------------------
    public int selectionIdx
    {
        get
        {
            return _selectionIdx;
        }
        // The previous item is re-enabled before the new one is disabled. This keeps exactly the
        // current choice unclickable. Setting the same value again changes nothing.
        set
        {
            if (_selectionIdx == value)
            {
                return;
            }

            SetItemEnabled(_selectionIdx, true);
            SetItemEnabled(value, false);
            _selectionIdx = value;
        }
    }

    /// <summary>
    /// Reads the child's object name, which BuildDropdownItem set to the option text. Returns an
    /// empty string when there is no valid selection.
    /// </summary>
    public string selectionText
    {
        get
        {
            Transform trans = dropdownHolder.transform;

            if (selectionIdx < 0 || selectionIdx >= trans.childCount)
            {
                return string.Empty;
            }
            else
            {
                return trans.GetChild(selectionIdx).name;
            }
        }
    }

    public void Init(string menuName, IEnumerable<string> optionText, int selectedIdx = 0)
    {
        dropdownHolder.transform.DestroyAllChildren();

        header.text = string.IsNullOrEmpty(menuName) ? "Menu" : menuName;
        int i = 0;
        foreach (var text in optionText)
        {
            Button button = BuildDropdownItem(i, text);
            button.transform.SetParent(dropdownHolder.transform, false);
            ++i;
        }

        // The index is clamped to the last child, so asking for 7 with 3 options selects 2. With
        // no options the result is -1.
        selectionIdx = Math.Min(selectedIdx, dropdownHolder.transform.childCount - 1);
        isInited = true;
    }

    public void Open()
    {
        if (!isInited)
        {
            return;
        }
        gameObject.SetActive(true);
    }

    public void Close()
    {
        gameObject.SetActive(false);
    }

    //---------------------------------------------
    //	Private Methods
    //---------------------------------------------
    private Button BuildDropdownItem(int itemIdx, string itemText)
    {
        Button item = Instantiate(dropdownItemPrefab);
        item.name = itemText;
        LORNETIATextMeshProUGUI itemTextComp = item.GetComponentInChildren<LORNETIATextMeshProUGUI>();
        if (itemTextComp != null)
        {
            itemTextComp.text = itemText;
        }
        // The lambda captures this item's own index and text, so each button reports its position
        // in the list.
        item.onClick.AddListener(() => OnDropdownItemClick(itemIdx, itemText));

        return item;
    }

    private void OnDropdownItemClick(int itemIdx, string itemText)
    {
        // The selection is updated before the event fires, so listeners that read selectionIdx or
        // selectionText already see the new choice.
        selectionIdx = itemIdx;
        onSelect.Invoke(itemIdx);
    }

    private void SetItemEnabled(int itemIdx, bool enabled)
    {
        Transform trans = dropdownHolder.transform;
        if (itemIdx >= trans.childCount || itemIdx < 0)
        {
            return;
        }

        Button button = trans.GetChild(itemIdx).GetComponent<Button>();
        button.interactable = enabled;
    }
}
