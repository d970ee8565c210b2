/*
 * At start, sets this object's RawImage texture from the resource named in
 * backgroundTextureResourceName; it does nothing without a RawImage.
 */
using UnityEngine;
using UnityEngine.UI;
using MisaFen;

public class SetLoadingBGScript : MonoBehaviour {

    public string backgroundTextureResourceName;
    RawImage background;
	// Use this for initialization
	void Start () {
        background = GetComponent<RawImage>();
		if (background != null) {
			background.texture = (LORNETIASingleton<LORNETIAResourceManager>.Instance.LoadResource( backgroundTextureResourceName ) as Texture);
		}
	}
}
