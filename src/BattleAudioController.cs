using UnityEngine;
using MisaFen;

/// <summary>
/// The battle HUD's own sounds, played through the sound player.
/// </summary>
public class BattleAudioController : Singleton<BattleAudioController>
{
	public AudioClip GemInfoShowSound;
	public AudioClip GemInfoHideSound;

	/// <summary>
	/// The sound of the gem info panel opening (shown) or closing.
	/// </summary>
	public void PlayGemInfoSound(bool shown)
	{
		AudioClip clip = shown ? GemInfoShowSound : GemInfoHideSound;
		if (clip != null)
		{
			Singleton<LORNETIASoundPlayer>.Instance.PlayOneShot(clip);
		}
	}
}
