/*
 * Decides what the Take All to Trunk button does with the bag screen as read at the click: move
 * everything the other side (B) holds into the trunk, refuse while B holds an unpaid item, or
 * ignore the click for a reason, checked in the order of TakeAllIgnoreReason.
 */
using System.Collections.Generic;
using System.Linq;

namespace TrunkAnywhere.Core;

/// <summary>
/// The bag screen at a click: closed, or open with its two owners, the owners of A's tabs and
/// what B holds.
/// </summary>
public abstract record TakeAllRead
{
    private TakeAllRead() { }

    public sealed record Closed : TakeAllRead;
    public sealed record Open(bool IsDualBag, long OwnerIdA, long OwnerIdB, IReadOnlyList<long> TabOwnerIds, int HeldCount, bool HoldsUnpaid) : TakeAllRead;
}

public abstract record TakeAllDecision
{
    private TakeAllDecision() { }

    public sealed record Move(long FromOwnerId, long ToOwnerId) : TakeAllDecision;
    public sealed record RefuseUnpaid : TakeAllDecision;
    public sealed record Ignore(TakeAllIgnoreReason Reason) : TakeAllDecision;
}

public static class TakeAllToTrunk
{
    /// <summary>
    /// A screen that already shows the trunk on side A is left to the game's own Take All.
    /// </summary>
    public static TakeAllDecision Decide(TakeAllRead read, long trunkOwnerId)
    {
        if (read is not TakeAllRead.Open open)
            return new TakeAllDecision.Ignore(TakeAllIgnoreReason.ScreenClosed);
        if (!open.IsDualBag)
            return new TakeAllDecision.Ignore(TakeAllIgnoreReason.NotDualBag);
        if (open.OwnerIdB == trunkOwnerId)
            return new TakeAllDecision.Ignore(TakeAllIgnoreReason.OtherIsTrunk);
        if (!open.TabOwnerIds.Contains(trunkOwnerId))
            return new TakeAllDecision.Ignore(TakeAllIgnoreReason.NoTrunkTab);
        if (open.OwnerIdA == trunkOwnerId)
            return new TakeAllDecision.Ignore(TakeAllIgnoreReason.TrunkTabShown);
        if (open.HeldCount == 0)
            return new TakeAllDecision.Ignore(TakeAllIgnoreReason.NothingToTake);
        if (open.HoldsUnpaid)
            return new TakeAllDecision.RefuseUnpaid();
        return new TakeAllDecision.Move(open.OwnerIdB, trunkOwnerId);
    }
}
