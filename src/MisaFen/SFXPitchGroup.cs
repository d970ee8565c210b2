using System;

namespace MisaFen
{
	/// <summary>
	/// A sound that plays higher each time, from pitch_min by pitch_step, until it passes pitch_max
	/// and starts again (a combo's rising notes).
	/// </summary>
	[Serializable]
	public class SFXPitchGroup
	{
		public float pitch_min = 1f;
		public float pitch_max = 2f;
		public float pitch_step = 0.1f;
		public float pitch = 1f;

		public void ResetPitch()
		{
			pitch = pitch_min;
		}

		public void IncrementPitch()
		{
			pitch += pitch_step;
		}
	}
}
