/*
 * Each Update drains the page's queued messages, reports unpaid items kept out of the trunk, and
 * then either handles a fresh key press or moves an opening already under way one step on. The
 * opening is a small state machine: OpenSequence turns the current OpenStep plus a fresh bag
 * reading into an OpenTick, and Run stores its next step and carries out its one command through
 * GameTrunk. Only one opening runs at a time, and _step is put back to Idle whenever a step
 * throws.
 */
using System;
using GameCore.HotUpdate;
using TrunkAnywhere.Core;
using UnityEngine;

namespace TrunkAnywhere.Adapters;

// Runs once per frame: answers the page's messages, reports refused moves, and turns a key press
// into the steps that open the trunk.
internal sealed class TrunkSession
{
    private readonly GameTrunk _game;
    private readonly Action<string> _log;
    /// <summary>
    /// Left at KeyCode.None until UseKey is called, which keeps the key off.
    /// </summary>
    private KeyCode _trunkKey;
    private bool _hasCheckedKeyBinding;
    private OpenStep _step = new OpenStep.Idle();

    public TrunkSession(GameTrunk game, Action<string> log)
    {
        _game = game;
        _log = log;
    }

    public void UseKey(KeyCode trunkKey)
    {
        _trunkKey = trunkKey;
        // A new key gets its own one-time check against the game's bindings.
        _hasCheckedKeyBinding = false;
    }

    public void Update()
    {
        AnswerPage();
        ReportRefusedMoves();
        if (_trunkKey != KeyCode.None && Input.GetKeyDown(_trunkKey))
        {
            Press();
            // Returning here skips Advance for this frame, so a press never both starts and
            // advances an opening in the same frame.
            return;
        }
        if (_step is not OpenStep.Idle)
        {
            Advance();
        }
    }

    private void AnswerPage()
    {
        // Drains every queued message each frame; the queue is filled by the web view hook.
        while (PageMessages.TryTake(out var message))
        {
            switch (message)
            {
                case PageMessage.TakeAllToTrunk:
                    AnswerTakeAll();
                    break;
                case PageMessage.Diag diag:
                    _log("page: " + diag.Text);
                    break;
                case PageMessage.Unknown unknown:
                    _log("page sent a message this version does not know: " + unknown.Text);
                    break;
                default:
                    // This throws out of Update, so the rest of the queue, the refused-move report
                    // and the key are skipped for this frame.
                    throw new InvalidOperationException("unhandled page message " + message);
            }
        }
    }

    private void AnswerTakeAll()
    {
        // Any failure here is logged and dropped, so one bad Take All never stops later page
        // messages from being answered.
        try
        {
            var decision = TakeAllToTrunk.Decide(_game.ReadTakeAll(), VehicleConfig.TrunkOwnerId);
            _log($"take all to trunk: {decision}");
            switch (decision)
            {
                case TakeAllDecision.Move move:
                    _game.MoveBag(move.FromOwnerId, move.ToOwnerId);
                    break;
                case TakeAllDecision.RefuseUnpaid:
                    _game.ShowMoveRefused();
                    break;
                case TakeAllDecision.Ignore:
                    break;
                default:
                    throw new InvalidOperationException($"unhandled take all decision {decision}");
            }
        }
        catch (Exception ex)
        {
            _log($"take all to trunk failed: {ex}");
        }
    }

    private void ReportRefusedMoves()
    {
        var blocked = UnpaidGuard.TakeBlocked();
        if (blocked.Count == 0)
        {
            return;
        }
        _log($"kept {blocked.Count} unpaid item(s) out of the trunk: {string.Join(", ", blocked)}");
        // One refresh and one pop text per frame, however many items were kept out.
        _game.ShowMoveRefused();
    }

    private void Press()
    {
        if (_step is not OpenStep.Idle)
        {
            _log("press: ignored, the trunk is still being opened");
            return;
        }
        try
        {
            var read = _game.Read();
            var decision = TrunkPress.Decide(read);
            _log($"press: {decision}{OpenWindowsNote(decision)}");
            WarnOnceIfKeyTaken(read);
            // Start is given the decision even when the press is ignored; Run then stores the
            // tick's step and issues its command.
            Run(OpenSequence.Start(decision));
        }
        catch (Exception ex)
        {
            // Resetting to Idle keeps a failed press from locking out every later press.
            _step = new OpenStep.Idle();
            _log($"press failed: {ex}");
        }
    }

    private void Advance()
    {
        try
        {
            Run(OpenSequence.Advance(_step, _game.ReadBag()));
        }
        catch (Exception ex)
        {
            _step = new OpenStep.Idle();
            _log($"opening the trunk failed: {ex}");
        }
    }

    private void Run(OpenTick tick)
    {
        // The step is stored before the command runs, so the next frame's Advance starts from it;
        // if the command throws, the caller's catch resets it to Idle.
        _step = tick.Next;
        switch (tick.Command)
        {
            case OpenCommand.None:
                return;
            case OpenCommand.CloseBackpack:
                _game.CloseBackpack();
                return;
            case OpenCommand.AskForTrunk:
                _game.AskForTrunk();
                return;
            case OpenCommand.AskForTrunkAgain:
                _log($"the trunk view did not show within {OpenSequence.OpenFrameLimit} frames, asking once more");
                _game.AskForTrunk();
                return;
            case OpenCommand.ReportOpened:
                _log("trunk view open");
                return;
            case OpenCommand.ReportBackpackStuck:
                _log($"your backpack did not close within {OpenSequence.CloseFrameLimit} frames, so the trunk was not opened");
                return;
            case OpenCommand.ReportTrunkMissing:
                _log($"the trunk view did not show after two asks, or opened without the mod seeing it; bag screen now {_game.ReadBag()}");
                return;
            default:
                throw new InvalidOperationException("unhandled open command " + tick.Command);
        }
    }

    // Names what else is open when a press is ignored for a reason.
    private string OpenWindowsNote(PressDecision decision)
    {
        // Only ignored presses get the list, and it is left off when the reason is NoGame.
        if (decision is not PressDecision.Ignore ignore || ignore.Reason == IgnoreReason.NoGame)
        {
            return "";
        }
        return ", open: " + _game.OpenWindowNames();
    }

    // Checked once per key, at the first press inside a game.
    private void WarnOnceIfKeyTaken(PressRead read)
    {
        // Presses outside a game don't use up the one check, since the flag is set only for an
        // InGame read.
        if (_hasCheckedKeyBinding || read is not PressRead.InGame)
        {
            return;
        }
        _hasCheckedKeyBinding = true;
        if (_game.IsKeyTakenByGame(_trunkKey))
        {
            _log($"{_trunkKey} is also bound to one of the game's own actions; pick another TrunkKey or rebind that action in the game's key settings");
        }
    }
}
