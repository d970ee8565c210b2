/*
 * Singleton that exposes the Camera on its own GameObject, looked up in Start.
 */
using UnityEngine;
using MisaFen;

public class FrontEndUICameraController : Singleton<FrontEndUICameraController>
{
    public Camera FrontEndUICam;

    private void Start()
    {
        FrontEndUICam = this.GetComponent<Camera>();
    }
}
