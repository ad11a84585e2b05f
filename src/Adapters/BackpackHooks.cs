using GameCore.HotUpdate.ReduxUI;
using HarmonyLib;
using TrunkAnywhere.Core;

namespace TrunkAnywhere.Adapters;

// The only code that watches which bag screen is up: its opening keeps the state it was opened
// with, and its closing or replacement forgets it again. If any hook fails, the screen counts as
// unwatched and the key works only while the bag screen is closed.
internal static class BackpackHooks
{
    // The game opens this one screen type for the player's own backpack, a storage and the trunk.
    private static readonly object Gate = new();
    private static SeenScreen? _lastOpened;
    private static bool _isWatching;
    private static bool _hasReportedHookFailure;

    private static System.Action<string> _log = _ => {};

    // What the game's bag screen was opened with, as far as the mod saw. Null while no bag screen
    // is up or while the screen is not watched.
    public static SeenScreen? LastOpened
    {
        get
        {
            lock (Gate)
            {
                return _isWatching ? _lastOpened : null;
            }
        }
    }

    public static void Apply(Harmony harmony, System.Action<string> log)
    {
        _log = log;
        var opened = Patch(harmony, nameof(Reducer_Web_BackpackUI.RA_OpenUI), nameof(AfterOpen));
        var closedViaReducer = Patch(harmony, nameof(Reducer_Web_BackpackUI.Trigger_RA_Close), nameof(AfterClose));
        var replacedByOtherUi = Patch(harmony, nameof(Reducer_Web_BackpackUI.Trigger_RA_ClearUI), nameof(AfterClose));
        _isWatching = opened & closedViaReducer & replacedByOtherUi;
        log(_isWatching
            ? "the bag screen is watched, so the key opens over your own backpack but never over a storage or the trunk"
            : "the bag screen is not watched, so the key works only while the bag screen is closed");
    }

    private static bool Patch(Harmony harmony, string method, string postfix)
    {
        try
        {
            harmony.Patch(
                AccessTools.Method(typeof(Reducer_Web_BackpackUI), method),
                postfix: new HarmonyMethod(typeof(BackpackHooks), postfix));
            return true;
        }
        catch (System.Exception ex)
        {
            _log($"could not hook {nameof(Reducer_Web_BackpackUI)}.{method}: {ex.Message}");
            return false;
        }
    }

    private static void AfterOpen(State_Web_BackpackUI __result)
    {
        Record(() =>
        {
            if (__result != null)
            {
                _lastOpened = new SeenScreen(__result.IsDualBag, __result.OwnerId_B);
            }
        });
    }

    private static void AfterClose()
    {
        Record(() => _lastOpened = null);
    }

    // A hook must never break the game's own step; a failure is reported once and left at that.
    private static void Record(System.Action record)
    {
        try
        {
            lock (Gate)
            {
                record();
            }
        }
        catch (System.Exception ex)
        {
            if (_hasReportedHookFailure)
            {
                return;
            }
            _hasReportedHookFailure = true;
            _log($"a bag screen hook failed (only the first failure is logged): {ex}");
        }
    }
}
