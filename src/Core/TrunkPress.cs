/*
 * Turns one read of the game at a key press into a press decision: the ignore reasons are checked
 * in the order of IgnoreReason, then the bag view picks how the trunk is opened.
 */
using System;

namespace TrunkAnywhere.Core;

public static class TrunkPress
{
    public static PressDecision Decide(PressRead read)
    {
        if (read is not PressRead.InGame { State: var state })
            return new PressDecision.Ignore(IgnoreReason.NoGame);
        if (state.Stage == WorldStage.AfterDisaster)
            return new PressDecision.Ignore(IgnoreReason.AfterDisaster);
        if (state.IsTyping)
            return new PressDecision.Ignore(IgnoreReason.Typing);
        if (state.IsGameInputOff)
            return new PressDecision.Ignore(IgnoreReason.GameInputOff);
        if (!state.HasVehicle)
            return new PressDecision.Ignore(IgnoreReason.NoVehicle);
        if (state.IsOtherWindowOpen)
            return new PressDecision.Ignore(IgnoreReason.OtherWindowOpen);

        return state.Bag switch
        {
            BagView.OtherInventory => new PressDecision.Ignore(IgnoreReason.OtherInventoryOpen),
            BagView.Trunk => new PressDecision.Ignore(IgnoreReason.TrunkAlreadyOpen),
            BagView.Unknown => new PressDecision.Ignore(IgnoreReason.BagScreenUnknown),
            BagView.OwnBackpack => new PressDecision.CloseBackpackThenOpen(),
            BagView.Closed => new PressDecision.OpenTrunk(),
            _ => throw new InvalidOperationException($"unhandled bag view {state.Bag}")
        };
    }
}
