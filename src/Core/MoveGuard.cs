/*
 * Blocks only unpaid items moved into the trunk from elsewhere, so an unpaid move from owner 5 to
 * a trunk owned by 5 is allowed.
 */
namespace TrunkAnywhere.Core;

public sealed record ItemMove(long FromOwnerId, long ToOwnerId, bool IsUnpaid);

public static class MoveGuard
{
    public static MoveVerdict Decide(ItemMove move, long trunkOwnerId)
    {
        var intoTrunk = move.ToOwnerId == trunkOwnerId && move.FromOwnerId != trunkOwnerId;
        return move.IsUnpaid && intoTrunk ? MoveVerdict.Block : MoveVerdict.Allow;
    }
}
