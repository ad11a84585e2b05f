/*
 * Blocks item moves that MoveGuard.Decide rejects, by patching the item reducer's change-position
 * action with a Harmony prefix and checking whether the dragged item is a shop item. Apply
 * installs the prefix once. Each rejected move leaves the item state unchanged and queues the item
 * id, which TakeBlocked later drains. The hook and TakeBlocked share Blocked, so both touch it
 * only under Gate.
 */
using System;
using System.Collections.Generic;
using GameCore.HotUpdate;
using GameCore.HotUpdate.ReduxUI;
using HarmonyLib;
using TrunkAnywhere.Core;

namespace TrunkAnywhere.Adapters;

internal static class UnpaidGuard
{
    private static readonly object Gate = new();
    private static readonly List<long> Blocked = new();
    /// <summary>
    /// Does nothing until Apply replaces it with the real logger.
    /// </summary>
    private static Action<string> _log = _ => { };
    private static bool _hasReportedHookFailure;

    public static void Apply(Harmony harmony, Action<string> log)
    {
        _log = log;
        try
        {
            harmony.Patch(
                AccessTools.Method(typeof(Reducer_Data_Item), "RA_ChangePos"),
                prefix: new HarmonyMethod(typeof(UnpaidGuard), nameof(BeforeChangePos)));
            log("unpaid items can't be dragged into the trunk");
        }
        catch (Exception ex)
        {
            log("could not hook Reducer_Data_Item.RA_ChangePos, so unpaid items CAN be dragged into the trunk: " + ex.Message);
        }
    }

    public static IReadOnlyList<long> TakeBlocked()
    {
        lock (Gate)
        {
            if (Blocked.Count == 0)
            {
                return Array.Empty<long>();
            }

            // Copying and clearing happen inside one lock, so an id added by the hook lands in
            // either this batch or the next and is never lost.
            var drained = Blocked.ToArray();
            Blocked.Clear();
            return drained;
        }
    }

    private static bool BeforeChangePos(Ac_Item_ChangePos ac, State_Data_Item state, ref State_Data_Item __result)
    {
        try
        {
            if (ac == null || state == null)
            {
                return true;
            }

            var verdict = MoveGuard.Decide(
                new ItemMove(ac.FromOwnerId, ac.ToOwnerId, IsUnpaid(state.OwnerCache, ac.FromOwnerId, ac.ItemId)),
                VehicleConfig.TrunkOwnerId);
            if (verdict == MoveVerdict.Allow)
            {
                return true;
            }

            // Returning false skips the game's reducer, so the unchanged state becomes the result
            // and the item stays where it was.
            __result = state;
            lock (Gate)
            {
                Blocked.Add(ac.ItemId);
            }

            return false;
        }
        catch (Exception ex)
        {
            ReportHookFailure(ex);
            // On any error the original reducer runs, so a broken check lets the move through
            // instead of stopping it.
            return true;
        }
    }

    private static bool IsUnpaid(
        Il2CppSystem.Collections.Generic.Dictionary<long, Il2CppSystem.Collections.Generic.Dictionary<long, Data_Item>> owners,
        long fromOwnerId,
        long itemId)
    {
        // A missing owner, container or item counts as paid, so the item is reported unpaid only
        // when it is found with IsShopItem set.
        if (owners == null || !owners.TryGetValue(fromOwnerId, out var container) || container == null)
        {
            return false;
        }

        return container.TryGetValue(itemId, out var item) && item != null && item.IsShopItem;
    }

    private static void ReportHookFailure(Exception ex)
    {
        if (_hasReportedHookFailure)
        {
            return;
        }

        _hasReportedHookFailure = true;
        _log("the unpaid item check failed and let the move through (only the first failure is logged): " + ex);
    }
}
