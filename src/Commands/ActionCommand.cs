using System;

namespace Commands
{
	/// <summary>
	/// Calls an action and completes at once.
	/// </summary>
	public class ActionCommand : Command
	{
		Action action;

		bool done;

		public ActionCommand(Action action, float delay = 0f) : base(delay)
		{
			this.action = action;
		}

		protected override void Execute()
		{
			Run();
			Complete();
		}

		// Skipping still calls the action once, since its effect is part of the end state.
		public override void SkipToEnd()
		{
			base.SkipToEnd();
			Run();
		}

		void Run()
		{
			if (!done && action != null)
			{
				done = true;
				action();
			}
		}
	}
}
