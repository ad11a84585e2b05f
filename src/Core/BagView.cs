/*
 * Turns three inputs into one view case: whether the inventory screen is up, the last screen seen
 * and the trunk owner id.
 */
namespace TrunkAnywhere.Core;

public abstract record BagView
{
    public sealed record Closed : BagView;
    public sealed record OwnBackpack : BagView;
    public sealed record Trunk : BagView;
    public sealed record OtherInventory(long OwnerId) : BagView;
    public sealed record Unknown : BagView;

    /// <summary>
    /// For example, a screen that is up and two-sided with other owner 8 and trunk owner 7 gives
    /// OtherInventory(8), and with other owner 7 it gives Trunk.
    /// </summary>
    public static BagView Classify(bool isScreenUp, SeenScreen? lastOpened, long trunkOwnerId)
    {
        if (!isScreenUp)
            return new Closed();
        if (lastOpened is null)
            return new Unknown();
        if (!lastOpened.IsTwoSided)
            return new OwnBackpack();
        if (lastOpened.OtherOwnerId != trunkOwnerId)
            return new OtherInventory(lastOpened.OtherOwnerId);
        return new Trunk();
    }
}
