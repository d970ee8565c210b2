namespace Commands
{
	/// <summary>
	/// Plays a tween group and completes when the group has finished.
	/// </summary>
	public class UITweenCommand : Command
	{
		UITweenController tween;

		public UITweenCommand(UITweenController tween) : this(0f, tween)
		{
		}

		public UITweenCommand(float delay, UITweenController tween) : base(delay)
		{
			this.tween = tween;
		}

		protected override void Execute()
		{
			if (tween == null)
			{
				Complete();
				return;
			}
			tween.PlayWithCallback(Complete);
		}

		public override void Stop()
		{
			base.Stop();
			if (tween != null)
			{
				tween.StopAndReset();
			}
		}

		// The command is marked done first, so the group's finishing callback does not complete it.
		public override void SkipToEnd()
		{
			base.SkipToEnd();
			if (tween != null)
			{
				tween.ForceEnd();
			}
		}
	}
}
