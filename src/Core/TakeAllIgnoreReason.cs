/*
 * Reasons a take-all request is ignored instead of carried out.
 */
namespace TrunkAnywhere.Core;

public enum TakeAllIgnoreReason
{
    ScreenClosed,
    NotDualBag,
    OtherIsTrunk,
    NoTrunkTab,
    TrunkTabShown,
    NothingToTake,
}
