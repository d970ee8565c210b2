using UnityEngine;

public class ShadowBlobScript : MonoBehaviour {
    public GameObject ShadowPlane;
    // Use this for initialization
    void Start () {
        // The shadow plane is switched on at start; nothing here turns it off.
        ShadowPlane.SetActive(true);
	}
}
