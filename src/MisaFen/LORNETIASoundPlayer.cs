#define DEBUG

using UnityEngine;
using System.Collections;
using UnityEngine.SceneManagement;
using UnityEngine.Audio;
using System.Linq;
using System.Collections.Generic;

namespace MisaFen
{

        public class LORNETIASoundPlayer : Singleton<LORNETIASoundPlayer>
        {
                // main game/battle list
                public AudioClip ErrorSound;
                public AudioClip clickSound1;
                public AudioClip clickSound2;
                public AudioClip[] ImpactSoundsForRandom;
                public AudioClip[] GenericSoundList;
                public SoundArray[] SoundArrayList;
                public SFXPitchGroup[] SFXPitchGroupList;
                public AudioClip ExpLoopSound;

                #region Volume
                public const float VolumeMinimumValue = 0.0f;
                public const float VolumeMaximumValue = 1.0f;
                public const float VolumeDefaultValue = 1.0f;
                public const string SFX_VOLUME_KEY = "SFX_Volume";
                #endregion

                // Allows for multiple sound per index using SoundArrayList.cs
                public bool enable_sound_array_list = false;

                public List<AudioSource> AudioSources = new List<AudioSource>();
                public List<AudioSource> LoopAudioSources = new List<AudioSource>();

                // package sound
                public Dictionary<PlayerType, List<AudioClip>[]> AbilityClips = new Dictionary<PlayerType, List<AudioClip>[]>();
                public Dictionary<string, List<AudioClip>> PackageClips = new Dictionary<string, List<AudioClip>>();

                private const int MAX_TRACKED_AUDIO_SOURCES = 50;
                //Used when no AudioSource is passed in to the PlaySounnd functions
                private AudioSource defaultAudioSource;

                //Used for GUI sounds that are unknown and should
                //only occur once in a given period
                private AudioSource guiAudioSource;

                private AudioMixerGroup outputAudioMixerGroup;

                // default values
                private const int default_maxPlayingCount = 20;
                private const int default_maxPlayingCountThisFrame = 1;
                private const float default_alreadyPlayingTimeThreshold = 0.01f;

                #region Unity Methods
                // ***************
                // Unity Methods
                // ***************
                private void Start()
                {
                        LORNETIAResourceManager.FixAudioMixers(this.gameObject);
                        SceneManager.sceneLoaded += new UnityEngine.Events.UnityAction<Scene, LoadSceneMode>(PackageDictReset);
                        SceneManager.sceneLoaded += new UnityEngine.Events.UnityAction<Scene, LoadSceneMode>(AbilityPackageReset);

                        AudioSource[] audiolist = GetComponents<AudioSource>();
                        List<AudioSource> templist = audiolist.ToList<AudioSource>();
                        AudioSources = templist;

                        InitAbilityDict();

                        if (AudioSources != null && AudioSources.Count > 0 && AudioSources[0] != null)
                        {
                                outputAudioMixerGroup = AudioSources[0].outputAudioMixerGroup;
                        }

                }

                public bool DebugPrintAudio = false;

                public float GetVolumeInSetting()
                {
                        float Volume = ((float)PlayerPrefs.GetFloat("SFX_Volume", 1.0f));
                        return Volume;
                }

                public void PlayOneShot(AudioClip clip, bool randomPitch = false)
                {
                        AudioSource source = GetAvailableSource(clip, null, true, default_maxPlayingCount, default_maxPlayingCountThisFrame, default_alreadyPlayingTimeThreshold);

                        if (source != null)
                        {
                                if (randomPitch)
                                {
                                        source.pitch = Random.Range(0.5f, 1.5f);
                                }
                                source.PlayOneShot(clip);
                        }
                }

                public void PlayOneShotWithPitchControl(AudioClip clip, float pitchAdjust = 0.0f, bool useCustomPitch = false)
                {
                        useCustomPitch = pitchAdjust != 0.0f ? true : false;

                        AudioSource source = GetAvailableSource(clip, null, true, default_maxPlayingCount, default_maxPlayingCountThisFrame, default_alreadyPlayingTimeThreshold);

                        if (source != null)
                        {
                                if (useCustomPitch)
                                {
                                        source.pitch = pitchAdjust;
                                }
                                source.PlayOneShot(clip);

                                // if custom pitch then reset
                                if (source.pitch != 1.0f)
                                {
                                        StartCoroutine(ResetAudioPitch(source, clip));
                                }
                        }

                }

                private IEnumerator ResetAudioPitch(AudioSource audio, AudioClip clip)
                {
                        yield return new WaitForSeconds(clip.length);
                        audio.pitch = 1.0f;
                }

                public void Play(AudioClip clip, bool randomPitch = false)
                {
                        AudioSource source = GetAvailableSource(clip, null, true, default_maxPlayingCount, default_maxPlayingCountThisFrame, default_alreadyPlayingTimeThreshold);
                        if (source != null)
                        {
                                source.clip = clip;

                                if (randomPitch)
                                {
                                        source.pitch = Random.Range(0.5f, 1.5f);
                                }
                                source.Play();
                        }
                }

                public AudioSource PlayGUISound(AudioClip audioclip, bool oneshot = true, bool loop = false, float pitch = 1.0f)
                {
                        AudioSource tSource;

                        if (oneshot)
                        {
                                if (guiAudioSource == null)
                                {
                                        guiAudioSource = this.gameObject.AddComponent(typeof(AudioSource)) as AudioSource;

                                        guiAudioSource.outputAudioMixerGroup = outputAudioMixerGroup;
                                }
                                tSource = guiAudioSource;
                        }
                        else
                        {
                                tSource = GetAvailableSource(audioclip, null, true, default_maxPlayingCount, default_maxPlayingCountThisFrame, default_alreadyPlayingTimeThreshold);
                        }

                        return PlaySound(tSource, audioclip, oneshot, loop, false, pitch);
                }

                public AudioSource PlayGUISound(string audioclipResource, bool oneshot = true, bool loop = false, float pitch = 1.0f)
                {
                        AudioClip clip = LORNETIAResourceManager.Instance.LoadResource(audioclipResource) as AudioClip;
                        if (clip != null)
                        {
                                return PlayGUISound(clip, oneshot, loop, pitch);
                        }
                        return null;
                }

                public AudioSource PlaySound(string audioclipResource, bool oneshot = true, bool loop = false, bool dontPlayIfAlreadyPlaying = false, float pitch = 1.0f)
                {
                        AudioClip clip = LORNETIAResourceManager.Instance.LoadResource(audioclipResource) as AudioClip;
                        if (clip != null)
                        {
                                return PlaySound(clip, oneshot, loop, dontPlayIfAlreadyPlaying, pitch);
                        }

                        return null;
                }

                public AudioSource PlaySound(AudioClip audioclip, bool oneshot = true, bool loop = false, bool dontPlayIfAlreadyPlaying = false, float pitch = 1.0f)
                {
                        AudioSource tSource;

                        if (oneshot)
                        {
                                if (defaultAudioSource == null)
                                {
                                        defaultAudioSource = this.gameObject.AddComponent(typeof(AudioSource)) as AudioSource;

                                        defaultAudioSource.outputAudioMixerGroup = outputAudioMixerGroup;
                                }

                                tSource = defaultAudioSource;
                        }
                        else
                        {
                                tSource = GetAvailableSource(audioclip, null, true, default_maxPlayingCount, default_maxPlayingCountThisFrame, default_alreadyPlayingTimeThreshold);
                        }

                        return PlaySound(tSource, audioclip, oneshot, loop, dontPlayIfAlreadyPlaying, pitch);
                }

                public AudioSource PlaySound(GameObject obj, string audioclipResource, bool oneshot = true, bool loop = false, bool dontPlayIfAlreadyPlaying = false, float pitch = 1.0f)
                {
                        AudioClip clip = LORNETIAResourceManager.Instance.LoadResource(audioclipResource) as AudioClip;
                        if (clip != null)
                        {
                                return PlaySound(obj, clip, oneshot, loop, dontPlayIfAlreadyPlaying, pitch);
                        }

                        return null;
                }

                #region GameObject PlaySound functions
                public AudioSource PlaySound(GameObject obj, AudioClip audioclip, bool oneshot = true, bool loop = false, bool dontPlayIfAlreadyPlaying = false, float pitch = 1.0f)
                {
                        AudioSource tSource;

                        if (oneshot)
                        {
                                tSource = obj.GetComponent(typeof(AudioSource)) as AudioSource;

                                if (tSource == null)
                                {
                                        tSource = obj.AddComponent(typeof(AudioSource)) as AudioSource;
                                }

                                if (tSource != null)
                                {
                                        tSource.outputAudioMixerGroup = outputAudioMixerGroup;
                                }
                        }
                        else
                        {
                                tSource = GetAvailableSource(audioclip, obj, true, default_maxPlayingCount, default_maxPlayingCountThisFrame, default_alreadyPlayingTimeThreshold);
                        }

                        return PlaySound(tSource, audioclip, oneshot, loop, dontPlayIfAlreadyPlaying, pitch);
                }

                public AudioSource PlaySound(AudioSource audiosource, string audioclipResource, bool oneshot = true, bool loop = false, bool dontPlayIfAlreadyPlaying = false, float pitch = 1.0f)
                {
                        if (audiosource == null)
                        {
                                return null;
                        }
                        AudioClip clip = LORNETIAResourceManager.Instance.LoadResource(audioclipResource) as AudioClip;
                        if (clip != null)
                        {
                                return PlaySound(audiosource, clip, oneshot, loop, dontPlayIfAlreadyPlaying, pitch);
                        }

                        return null;
                }

                public AudioSource PlaySound(AudioSource audiosource, AudioClip audioclip, bool oneshot = true, bool loop = false, bool dontPlayIfAlreadyPlaying = false, float pitch = 1.0f)
                {
                        if (audiosource == null)
                        {
                                return null;
                        }

                        if (dontPlayIfAlreadyPlaying && audiosource.clip == audioclip)
                        {
                                if (audiosource.isPlaying)
                                {
                                        return audiosource;
                                }
                        }

                        audiosource.enabled = true;

                        if (oneshot)
                        {
                                audiosource.PlayOneShot(audioclip);
                        }
                        else
                        {
                                audiosource.clip = audioclip;
                                audiosource.Play();
                        }

                        audiosource.loop = (loop && !oneshot);
                        audiosource.pitch = pitch;

                        return audiosource;
                }
                #endregion

                public void StopSound(AudioClip clip)
                {
                        foreach (AudioSource source in AudioSources)
                        {
                                if (source != null && source.clip == clip)
                                {
                                        source.Stop();
                                }
                        }
                }

                public void PlayLoopSound(AudioClip clip)
                {
                        AudioSource source = GetAvailableLoopSource();

                        if (source == null)
                        {
                                source = this.gameObject.AddComponent<AudioSource>();
                                LoopAudioSources.Add(source);
                                source.outputAudioMixerGroup = AudioSources[0].outputAudioMixerGroup;
                                source.loop = true;
                        }

                        source.clip = clip;
                        source.Play();
                }

                public void StopLoopSound(AudioClip clip)
                {
                        foreach (AudioSource source in LoopAudioSources)
                        {
                                if (source.clip == clip)
                                {
                                        source.Stop();
                                }
                        }
                }
                #endregion

                public void PlayIndexedGenericSound(int index, float pitchAdjust = 0.0f)
                {
                        if (SoundArrayList.Length > index && enable_sound_array_list && SoundArrayList[index].sounds.Length > 0)
                        {
                                int randIndex = Random.Range(0, SoundArrayList[index].sounds.Length);
                                PlayOneShot(SoundArrayList[index].sounds[randIndex]);
                        }
                        else if (GenericSoundList.Length > index)
                        {
                                PlayOneShotWithPitchControl(GenericSoundList[index], pitchAdjust);
                        }
                }

                public void PlayRandomImpactSound()
                {
                        int index = Random.Range(0, ImpactSoundsForRandom.Length);
                        PlayOneShot(ImpactSoundsForRandom[index]);
                }

                #region Private Helper Methods

                private AudioSource GetAvailableSource(AudioClip audioclip, GameObject go = null, bool allocateNew = true, int maxPlayingCount = default_maxPlayingCount, int maxPlayingCountThisFrame = default_maxPlayingCountThisFrame, float alreadyPlayingTimeThreshold = default_alreadyPlayingTimeThreshold)
                {
                        if (go == null)
                                go = this.gameObject;

                        int playingCount = 0;
                        int playingCountThisFrame = 0;
                        int avaliableIndex = -1;

                        for (int i = AudioSources.Count - 1; i >= 0; i--)
                        {
                                if (AudioSources[i] != null && AudioSources[i].gameObject == go)
                                {
                                        if (AudioSources[i].isPlaying == false)
                                        {
                                                if (avaliableIndex < 0)
                                                {
                                                        avaliableIndex = i;
                                                }
                                        }
                                        else // if playing
                                        {
                                                playingCount++;

                                                if (AudioSources[i].clip == audioclip)
                                                {
                                                        if (alreadyPlayingTimeThreshold < 0 || AudioSources[i].time < alreadyPlayingTimeThreshold)
                                                        {
                                                                playingCountThisFrame++;
                                                        }
                                                }
                                        }
                                }
                        }
                        AudioSource source;

                        if ((maxPlayingCount < 0 || playingCount < maxPlayingCount) && (maxPlayingCountThisFrame < 0 || playingCountThisFrame < maxPlayingCountThisFrame))
                        {
                                if (avaliableIndex >= 0)
                                {
                                        source = AudioSources[avaliableIndex];
                                        AudioSources.RemoveAt(avaliableIndex);
                                        AudioSources.Insert(0, source);

                                        source.loop = false;
                                        source.pitch = 1.0f;
                                        return source;
                                }
                                else if (allocateNew)
                                {
                                        return AllocateTrackedAudioSource(go);
                                }
                        }

                        return null;
                }

                private AudioSource AllocateTrackedAudioSource(GameObject go = null)
                {
                        if (go == null)
                                go = this.gameObject;

                        AudioSource audiosource = go.AddComponent(typeof(AudioSource)) as AudioSource;
                        audiosource.outputAudioMixerGroup = outputAudioMixerGroup;
                        AudioSources.Insert(0, audiosource);
                        EnforceMaxTrackedAudioSources();

                        return audiosource;
                }

                private void EnforceMaxTrackedAudioSources()
                {
                        for (int i = AudioSources.Count - 1; AudioSources.Count > MAX_TRACKED_AUDIO_SOURCES && i >= 0; i--)
                        {
                                if (AudioSources[i] == null)
                                {
                                        AudioSources.RemoveAt(i);
                                }
                                else if (AudioSources[i].loop == false || AudioSources[i].isPlaying == false)
                                {
                                        Destroy(AudioSources[i]);
                                        AudioSources.RemoveAt(i);
                                }
                        }

                        for (int i = AudioSources.Count - 1; AudioSources.Count > MAX_TRACKED_AUDIO_SOURCES && i >= 0; i--)
                        {
                                if (AudioSources[i] != null)
                                {
                                        Destroy(AudioSources[i]);
                                }
                                AudioSources.RemoveAt(i);
                        }
                }

                public void AbilityPackageReset(Scene scenename, LoadSceneMode SceneMode)
                {
                        if (scenename.name == "FrontEndScene")
                        {
                                InitAbilityDict();
                        }
                }

                private void InitAbilityDict()
                {
                        AbilityClips.Clear();

                        List<AudioClip>[] _t_list = new List<AudioClip>[3];
                        AbilityClips.Add(PlayerType.User, _t_list);

                        List<AudioClip>[] _c_list = new List<AudioClip>[3];
                        AbilityClips.Add(PlayerType.Opponent, _c_list);

                }

                public void AbilityPackageSoundInit(PlayerType _p, int _ability_index, AudioClip[] _clips)
                {
                        AbilityClips[_p][_ability_index] = _clips.ToList<AudioClip>();
                }

                public void PlayAbilitySoundFromPackage(AbilityState _ab, int _nth)
                {
                        if (!AbilityClips.ContainsKey(_ab.Owner))
                        {
                                return;
                        }
                        AudioClip _clip = AbilityClips[_ab.Owner][_ab.Index] == null || AbilityClips[_ab.Owner][_ab.Index].Count <= _nth ? null : AbilityClips[_ab.Owner][_ab.Index][_nth];

                        if (_clip != null)
                        {
                                PlayOneShot(_clip);
                        }
                }

                public void PackageDictReset(Scene scenename, LoadSceneMode SceneMode)
                {
                        if (scenename.name == "FrontEndScene")
                        {
                                PackageClips.Clear();
                        }
                }


                public void PackageSoundInit(string _ssGroupId, AudioClip[] _clips)
                {
                        if (!PackageClips.ContainsKey(_ssGroupId))
                        {
                                PackageClips.Add(_ssGroupId, _clips.ToList<AudioClip>());
                        }
                }


                public void PlayPackageSound(string _ssGroupId, int _nth)
                {

                        if (!PackageClips.ContainsKey(_ssGroupId))
                        {
                                return;
                        }
                        AudioClip _clip = PackageClips[_ssGroupId].Count <= _nth ? null : PackageClips[_ssGroupId][_nth];

                        if (_clip != null)
                        {
                                PlayOneShot(_clip);
                        }
                }

                private AudioSource GetAvailableLoopSource()
                {
                        foreach (AudioSource source in LoopAudioSources)
                        {
                                if (!source.isPlaying)
                                {
                                        return source;
                                }
                        }
                        return null;
                }

                public void PlayErrorSound()
                {
                        PlayOneShot(ErrorSound);
                }

                public void PlayClickSound1()
                {
                        PlayOneShot(clickSound1);
                }

                public void PlayClickSound2()
                {
                        PlayOneShot(clickSound2);

                }

                public void PlayExpBarSound(bool trigger)
                {
                        if (trigger)
                        {
                                PlayLoopSound(ExpLoopSound);
                        }
                        else
                        {
                                StopLoopSound(ExpLoopSound);
                        }
                }


                public float GetSFXPitch(int index)
                {
                        if (SFXPitchGroupList.Length <= index)
                        {
                                return 1.0f;
                        }

                        if (SFXPitchGroupList[index].pitch > SFXPitchGroupList[index].pitch_max)
                        {
                                SFXPitchGroupList[index].ResetPitch();
                        }

                        float currentPitch = SFXPitchGroupList[index].pitch;

                        SFXPitchGroupList[index].IncrementPitch();


                        return currentPitch;
                }

                public void ResetSFXPitchList()
                {
                        for (int i = 0; i < SFXPitchGroupList.Length; i++)
                        {
                                SFXPitchGroupList[i].ResetPitch();
                        }

                }

                public void ResetRandomPitch()
                {
                        foreach (var _s in AudioSources)
                        {
                                if (_s != null)
                                {
                                        _s.pitch = 1f;
                                }
                        }
                }


                private void Update()
                {
#if DEBUG
                        if (DebugPrintAudio)
                        {
                                AudioSource[] t = FindObjectsOfType(typeof(AudioSource)) as AudioSource[];
                                foreach (AudioSource source in t)
                                {
                                        if (source.gameObject.name == "LORNETIAMusicController")
                                        {
                                                return;
                                        }
                                        if (source.isPlaying)
                                        {
                                        }
                                }
                        }
#endif
                }

                #endregion

        }

}
