/*
 * Chains commands of type T. Execute starts the first one; each command that finishes unhooks
 * itself and starts the next, until the index passes the end and the chain completes. Stop and
 * SkipToEnd act on the command at completeCount.
 */
using System.Collections.Generic;

namespace Commands
{
	/// <summary>
	/// Runs its commands one after another; completeCount is the index of the running one.
	/// </summary>
	public class GenericSerialCommand<T> : Command where T : Command
	{
		protected List<T> commands = new List<T>();

		protected int completeCount;

		public GenericSerialCommand(float delay, params T[] commands) : base(delay)
		{
			foreach (T command in commands)
			{
				Add(command);
			}
		}

		// Adds a command at the end; the same command is not taken twice.
		public virtual bool Add(T command)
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
			StartCurrent();
		}

		void StartCurrent()
		{
			if (completeCount >= commands.Count)
			{
				Complete();
				return;
			}
			// The handler is hooked before Start, so a command that completes inside Start still
			// moves the chain on.
			commands[completeCount].onComplete += OnSubcommandComplete;
			commands[completeCount].Start();
		}

		protected void OnSubcommandComplete(Command command)
		{
			command.onComplete -= OnSubcommandComplete;
			// While inProgress is false a completion only unhooks; the chain does not advance.
			if (!inProgress)
			{
				return;
			}
			completeCount++;
			StartCurrent();
		}

		public override void Stop()
		{
			if (inProgress && completeCount < commands.Count)
			{
				commands[completeCount].onComplete -= OnSubcommandComplete;
				commands[completeCount].Stop();
			}
			base.Stop();
		}

		public override void SkipToEnd()
		{
			base.SkipToEnd();
			// Each remaining command is unhooked before it is skipped, so its completion cannot
			// re-enter OnSubcommandComplete and move the index a second time.
			while (completeCount < commands.Count)
			{
				commands[completeCount].onComplete -= OnSubcommandComplete;
				commands[completeCount].SkipToEnd();
				completeCount++;
			}
		}
	}
}
