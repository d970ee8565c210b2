/*
 * Hides the debug menu object as soon as it wakes.
 */
using UnityEngine;
using UnityEngine.UI;
using MisaFen;

public class DebugMenuController : MonoBehaviour
{
	//---------------------------------------------
	//	MonoBehavior Methods
	//---------------------------------------------
	void Awake ()
	{
		gameObject.SetActive(false);
	}
}
