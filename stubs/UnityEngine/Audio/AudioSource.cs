// Stand-in for the engine's sound: AudioClip, AudioSource and the mixer. Nothing is heard; a source
// counts as playing for its clip's length (in unscaled seconds of the frame loop, faster at a
// higher pitch), or for as long as it loops.
using System.Collections.Generic;
using UnityEngine.Audio;

namespace UnityEngine
{
	public class AudioClip : Object
	{
		public float length;
	}

	public class AudioSource : Behaviour
	{
		float startedAt = -1f;
		float oneShotsEndAt = -1f;
		float playPitch = 1f;

		public AudioClip clip;
		public bool loop;
		public AudioMixerGroup outputAudioMixerGroup;

		float Played
		{
			get { return (Time.unscaledTime - startedAt) * playPitch; }
		}

		// Changing the pitch keeps the place reached so far.
		public float pitch
		{
			get { return playPitch; }
			set
			{
				float at = time;
				playPitch = value;
				if (startedAt >= 0f && value != 0f)
				{
					startedAt = Time.unscaledTime - at / value;
				}
			}
		}

		bool ClipPlaying
		{
			get { return startedAt >= 0f && clip != null && (loop || Played < clip.length); }
		}

		public bool isPlaying
		{
			get { return ClipPlaying || Time.unscaledTime < oneShotsEndAt; }
		}

		// Seconds into the clip.
		public float time
		{
			get
			{
				if (!ClipPlaying)
				{
					return 0f;
				}
				return loop && clip.length > 0f ? Played % clip.length : Played;
			}
		}

		public void Play()
		{
			if (isActiveAndEnabled)
			{
				startedAt = Time.unscaledTime;
			}
		}

		public void Stop()
		{
			startedAt = -1f;
			oneShotsEndAt = -1f;
		}

		public void PlayOneShot(AudioClip oneShot, float volumeScale = 1f)
		{
			if (isActiveAndEnabled && oneShot != null && playPitch > 0f)
			{
				oneShotsEndAt = Mathf.Max(oneShotsEndAt, Time.unscaledTime + oneShot.length / playPitch);
			}
		}
	}
}

namespace UnityEngine.Audio
{
	public class AudioMixerGroup : Object
	{
	}

	// Keeps the values set on its exposed parameters.
	public class AudioMixer : Object
	{
		readonly Dictionary<string, float> values = new Dictionary<string, float>();

		public bool SetFloat(string name, float value)
		{
			values[name] = value;
			return true;
		}

		public bool GetFloat(string name, out float value)
		{
			return values.TryGetValue(name, out value);
		}
	}
}
