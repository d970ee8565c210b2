/*
 * Drives the battle camera rig: a parent node moved between wave, defeat and load-test poses, an
 * animated child camera node used for ability close-ups, plus a red overlay, speed lines and a
 * slow-motion zoom camera. Start must run first, because it records the origin transforms and the
 * camera's local pose that later calls return to. Most motion is handed to iTween, and coroutines
 * wait out the same durations before starting their next step. Update adds an idle sway while
 * handHeldIdleCam is true; wave moves and opponent abilities switch it off and then back on.
 */
using UnityEngine;
using MisaFen;
using System.Collections;
using UnityStandardAssets.ImageEffects;
using EaseType = iTween.EaseType;

public class MMFightCamera : Singleton<MMFightCamera>
{
	/// <summary>
	/// Its transform serves as both FightCamTr and abilityCamNode. Disabling the animator lets the
	/// saved local camera pose be written back.
	/// </summary>
	public Animator FightCam;
	private Transform FightCamTr;

	/// <summary>
	/// Ability tweens move this node, which is the same transform as FightCam, inside
	/// camParentNode.
	/// </summary>
	private Transform abilityCamNode;
	/// <summary>
	/// This child of camParentNode sits at local zero with the camera node's starting local
	/// rotation, so it follows the parent through wave moves. ResetCamParent returns the camera
	/// node to it.
	/// </summary>
	private GameObject abilityCamOrigin;
	/// <summary>
	/// Wave, defeat, load-test and shake moves act on this parent, so the animated child keeps its
	/// local offset.
	/// </summary>
	private Transform camParentNode;

	public Camera FightCamCamera;
	/// <summary>
	/// FightCamCameraPos and FightCamCameraRot hold FightCamCamera's local pose from Start. They
	/// are written back whenever the animator is switched off for an ability.
	/// </summary>
	private Vector3 FightCamCameraPos;
	private Vector3 FightCamCameraRot;

	public float TimeToDefeatCam = 0.5f;
	public float TimeToResetCam = 0.5f;

	public Transform DefeatP1Node;
	public Transform DefeatP2Node;

	private Transform mOriginalPosObj;

	public GameObject DefeatCamObj;

	/// <summary>
	/// SpeedLineAnimate keeps scrolling only while this is true.
	/// </summary>
	public bool speedLineAnimate { get; set; }

	/// <summary>
	/// Update's idle sway runs only while this is true.
	/// </summary>
	public bool handHeldIdleCam { get; set; }

	public Camera[] PlayerRenderCamera;

	[Header("ATL Wave Transition Camera")]
	public float RotationSpeed = 60f;
	public float TranslationSpeed = 15f;
	public float HandHeldStrength = 15f;

	[Header("ATL JumpTarget")]
	public GameObject EnemyJumpTarget;

	[Header("ATL PlayerGunPosition")]
	public GameObject PlayerCharacterGunPos;

	[Header("ATL Player Ability")]
	public float intoAbilityDuration = 1f;
	public float AbilityIntoAngle = -90f;
	public EaseType AbilityIntoEaseType = EaseType.linear;
	public Vector3 AbilityCamOffsetFromCharacter = new Vector3(0f, 0f, 1f);
	public float outAbilityDuration = 0.3f;
	public bool IsMovingForAbility = false;

	/// <summary>
	/// Added to the target's Y when LookDirectionAbility is called with lowerCam.
	/// </summary>
	private float abilityCamYoffset = -0.6f;
	/// <summary>
	/// The model's world rotation, saved before it is zeroed for an ability framing and tweened
	/// back to at the end.
	/// </summary>
	private Vector3 originalRot = Vector3.zero;

	public GameObject ATLLoadTestCam;

	/// <summary>
	/// Lets a new red flash stop the previous one so that they don't fight over the intensity.
	/// </summary>
	private Coroutine mRedCamCo;


	public GameObject[] AbilityCamNodes;

	/// <summary>
	/// Phase of the idle sway in Update; it keeps accumulating across frames.
	/// </summary>
	float t = 0f;

	private float mDefaultFOV;

	public float SlowTime = 2f;
	public float ZoomFOV;
	public Camera ZoomCam;
	public float SlowSpeed = 0.1f;
	public bool UseFreezeCam = true;
	private Vector3 ZoomCamStartPos;

	public Vector3 SlowMoveDest;
	public GameObject BattleSpeedLineObject;

	private void Start()
	{
		// Every other method reads the nodes set up here, so Start has to run before any of them.
		camParentNode = FightCam.transform.parent;

		GameObject camOrigin = new GameObject();
		camOrigin.name = "Cam_Origin";
		camOrigin.transform.position = camParentNode.transform.position;
		camOrigin.transform.rotation = camParentNode.transform.rotation;
		mOriginalPosObj = camOrigin.transform;

		abilityCamNode = FightCam.transform;
		// The origin's local position is zero rather than the camera's local offset, so resetting
		// puts the camera node exactly at the parent's position.
		abilityCamOrigin = new GameObject();
		abilityCamOrigin.name = "Ability_Cam_Origin";
		abilityCamOrigin.transform.SetParent(camParentNode);
		abilityCamOrigin.transform.localPosition = Vector3.zero;
		abilityCamOrigin.transform.localRotation = abilityCamNode.transform.localRotation;

		handHeldIdleCam = true;

		FightCamTr = FightCam.transform;

		FightCamCameraPos = FightCamCamera.transform.localPosition;
		FightCamCameraRot = FightCamCamera.transform.localEulerAngles;
	}
	public void ResetCamParent( bool _smooth_transition = false, float _time = .5f)
	{
		// Snaps instantly. The smooth branch only starts tweens and returns before they finish.
		if (_smooth_transition == false)
		{
			FightCam.transform.position = abilityCamOrigin.transform.position;
			FightCam.transform.rotation = abilityCamOrigin.transform.rotation;
			return;
		}

		Hashtable hash = new Hashtable();
		hash.Add("position",abilityCamOrigin.transform.position);
		hash.Add("time",_time);
		hash.Add("easeType",EaseType.easeInCubic);

		iTween.MoveTo( FightCam.gameObject, hash );

		hash = new Hashtable();
		hash.Add("rotation",abilityCamOrigin.transform.rotation.eulerAngles);
		hash.Add("time",_time);
		hash.Add("easeType",EaseType.easeInCubic);
		iTween.RotateTo( FightCam.gameObject, hash );
	}
	public void PlayDefeatCam()
	{
		StartCoroutine( PlayDefeatCamCo() );
	}

	private IEnumerator PlayDefeatCamCo()
	{
		// Outside a battle scene nothing happens.
		if (LORNETIASingleton<SceneFlowManager>.Instance.InBattleScene() == false)
		{
			yield break;
		}

		yield return new WaitForSeconds(0.2f);

		PlayerType attackerType = Singleton<WPGame>.Instance.CurrentTeam;

		FightCam.SetTrigger("Idle_Cam");

		// The attacking team picks the node: User uses DefeatP1Node, and anything else uses
		// DefeatP2Node.
		if( attackerType == PlayerType.User )
		{
			camParentNode.transform.position = DefeatP1Node.position;
			camParentNode.transform.rotation = DefeatP1Node.rotation;
		}
		else
		{
			camParentNode.transform.position = DefeatP2Node.position;
			camParentNode.transform.rotation = DefeatP2Node.rotation;
		}

		yield return null;
	}

	private void EnableCamAnimator()
	{
		FightCam.enabled = true;
	}

	public void AngleCameraForLoadTest()
	{
		camParentNode.transform.position = ATLLoadTestCam.transform.position;
		camParentNode.transform.localRotation = ATLLoadTestCam.transform.localRotation;
	}

	/// <summary>
	/// The shake reaches up to _amount on each axis, e.g. 0.2 gives ±0.2 in x, y and z for 0.5 s.
	/// </summary>
	public void CameraShake( float _amount, float _time = 0.5f )
	{
		iTween.ShakePosition( camParentNode.gameObject, Vector3.one*_amount, _time );
	}

	public void ApplyGreyScale( bool _enable )
	{
		// Does nothing if the camera node has no Grayscale component.
		Grayscale gscale = FightCam.GetComponent<Grayscale>();

		if( gscale != null )
		{
			gscale.enabled = _enable;
		}
	}

	public void ApplyRedToCam( bool _animate, float _duration )
	{
		if (mRedCamCo != null)
		{
			StopCoroutine(mRedCamCo);
		}

		mRedCamCo = StartCoroutine(ApplyRedToCamCo( _animate, _duration ));
	}

	public IEnumerator ApplyRedToCamCo( bool _animate, float _duration )
	{
		ScreenOverlay overlay = FightCamCamera.GetComponent<ScreenOverlay>();

		overlay.enabled = true;

		float elapsed = 0f;

		// If _duration is zero or less, the loop is skipped, so the overlay is switched on and
		// straight off again.
		while( _duration > elapsed )
		{
			elapsed += Time.deltaTime;
			// The clamp makes the last frame land exactly on _duration, so the animated intensity
			// ends at 0 and the loop exits.
			elapsed = Mathf.Min( elapsed, _duration );

			if( _animate )
			{
				// The intensity falls linearly from 1 to 0, e.g. with duration 2 at elapsed 0.5 it
				// is (2-0.5)/2 = 0.75. Without animation it is held at 4.
				overlay.intensity = Mathf.Lerp( 0f, 1f, (_duration-elapsed)/_duration );
			}
			else
			{
				overlay.intensity = 4f;
			}

			yield return null;
		}

		overlay.enabled = false;

		yield return null;
	}

	public IEnumerator WaveCameraTransition( int _newWave, bool _animate = true )
	{

		// Waits frame by frame until the background model exists, because every later step needs
		// it.
		while( Singleton<WrestlerFightController>.Instance.BattleBGModel == null )
		{
			yield return null;
		}

		Singleton<WrestlerFightController>.Instance.BattleBGModel.WaveStart( _newWave );

		// Without animation the wave's spawn point is switched on at once.
		if( _animate == false )
		{
			Singleton<WrestlerFightController>.Instance.BattleBGModel.GetWaveSpawnPoint( _newWave ).SetActive(true);
		}

		GameObject[] camTargets = Singleton<WrestlerFightController>.Instance.BattleBGModel.GetCameraPositionObjects( _newWave );

		// Does have cameras, so lets move to those positions
		foreach( GameObject camTarget in camTargets )
		{
			// rotation
			Quaternion toRot = camTarget.transform.rotation;
			// Only the yaw is wrapped into (-180, 180], so the turn takes the short way: target
			// 350 from current 10 gives 340, then -20.
			Vector3 rotDelta = (toRot.eulerAngles - camParentNode.transform.rotation.eulerAngles);
			Vector3 posDelta = camTarget.transform.position - camParentNode.transform.position;

			float maxAngle = rotDelta.y;

			if( maxAngle > 180f )
			{
				maxAngle -= 360f;
			}

			if( maxAngle <= -180f )
			{
				maxAngle += 360f;
			}

			rotDelta.y = maxAngle;

			// This is the largest single-axis offset, not the straight-line distance: a delta of
			// (3,0,4) gives 4.
			float maxDistance = Mathf.Max( new float[]{ Mathf.Abs(posDelta.x), Mathf.Abs(posDelta.y), Mathf.Abs(posDelta.z) } );

			// Durations scale with the distance to cover, e.g. 90° at 60 takes 1.5 s and 30 units
			// at 15 take 2 s.
			float rotTime = Mathf.Abs(maxAngle)/RotationSpeed;
			float moveTime = maxDistance/TranslationSpeed;

			if( camParentNode.transform.rotation != camTarget.transform.rotation )
			{
				if( _animate )
				{
					Hashtable hash = new Hashtable();
					hash.Add("amount",rotDelta);
					hash.Add("time",rotTime);
					hash.Add("easeType",EaseType.easeInOutSine);

					// RotateAdd applies the wrapped delta, so the tween turns the short way. The
					// wait that follows equals the tween time, so the move starts only after the
					// turn ends.
					iTween.RotateAdd( camParentNode.gameObject, hash );

					yield return new WaitForSeconds( rotTime );
				}
				else
				{
					camParentNode.transform.rotation = camTarget.transform.rotation;
				}
			}

			// position
			if( camParentNode.transform.position != camTarget.transform.position )
			{
				if( _animate )
				{
					// The idle sway is paused while CameraHandheld bobs the camera for the length
					// of the move.
					handHeldIdleCam = false;

					Hashtable hash = new Hashtable();
					hash.Add("position",camTarget.transform.position);
					hash.Add("time",moveTime);
					hash.Add("easeType",EaseType.easeInOutSine);

					iTween.MoveTo( camParentNode.gameObject, hash );

					StartCoroutine( CameraHandheld( moveTime, maxDistance ) );

					yield return new WaitForSeconds( moveTime );

					handHeldIdleCam = true;
				}
				else
				{
					camParentNode.transform.position = camTarget.transform.position;
				}
			}
		}

		Singleton<WrestlerFightController>.Instance.BattleBGModel.WaveEnd( _newWave );
	}

	public IEnumerator CameraHandheld( float length, float distance )
	{
		float originY = FightCamTr.localPosition.y;

		float t = 0f;
		float elapsed = 0f;

		// Both the size and the frequency of the bob grow with the distance. For distance 25 the
		// magnitude is 0.25 and the strength 20, so Y swings between -0.375 and 0.125.
		float magnitude = distance/100f;

		HandHeldStrength = distance/1.25f;

		while( t < 1f )
		{
			elapsed += Time.deltaTime;
			t = elapsed/length;

			float newY = (Mathf.Sin( t*HandHeldStrength )*magnitude - magnitude/2f);

			// Y is set absolutely, not added to the starting value.
			FightCamTr.SetLocalPositionY( newY );

			yield return null;
		}

		yield return null;
	}

	public void LookDirectionAbility( float _angle, float _duration = 1f, Transform target = null, bool lowerCam = false )
	{
		// Without a target, the node turns to its current world yaw plus _angle.
		Vector3 returnAngle = abilityCamNode.transform.rotation.eulerAngles;
		returnAngle.y += _angle;

		Hashtable hash = new Hashtable();

		if( target != null)
		{
			hash.Add("rotation",target.eulerAngles);

			Vector3 camPos = target.position;
			if( lowerCam == true)
			{
				// Lowers the framing by abilityCamYoffset, which is 0.6 units.
				camPos += new Vector3( 0f, abilityCamYoffset, 0f );
			}
			hash.Add("position",camPos);
		}
		else
		{
			hash.Add("rotation",returnAngle);
		}

		hash.Add("time",_duration);
		hash.Add("easeType",AbilityIntoEaseType);

		// The same hash feeds both tweens: rotation always, and position only when a target was
		// given.
		iTween.RotateTo( abilityCamNode.gameObject, hash );

		if( target != null)
		{
			iTween.MoveTo( abilityCamNode.gameObject, hash );
		}
	}

	public void MoveOutFromAbility( Vector3 _pos, float _duration = 1f )
	{
		iTween.MoveTo( abilityCamNode.gameObject, _pos, _duration );
	}

	public IEnumerator IntoAbilityCamera( Transform targetNode, bool lowerCam = false )
	{
		IsMovingForAbility = true;

		// The camera tweens to the target and the speed lines start fading in after 0.4 s.
		Singleton<MMFightCamera>.Instance.LookDirectionAbility( AbilityIntoAngle, intoAbilityDuration, targetNode, lowerCam );

		ShowSpeedLine( true, 0.4f );

		// Control returns halfway through the tween, e.g. after 0.5 s for the default 1 s.
		yield return new WaitForSeconds( intoAbilityDuration*0.5f );
	}

	public IEnumerator OutAbilityCamera( PlayerState _attacker )
	{
		ShowSpeedLine( false, 1f );

		if( FightCam.enabled )
		{
			FightCam.enabled = false;

			FightCamCamera.transform.localPosition = FightCamCameraPos;
			FightCamCamera.transform.localEulerAngles = FightCamCameraRot;
		}

		PlayerState targetPlayer = Singleton<WPGame>.Instance.GetCurrentTarget(_attacker);
		WrestlerModel model = Singleton<WrestlerFightController>.Instance.GetWrestlerModel( targetPlayer );

		// The target model's rotation is zeroed so that AbilityCamOffsetFromCharacter is measured
		// in its unrotated local frame. originalRot keeps the old value for the return tween.
		originalRot = model.transform.eulerAngles;
		model.transform.localEulerAngles = Vector3.zero;

		Vector3 thePosition = model.transform.TransformPoint( AbilityCamOffsetFromCharacter );

		Singleton<MMFightCamera>.Instance.LookDirectionAbility( -AbilityIntoAngle, outAbilityDuration, abilityCamOrigin.transform, false );
		Singleton<MMFightCamera>.Instance.MoveOutFromAbility( thePosition, outAbilityDuration );

		// Total hold before the portraits come back is outAbilityDuration + 1.5 + 0.5, which is
		// 2.3 s with the defaults.
		yield return new WaitForSeconds( outAbilityDuration );

		yield return new WaitForSeconds(1.5f); // slow pass

		Singleton<MMFightCamera>.Instance.ResetCamParent( true, 0.5f );

		yield return new WaitForSeconds( 0.5f ); // slow pass

		Singleton<BattleHUDControllerATL>.Instance.ShowPortraits( true, PlayerType.Opponent );
		Singleton<BattleHUDControllerATL>.Instance.ShowPortraits( true, PlayerType.User );

		Hashtable hash = new Hashtable();
		hash.Add("rotation",originalRot);
		hash.Add("time",1f);
		// The model turns back to its saved world rotation over 1 s, after the camera has reset.
		iTween.RotateTo( model.gameObject, hash );

		IsMovingForAbility = false;
	}

	/// <summary>
	/// Not a coroutine: it only starts a 0.5 s move and returns, so OutFromOppAbilityCamera must
	/// follow to restore the flags and the sway.
	/// </summary>
	public void IntoOppAbilityCamera( PlayerState _attacker )
	{
		IsMovingForAbility = true;

		ShowSpeedLine( false, 1f );

		handHeldIdleCam = false;

		if( FightCam.enabled )
		{
			FightCam.enabled = false;

			FightCamCamera.transform.localPosition = FightCamCameraPos;
			FightCamCamera.transform.localEulerAngles = FightCamCameraRot;
		}

		WrestlerModel model = Singleton<WrestlerFightController>.Instance.GetWrestlerModel( _attacker );

		originalRot = model.transform.eulerAngles;
		model.transform.localEulerAngles = Vector3.zero;

		Vector3 thePosition = model.transform.TransformPoint( AbilityCamOffsetFromCharacter );

		// A non-zero per-weapon Y offset shifts the framing point vertically.
		if( model.WeaponPackage.P2AbilityCamYoffset != 0f )
		{
			thePosition += new Vector3( 0f, model.WeaponPackage.P2AbilityCamYoffset, 0f );
		}

		iTween.MoveTo( abilityCamNode.gameObject, thePosition, 0.5f );
	}

	public IEnumerator OutFromOppAbilityCamera( PlayerState _attacker )
	{
		Singleton<MMFightCamera>.Instance.ResetCamParent( true, 0.5f );

		WrestlerModel model = Singleton<WrestlerFightController>.Instance.GetWrestlerModel( _attacker );
		// The rotation restore is skipped if there is no model, but the flags are still reset.
		if( model != null )
		{
			Hashtable hash = new Hashtable();
			hash.Add("rotation",originalRot);
			hash.Add("time",0.2f);
			iTween.RotateTo( model.gameObject, hash );
		}

		yield return new WaitForSeconds(0.5f);

		// Only the opponent's portraits are shown again here.
		Singleton<BattleHUDControllerATL>.Instance.ShowPortraits( true, PlayerType.Opponent );

		IsMovingForAbility = false;

		handHeldIdleCam = true;
	}

	public void ShowSpeedLine( bool _show, float fadeDuration = 1f )
	{
		BattleSpeedLineObject.SetActive( _show );
		// Reading .material gives this renderer its own material instance, so these edits don't
		// touch other renderers that share it.
		Material mat = BattleSpeedLineObject.GetComponent<Renderer>().material;

		if( _show == true )
		{
			// The fill and fade are applied only when the material uses this exact shader;
			// otherwise the lines simply appear.
			if( mat.shader.name == "LORNETIA/Desaturate_Fill_Z" )
			{
				mat.SetFloat("_FillRatio",0f);
				mat.SetFloat("_Alpha", 0f);

				StartCoroutine(FadeIn( mat, fadeDuration, 0.4f ));
			}
		}
		else
		{
			mat.SetFloat("_Alpha", 1f);
		}

		speedLineAnimate = _show;

		// Runs on every call. When hiding, the flag is already false, so the coroutine just resets
		// the offset and ends.
		StartCoroutine( SpeedLineAnimate( 0.05f ) );
	}

	public IEnumerator FadeIn( Material mat, float duration, float delay = 0f )
	{
		float elapsed = 0f;
		float t = 0f;

		yield return new WaitForSeconds( delay );

		while( t < 1f )
		{
			elapsed += Time.deltaTime;
			// Alpha follows the elapsed fraction, e.g. 0.25 s into a 1 s fade gives 0.25.
			t = elapsed/duration;

			mat.SetFloat("_Alpha", t);

			yield return null;
		}

		yield return null;
	}

	public IEnumerator SpeedLineAnimate( float speed )
	{
		Material mat = BattleSpeedLineObject.GetComponent<Renderer>().material;

		mat.mainTextureOffset = new Vector2( 0f,0f );

		while( speedLineAnimate == true )
		{
			// The scroll is per frame, not per second: 0.05 at 60 fps moves 3 UV units a second.
			mat.mainTextureOffset = new Vector2( mat.mainTextureOffset.x-speed, 0f );
			yield return null;
		}

		yield return null;
	}

	private void Update()
	{
		if( handHeldIdleCam == true )
		{
			// A random factor from 0.2 to 2.5 each frame makes the sway speed uneven.
			t += Time.deltaTime*UnityEngine.Random.Range(0.2f,2.5f);

			Vector3 position = FightCamTr.localPosition;

			// The target Y stays in [-0.045, 0.015]. Lerping 10% a frame smooths jumps, e.g. from
			// 0.1 toward 0 gives 0.09.
			float newY = Mathf.Sin( t )*0.03f - 0.015f;

			FightCamTr.localPosition = Vector3.Lerp( FightCamTr.localPosition, new Vector3( position.x, newY, position.z ), 0.1f );
		}
	}

	public IEnumerator AbilitySlowMoment()
	{
		// When freeze cam is off the coroutine ends at once.
		if( UseFreezeCam == true )
		{
			ZoomCam.transform.localPosition = Vector3.zero;
			ZoomCam.enabled = true;

			Singleton<WrestlerFightController>.Instance.SuperSlowMo( true );

			Hashtable hash = new Hashtable();
			// Only the local X moves, linearly, toward SlowMoveDest.x for SlowTime seconds, while
			// super slow motion is on.
			hash.Add("x",SlowMoveDest.x);
			hash.Add("time",SlowTime);
			hash.Add("easeType",EaseType.linear);
			hash.Add("islocal",true);

			iTween.MoveTo( ZoomCam.gameObject, hash );

			yield return new WaitForSeconds( SlowTime );

			Singleton<WrestlerFightController>.Instance.SuperSlowMo( false );

			ZoomCam.enabled = false;
		}
	}
}
