/*
 * Shows a debug text prompt and raises onTextInputEvent with the text when editing ends, unless
 * the edit was cancelled. Awake wires the input and close listeners and then hides the panel. Open
 * fills in the label and starting text before showing the panel.
 */
using TMPro;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// A utility class which shows a text input prompt.
/// </summary>
public class DebugTextInput : MonoBehaviour
{
    //---------------------------------------------
    //	Inspector Variables
    //---------------------------------------------

    [SerializeField] LORNETIATextMeshProUGUI     header;
    [SerializeField] Button                 buttonClose;
    [SerializeField] InputField             textInput;

    //---------------------------------------------
    //	Event Handling
    //---------------------------------------------

    public class OnTextInputEvent : UnityEngine.Events.UnityEvent<string> { }
    public OnTextInputEvent onTextInputEvent = new OnTextInputEvent();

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
        textInput.onEndEdit.AddListener(OnEndEdit);

        if (buttonClose != null)
        {
            buttonClose.onClick.AddListener(Close);
        }
    }
    //---------------------------------------------
    //	Public Methods
    //---------------------------------------------

    void OnEndEdit(string inputText)
    {
        if (textInput.wasCanceled)
        {
            return;     // do not fire event if we pressed escape
        }
        onTextInputEvent.Invoke(inputText);
    }
    public string inputText
    {
        get
        {
            return textInput.text;
        }
    }

    /// <summary>
    /// Returns false and changes nothing if the prompt is already showing, so an open prompt's text
    /// is not overwritten. Otherwise it sets the header and text, shows the panel and returns true.
    /// </summary>
    public bool Open(string label, string initialText = "")
    {
        if (this.gameObject.activeSelf)
        {
            return false;
        }
        this.header.text = label;
        textInput.text = initialText;
        gameObject.SetActive(true);
        return true;
    }

    public void Close()
    {
        gameObject.SetActive(false);
    }
}
