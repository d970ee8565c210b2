using System;
using UnityEngine;
using UnityEngine.Audio;
using MisaFen;

/// <summary>
/// Plays the background music on its own audio source; its volume goes to the master mixer's
/// "musicVol" parameter in decibels.
/// </summary>
public class LORNETIAMusicController : Singleton<LORNETIAMusicController>
{
	const string MUSIC_VOLUME_PARAM = "musicVol";

	public AudioSource musicSource;

	// The volume last set, from 0 to 1.
	public float MusicVolume { get; private set; }

	protected override void Awake()
	{
		base.Awake();
		MusicVolume = 1f;
		if (musicSource == null)
		{
			musicSource = gameObject.AddComponent<AudioSource>();
			musicSource.loop = true;
		}
	}

	/// <summary>
	/// A linear volume (0 to 1) in decibels: 1 gives 0 dB, 0.5 about -6 dB, 0 the mixer's -80 dB.
	/// </summary>
	public static float LinearToDecibel(float linear)
	{
		if (linear <= 0.0001f)
		{
			return -80f;
		}
		return 20f * (float)Math.Log10(linear);
	}

	public void SetMusicVolume(float linear)
	{
		MusicVolume = Mathf.Clamp01(linear);
		AudioMixer mixer = LORNETIASingleton<WPAssetBundleDownloader>.Instance.masterMixer;
		if (mixer != null)
		{
			mixer.SetFloat(MUSIC_VOLUME_PARAM, LinearToDecibel(MusicVolume));
		}
	}

	public void StopMusic()
	{
		musicSource.Stop();
	}
}
