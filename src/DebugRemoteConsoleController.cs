/*
 * Keeps one debug console response string in a static field, shared by every instance, and exposes
 * it through Response.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.Networking;
using MisaFen;
using UnityEngine.Events;
using UnityEngine.EventSystems;

public class DebugRemoteConsoleController : MonoBehaviour
{
    public InputField   consoleInput;
    public Text         consoleOut;

    public bool factionFeudMode = false;

    public static string Response
    {
        get
        {
            return response;
        }
    }

    private static string response;

    public static void SetDebugConsoleResponse(string inResponse = null)
    {
        // A null argument, or calling with no argument, stores an empty string. Before the first
        // call, Response is null.
        if (inResponse == null)
        {
            inResponse = string.Empty;
        }

        response = inResponse;
    }

    //---------------------------------------------
    //	MonoBehavior Methods
    //---------------------------------------------
    void Awake ()
	{
	}
}
