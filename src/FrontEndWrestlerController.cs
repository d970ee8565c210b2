using System.Collections;
using UnityEngine;
using MisaFen;

/// <summary>
/// The front end's 3D wrestler: loads one wrestler's model at a time into the locker room, and
/// switches the wrestler cameras (0 environment, 1 characters, 2 gear) for the superstar hub.
/// </summary>
public class FrontEndWrestlerController : Singleton<FrontEndWrestlerController>
{
	public Camera[] WrestlerCams = new Camera[0];
	public GameObject LockerRoomObj;
	public GameObject EnvironmentSpawn;
	// Low end devices show a 2D portrait instead of the model.
	public bool EnableLowResSprites;

	// False while a model loads; callers wait for it before spawning another.
	public bool ModelLoadingDone = true;

	WrestlerCamMode mCamMode = WrestlerCamMode.None;
	GameObject mModel;
	WrestlerItem mModelWrestler;
	bool mShownInSSHub = true;

	const int CHARACTER_CAM = 1;
	const int GEAR_CAM = 2;

	public WrestlerCamMode CamMode
	{
		get { return mCamMode; }
	}

	// The wrestler is being looked at through a camera mode other than None.
	public bool RosterCamEnabled
	{
		get { return mCamMode != WrestlerCamMode.None; }
	}

	public WrestlerItem LoadedWrestler
	{
		get { return mModelWrestler; }
	}

	public GameObject GetLoadedModel()
	{
		return mModel;
	}

	/// <summary>
	/// Loads the wrestler's model in place of the one shown. The same wrestler is kept unless
	/// _force_reload; ModelLoadingDone is false until the model stands.
	/// </summary>
	public IEnumerator SpawnWrestlerModel(WrestlerItem _wrestler, int _slot, bool _battle_pose, bool _hide, bool _skip_intro, bool _force_reload = false)
	{
		if (_wrestler == null)
		{
			yield break;
		}
		if (mModel != null && mModelWrestler == _wrestler && !_force_reload)
		{
			mModel.SetActive(!_hide && mShownInSSHub);
			yield break;
		}
		ModelLoadingDone = false;
		UnloadWrestlerModel();
		// Loading takes a frame, like reading the model from its bundle.
		yield return null;
		mModel = new GameObject("Wrestler_" + (_wrestler.Form != null ? _wrestler.Form.ID : _wrestler.UniqueId));
		if (LockerRoomObj != null)
		{
			mModel.transform.SetParent(LockerRoomObj.transform, false);
		}
		mModelWrestler = _wrestler;
		mModel.SetActive(!_hide && mShownInSSHub);
		ModelLoadingDone = true;
	}

	public void UnloadWrestlerModel()
	{
		if (mModel != null)
		{
			Destroy(mModel);
		}
		mModel = null;
		mModelWrestler = null;
	}

	// None turns the character camera off; any other mode points it at the wrestler.
	public void SwitchWrestlerCam(WrestlerCamMode _mode)
	{
		mCamMode = _mode;
		SetCamEnabled(CHARACTER_CAM, _mode != WrestlerCamMode.None);
	}

	public void ShowGearCam(bool _show)
	{
		SetCamEnabled(GEAR_CAM, _show);
	}

	public void ShowWrestlerInSSHub()
	{
		SetShownInSSHub(true);
	}

	public void HideWrestlerInSSHub()
	{
		SetShownInSSHub(false);
	}

	void SetShownInSSHub(bool _show)
	{
		mShownInSSHub = _show;
		if (mModel != null)
		{
			mModel.SetActive(_show);
		}
		if (EnvironmentSpawn != null)
		{
			EnvironmentSpawn.SetActive(_show);
		}
	}

	void SetCamEnabled(int _index, bool _enabled)
	{
		if (WrestlerCams != null && _index < WrestlerCams.Length && WrestlerCams[_index] != null)
		{
			WrestlerCams[_index].enabled = _enabled;
		}
	}
}
