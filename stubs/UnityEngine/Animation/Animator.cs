// Stand-in for the engine's Animator and the controller, state and clip facts it reports. With no
// state graph, an Animator keeps the parameters it is given and the state it was told to play;
// that state's normalized time runs on with the frame loop's Time, at the Animator's speed.
using System.Collections.Generic;

namespace UnityEngine
{
	public enum AnimatorCullingMode { AlwaysAnimate = 0, CullUpdateTransforms = 1, CullCompletely = 2 }

	public class RuntimeAnimatorController : Object
	{
		public AnimationClip[] animationClips = new AnimationClip[0];
	}

	public struct AnimatorStateInfo
	{
		readonly string name;
		readonly float time;
		readonly float clipLength;

		internal AnimatorStateInfo(string name, float time, float clipLength)
		{
			this.name = name ?? "";
			this.time = time;
			this.clipLength = clipLength;
		}

		// A state is named alone or by its layer path ("Base Layer.M_Idle").
		public bool IsName(string stateName)
		{
			return name == stateName || (name != "" && stateName != null && stateName.EndsWith("." + name));
		}

		public float length
		{
			get { return clipLength; }
		}

		public float normalizedTime
		{
			get { return clipLength > 0f ? time / clipLength : 0f; }
		}
	}

	public struct AnimatorClipInfo
	{
		readonly AnimationClip playing;

		internal AnimatorClipInfo(AnimationClip clip)
		{
			playing = clip;
		}

		public AnimationClip clip
		{
			get { return playing; }
		}
	}

	public class StateMachineBehaviour : ScriptableObject
	{
		public virtual void OnStateEnter(Animator animator, AnimatorStateInfo stateInfo, int layerIndex)
		{
		}

		public virtual void OnStateUpdate(Animator animator, AnimatorStateInfo stateInfo, int layerIndex)
		{
		}

		public virtual void OnStateExit(Animator animator, AnimatorStateInfo stateInfo, int layerIndex)
		{
		}
	}

	public class Animator : Behaviour
	{
		readonly Dictionary<string, object> parameters = new Dictionary<string, object>();
		float playSpeed = 1f;
		string state = "";
		float stateTime;
		float lastTime;

		public RuntimeAnimatorController runtimeAnimatorController;
		public AnimatorCullingMode cullingMode;

		// Runs the state's time on to now at the speed that held since the last look.
		void Advance()
		{
			stateTime += (Time.time - lastTime) * playSpeed;
			lastTime = Time.time;
		}

		public float speed
		{
			get { return playSpeed; }
			set
			{
				Advance();
				playSpeed = value;
			}
		}

		public void Play(string stateName, int layer = -1, float normalizedTime = 0f)
		{
			state = stateName ?? "";
			lastTime = Time.time;
			AnimationClip clip = CurrentClip();
			stateTime = clip != null ? normalizedTime * clip.length : 0f;
		}

		// The controller's clip of the state's name, if it has one.
		AnimationClip CurrentClip()
		{
			if (runtimeAnimatorController == null || state == "")
			{
				return null;
			}
			foreach (AnimationClip clip in runtimeAnimatorController.animationClips)
			{
				if (clip != null && clip.name == state)
				{
					return clip;
				}
			}
			return null;
		}

		public AnimatorStateInfo GetCurrentAnimatorStateInfo(int layerIndex)
		{
			Advance();
			AnimationClip clip = CurrentClip();
			return new AnimatorStateInfo(state, stateTime, clip != null ? clip.length : 0f);
		}

		public AnimatorClipInfo[] GetCurrentAnimatorClipInfo(int layerIndex)
		{
			AnimationClip clip = CurrentClip();
			return clip == null ? new AnimatorClipInfo[0] : new[] { new AnimatorClipInfo(clip) };
		}

		// No transition is ever under way.
		public AnimatorClipInfo[] GetNextAnimatorClipInfo(int layerIndex)
		{
			return new AnimatorClipInfo[0];
		}

		// Only the base layer plays.
		public float GetLayerWeight(int layerIndex)
		{
			return layerIndex == 0 ? 1f : 0f;
		}

		T Get<T>(string name)
		{
			object value;
			return parameters.TryGetValue(name, out value) && value is T ? (T)value : default(T);
		}

		public void SetTrigger(string name)
		{
			parameters[name] = true;
		}

		public void ResetTrigger(string name)
		{
			parameters[name] = false;
		}

		public void SetBool(string name, bool value)
		{
			parameters[name] = value;
		}

		public bool GetBool(string name)
		{
			return Get<bool>(name);
		}

		public void SetInteger(string name, int value)
		{
			parameters[name] = value;
		}

		public int GetInteger(string name)
		{
			return Get<int>(name);
		}

		public void SetFloat(string name, float value)
		{
			parameters[name] = value;
		}

		public float GetFloat(string name)
		{
			return Get<float>(name);
		}
	}
}
