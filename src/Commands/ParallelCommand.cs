using System.Collections.Generic;

namespace Commands
{
	/// <summary>
	/// Starts all its commands at once and completes when the last of them has completed.
	/// </summary>
	public class ParallelCommand : Command
	{
		protected List<Command> commands = new List<Command>();

		protected int completeCount;

		public ParallelCommand(params Command[] commands) : this(0f, commands)
		{
		}

		public ParallelCommand(float delay, params Command[] commands) : base(delay)
		{
			foreach (Command command in commands)
			{
				Add(command);
			}
		}

		public virtual bool Add(Command command)
		{
			if (command == null || commands.Contains(command))
			{
				return false;
			}
			commands.Add(command);
			return true;
		}

		protected override void Execute()
		{
			completeCount = 0;
			if (commands.Count == 0)
			{
				Complete();
				return;
			}
			// A command may complete inside Start, so the list is walked from a copy.
			foreach (Command command in new List<Command>(commands))
			{
				command.onComplete += OnSubcommandComplete;
				command.Start();
			}
		}

		protected void OnSubcommandComplete(Command command)
		{
			command.onComplete -= OnSubcommandComplete;
			completeCount++;
			if (completeCount >= commands.Count)
			{
				Complete();
			}
		}

		public override void Stop()
		{
			foreach (Command command in commands)
			{
				command.onComplete -= OnSubcommandComplete;
				command.Stop();
			}
			base.Stop();
		}

		public override void SkipToEnd()
		{
			base.SkipToEnd();
			foreach (Command command in commands)
			{
				command.onComplete -= OnSubcommandComplete;
				command.SkipToEnd();
			}
			completeCount = commands.Count;
		}
	}
}
