/*
 * Drives the trunk-open sequence one frame at a time. Start turns a press decision into the first
 * step and command. The host then calls Advance once per frame with the step it stored and the
 * current bag view, stores the returned Next, and carries out the returned Command. Every path
 * ends back in Idle, either once the trunk shows or with a report command.
 */
using System;

namespace TrunkAnywhere.Core;

/// <summary>
/// The state the host layer stores for the open sequence between reads. Idle between
/// sequences; WaitingForBackpackToClose while the backpack is still up and a close has
/// been asked, carrying how many frames the wait is still allowed to run before the
/// sequence abandons it; WaitingForTrunk while the trunk is opening, same budget, plus
/// whether the page has been asked a second time.
/// </summary>
public abstract record OpenStep
{
    /// <summary>
    /// The private constructor means only the nested records can derive from OpenStep, so the
    /// switches in OpenSequence see just these three cases.
    /// </summary>
    private OpenStep()
    {
    }

    public sealed record Idle : OpenStep;

    public sealed record WaitingForBackpackToClose(int FramesLeft) : OpenStep;

    public sealed record WaitingForTrunk(int FramesLeft, bool HasAskedAgain) : OpenStep;
}

/// <summary>
/// The result of a single step of the open sequence: the step to store for the next read
/// and the command to carry out this tick.
/// </summary>
public sealed record OpenTick(
    OpenStep Next,
    OpenCommand Command
);

/// <summary>
/// The open sequence from keypress to the trunk being up, pure over plain values.
///
/// The sequence either starts at the trunk (backpack closed: ask for the trunk right
/// away) or closes the backpack first and only asks for the trunk once it has seen the
/// backpack get out of the way.
/// </summary>
public static class OpenSequence
{
    /// <summary>
    /// FramesLeft starts at 60, so a backpack that never reads Closed ends the sequence with
    /// ReportBackpackStuck on the 60th Advance call.
    /// </summary>
    public const int CloseFrameLimit = 60;
    /// <summary>
    /// After 30 Advance calls without Trunk showing, the page is asked once more and gets another
    /// 30 frames, so the whole wait is at most 60 frames.
    /// </summary>
    public const int OpenFrameLimit = 30;

    public static OpenTick Start(PressDecision decision) => decision switch
        {
            PressDecision.OpenTrunk => new OpenTick(new OpenStep.WaitingForTrunk(OpenFrameLimit, HasAskedAgain: false),
                OpenCommand.AskForTrunk),
            PressDecision.CloseBackpackThenOpen => new OpenTick(new OpenStep.WaitingForBackpackToClose(CloseFrameLimit),
                OpenCommand.CloseBackpack),
            PressDecision.Ignore => Done(OpenCommand.None),
            _ => throw new InvalidOperationException($"unhandled press decision {decision}")
        };

    /// <summary>
    /// Idle stays Idle with no command, so the host may call Advance every frame even when no
    /// sequence is running.
    /// </summary>
    public static OpenTick Advance(OpenStep step, BagView bag) => step switch
        {
            OpenStep.Idle => Done(OpenCommand.None),
            OpenStep.WaitingForBackpackToClose waiting => AwaitClose(waiting, bag),
            OpenStep.WaitingForTrunk waiting => AwaitTrunk(waiting, bag),
            _ => throw new InvalidOperationException($"unhandled open step {step}")
        };

    private static OpenTick AwaitClose(OpenStep.WaitingForBackpackToClose waiting, BagView bag)
    {
        // Closed is checked before the budget, so a backpack that closes on its last allowed frame
        // still moves on to the trunk, with a fresh OpenFrameLimit budget.
        if(bag is BagView.Closed)
            return new OpenTick(new OpenStep.WaitingForTrunk(OpenFrameLimit, HasAskedAgain: false), OpenCommand.AskForTrunk);

        if(waiting.FramesLeft <= 1)
            return Done(OpenCommand.ReportBackpackStuck);

        return new OpenTick(waiting with { FramesLeft = waiting.FramesLeft - 1 }, OpenCommand.None);
    }

    private static OpenTick AwaitTrunk(OpenStep.WaitingForTrunk waiting, BagView bag)
    {
        if(bag is BagView.Trunk)
            return Done(OpenCommand.ReportOpened);

        if(waiting.FramesLeft > 1)
            return new OpenTick(waiting with { FramesLeft = waiting.FramesLeft - 1 }, OpenCommand.None);

        // The second ask happens once only, and only when the bag reads Closed. Any other view on
        // the last frame ends with ReportTrunkMissing.
        if(!waiting.HasAskedAgain && bag is BagView.Closed)
            return new OpenTick(new OpenStep.WaitingForTrunk(OpenFrameLimit, HasAskedAgain: true),
                OpenCommand.AskForTrunkAgain);

        return Done(OpenCommand.ReportTrunkMissing);
    }

    private static OpenTick Done(OpenCommand command) => new OpenTick(new OpenStep.Idle(), command);
}
