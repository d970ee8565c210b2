/*
 * Runs post-match reveal commands one after another. It raises showSkipAllButton when the first
 * reveal finishes, and showSummaryButtons when the second-to-last finishes or the player skips to
 * the summary. completeCount, kept by the serial base, serves as the index of the running reveal,
 * and both skip methods act on that entry.
 */
using Commands;
using UnityEngine;

public class PostMatchFlowCommand : GenericSerialCommand<PostMatchRevealCommand>
{
    public PostMatchFlowCommand(params PostMatchRevealCommand[] commands) : base(0, commands)
    {
        foreach(PostMatchRevealCommand command in commands)
        {
            // Each command's handler removes itself after the first completion, so each event
            // fires at most once per command.
            command.onComplete += onCommandComplete;
        }
    }

    public event System.Action showSkipAllButton;
    public event System.Action showSummaryButtons;

    public int GetCompleteCount(){ return completeCount; }

    public void InsertCommand(int index, PostMatchRevealCommand command)
    {
        commands.Insert(index, command);
        // An insert at or before the current position shifts the count up so it still names the
        // same command; with a count of 2, inserting at 1 gives 3.
        if (completeCount >= index)
        {
            completeCount++;
        }
    }

    void onCommandComplete(Command command)
    {
        command.onComplete -= onCommandComplete;
        if (command == commands[0] && showSkipAllButton != null)
        {
            showSkipAllButton();
        }
        // The last command is taken as the summary, so finishing the one before it means the
        // summary comes next.
        if (commands.Count > 1 && command == commands[commands.Count - 2] && showSummaryButtons != null)
        {
            showSummaryButtons();
        }
    }

    public void SkipToNextInCurrentReveal()
    {
        // Skipping is allowed only after the first reveal has finished and while a command is
        // still at the current index.
        if(completeCount > 0 && commands.Count > completeCount)
        {
            commands[completeCount].SkipToNext();
        }
    }

    public void SkipToSummary()
    {
        if (completeCount > 0 && commands.Count-1 > completeCount)
        {
            commands[completeCount].onComplete -= OnSubcommandComplete;
            // Every reveal from the current one up to the last is ended instantly. The completion
            // handler then moves onto the last command, which is started as the summary.
            while (completeCount < commands.Count-1)
            {
                commands[completeCount].SkipToEnd();
                completeCount++;
            }
            commands[completeCount].onComplete += OnSubcommandComplete;
            commands[completeCount].Start();

            if(showSummaryButtons != null)
            {
                showSummaryButtons();
            }
        }
    }
}
