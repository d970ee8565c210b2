namespace Commands
{
	/// <summary>
	/// Runs any commands one after another.
	/// </summary>
	public class SerialCommand : GenericSerialCommand<Command>
	{
		public SerialCommand() : base(0f)
		{
		}

		public SerialCommand(params Command[] commands) : base(0f, commands)
		{
		}

		public SerialCommand(float delay, params Command[] commands) : base(delay, commands)
		{
		}
	}
}
