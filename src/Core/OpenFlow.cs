/*
 * Reasons and commands for the automatic trunk open: IgnoreReason says why an open is skipped, and
 * OpenCommand names the next step, including reports for a stuck backpack or a missing trunk.
 */
namespace TrunkAnywhere.Core;

/// <summary>
/// Why an automatic trunk open does nothing.
/// </summary>
public enum IgnoreReason
{
    NoGame,
    AfterDisaster,
    Typing,
    GameInputOff,
    NoVehicle,
    OtherWindowOpen,
    OtherInventoryOpen,
    TrunkAlreadyOpen,
    BagScreenUnknown,
}

/// <summary>
/// The next open step the flow wants to take.
/// </summary>
public enum OpenCommand
{
    None,
    CloseBackpack,
    AskForTrunk,
    AskForTrunkAgain,
    ReportOpened,
    ReportBackpackStuck,
    ReportTrunkMissing,
}
