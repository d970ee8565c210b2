// Stand-in for the engine's AnimationClip and the events marked on it, which the engine would send
// to the animated object's scripts by function name.
namespace UnityEngine
{
	public class AnimationClip : Object
	{
		public float length;
		public AnimationEvent[] events = new AnimationEvent[0];
	}

	public class AnimationEvent
	{
		public string functionName = "";
		public float time;
		public int intParameter;
		public float floatParameter;
		public AnimatorClipInfo animatorClipInfo;
	}
}
