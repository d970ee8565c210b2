/*
 * Manages the loading animation panel shown from the start-up scene until the front end or battle
 * scene loads. Start keeps only one instance alive across scenes. In the start-up scene it plays
 * the show tweens in a chain and binds the canvas to a UI camera. Each later scene load either
 * destroys the panel or rebinds it to that scene's camera.
 */
using UnityEngine;
using System;
using UnityEngine.SceneManagement;
using MisaFen;

public class LoadingAnimPanelController : Singleton<LoadingAnimPanelController> {
	public GameObject GameLogo_EN;
	public GameObject GameLogo_KO;
	public GameObject GameLogo_JA;
    public UITweenController[] ShowTweens;
	public UITweenController HideTween;
	
	int tweenIndex = 0;
	Canvas canvas;
	Camera targetCam;
    protected override void Awake()
    {
        // The handler is subscribed here and removed in OnDestroy, so a destroyed panel stops
        // receiving scene-load events.
        SceneManager.sceneLoaded += LevelLoadedCallback;
        base.Awake();
    }

    // Use this for initialization
	void Start ()
    {
		canvas = GetComponent<Canvas>();
		
		UnityEngine.Object[] anim = (UnityEngine.Object[])GameObject.FindObjectsOfType(typeof(LoadingAnimPanelController));
		// A second copy destroys itself, so only one panel persists.
		if(anim.Length>1) 
		{
			MonoBehaviour.Destroy(this.gameObject);   
		}
		else
		{
		    MonoBehaviour.DontDestroyOnLoad(this.gameObject);

			string loadedLevel = SceneManager.GetActiveScene().name;
            string targetSceneName = MisaFen.LORNETIASingleton<MisaFen.SceneFlowManager>.Instance.GetNameFromScene(MisaFen.SceneFlowManager.Scene.StartUp);
			// Scene names are compared without regard to case.
			if( loadedLevel.ToLower() == targetSceneName.ToLower() )
			{
				ShowAnimPanel();
			}
		}
	}

    void LevelLoadedCallback( Scene scenename, LoadSceneMode SceneMode )
	{
        if (scenename.name == MisaFen.LORNETIASingleton<MisaFen.SceneFlowManager>.Instance.GetNameFromScene(MisaFen.SceneFlowManager.Scene.FrontEnd) ||
            scenename.name == MisaFen.LORNETIASingleton<MisaFen.SceneFlowManager>.Instance.GetNameFromScene(MisaFen.SceneFlowManager.Scene.Battle) )
        {
            DestroyAnimPanel();
        }
        else
        {
            RemapIconToCam();
        }
	}

    void OnDestroy()
    {
        SceneManager.sceneLoaded -= LevelLoadedCallback;
    }

    /// <summary>
    /// Looks first for the camera that draws the "UI Particle" layer, and tries the "UI" layer only
    /// when no camera has been kept yet. The panel's layer is changed to whichever of the two
    /// layers was tried last.
    /// </summary>
    public void RemapIconToCam(){
		canvas = GetComponent<Canvas>();
		int targetLayer;
		Camera foundCam;
		targetLayer = LayerMask.NameToLayer ("UI Particle");
		foundCam = MisaFen.LORNETIAUtils.FindCameraForLayer(targetLayer);
		if( foundCam != null ){
			targetCam = foundCam;
		}
		if( targetCam == null ){
			targetLayer = LayerMask.NameToLayer ("UI");
			foundCam = MisaFen.LORNETIAUtils.FindCameraForLayer(targetLayer);
		}
		if( foundCam != null ){
			targetCam = foundCam;
		}
		canvas.worldCamera = targetCam;
		gameObject.ChangeLayer ( targetLayer );
	}

    #region Animation

    bool isShowing = false;
	public bool SHOWING{
		get{return this.isShowing;}
	}
	public void ShowAnimPanel(){
		if( isShowing == false ){
			PlayShowTweens();	
			RemapIconToCam();
			isShowing = true;
		}
	}

	public void DestroyAnimPanel(){
		// Does nothing unless ShowAnimPanel has run, so a panel that was never shown survives
		// FrontEnd and Battle loads.
		if( isShowing == true ){
			Destroy(this.gameObject);
		}
	}

	private void SetShowing()
	{
		this.isShowing = false;
	}

	private void PlayShowTweens()
	{
        // Each tween's completion callback re-enters this method to play the next one. With three
        // tweens, indexes 0, 1 and 2 play in turn, and the chain stops when the index reaches 3.
        if (tweenIndex < ShowTweens.Length)
        {
            ShowTweens[tweenIndex].PlayWithCallback(PlayShowTweens);
			tweenIndex++;
		}
	}

	#endregion

}
