using Commands;
using System.Collections.Generic;

/// <summary>
/// Reveal step made of subcommands. Some of them are marked as places where a skip stops.
/// </summary>
public class PostMatchRevealCommand : SerialCommand
{
    /// <summary>
    /// Runs parallel to the commands list, one flag per added command, so both must always grow
    /// together.
    /// </summary>
    List<bool> skipPoints = new List<bool>();

    public PostMatchRevealCommand() : base()
    {
    }

    public virtual void SkipToNext()
    {
        if (!inProgress) return;

        // Skip to next skip point...
        commands[completeCount].onComplete -= OnSubcommandComplete;
        // Ends subcommands instantly up to and including the next skip point. If none is marked,
        // it ends all of them.
        while (completeCount < commands.Count)
        {
            commands[completeCount].SkipToEnd();
            if (skipPoints[completeCount]) break;
            completeCount++;
        }

        // Resumes normal flow after the skip point, or completes the whole step if everything was
        // skipped.
        if (completeCount < commands.Count)
        {
            OnSubcommandComplete(commands[completeCount]);
        }
        else
        {
            Complete();
        }
    }

    public virtual bool Add(Command command, bool isNextSkipPoint = false)
    {
        bool success = base.Add(command);
        
        // Add to our skip point list as well only if the base add was successful...
        if (success) skipPoints.Add(isNextSkipPoint);

        return success;
    }
}
