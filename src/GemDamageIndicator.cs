using TMPro;
using UnityEngine;
using UnityEngine.UI;
using MisaFen;

public class GemDamageIndicator : MonoBehaviour 
{

	public  LORNETIATextMeshProUGUI 	label;
    public UnityEngine.UI.Outline outline;

	/// <summary>
	/// If no label is assigned, the first LORNETIATextMeshProUGUI in the children is used while
	/// playing.
	/// </summary>
	void Start(){
		if (Application.isPlaying && label == null) {
			label = (LORNETIATextMeshProUGUI)gameObject.GetComponentInChildren(typeof(LORNETIATextMeshProUGUI));
		}

        if (Application.isPlaying && outline == null)
        {
        }
	}
	
	public void SetTextBoostLevel(){
        // Throws if no label was assigned or found.
        label.fontSize = Singleton<VFXManager>.Instance.GetBoostLevelFontSize();
	}

}
