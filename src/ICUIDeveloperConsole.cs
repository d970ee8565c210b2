using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// ICUIDeveloperConsole: A generic developer console for game/dev use. Call the Commands and Logs to a scrollable window and allow for shortcut key input
/// </summary>
public class ICUIDeveloperConsole : MonoBehaviour {

    // History and log
    public int hudMaxLines = 1;
    public float hudDuration = 5f;

    [Header("Preferences")]
    public bool showOnHud = false;
    public bool showLogs = false;
    public bool showWarnings = true;
    public bool showStackTraces = true;

    private const int HISTORY_MAX_LINES = 9999;

    private List<string> history = null;

    // Utilities
    public float scrollSensitivity = 3.0f;
    public float dragSensitivity = 1.0f;

    [Header("Setup")]
    public GameObject consoleObject;
    public Text consoleLabel;
    public GameObject moreTextNotifer;
    public InputField consoleInput;

    private bool isOpen = false;
    private bool registeredTouch = false;
    private bool userScrolled = false;
    private int curPosition = 0;

    private int maxViewableLines = 0;                       // Maximum visible lines on-screen, based on text size, console size, etc.

    /// <summary>
    /// Nullable; null means no extra log type opens the console.
    /// </summary>
    public static LogType? additionalOpenLogType = null;    // For Multiplayer debug: force open the console on log message of LogType provided

    /// <summary>
    /// When set, an exception log opens the console.
    /// </summary>
    private bool m_OpenOnException = false;
}
