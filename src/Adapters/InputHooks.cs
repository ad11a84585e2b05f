/*
 * Patches HotKeyManager.Update with a postfix that copies the manager's input-disabled flag into a
 * static field after each of its updates. IsGameInputOff hands out that last copy to the code that
 * reads a key press. The flag reads false until the first hooked update, and stays false for good
 * when the patch fails, so the key then treats the game's input as on.
 */
using GameCore.HotUpdate.Battle.Show;
using HarmonyLib;

namespace TrunkAnywhere.Adapters;

// Follows the game's own switch for its hotkeys, read after each of its updates.
internal static class InputHooks
{
    private static bool _isGameInputOff;
    private static bool _hasReportedHookFailure;

    private static System.Action<string> _log = _ => {};

    public static bool IsGameInputOff => _isGameInputOff;

    public static void Apply(Harmony harmony, System.Action<string> log)
    {
        _log = log;
        try
        {
            harmony.Patch(
                AccessTools.Method(typeof(HotKeyManager), "Update"),
                postfix: new HarmonyMethod(typeof(InputHooks), nameof(AfterUpdate)));
            log("the key stays off whenever the game turns its own hotkeys off");
        }
        catch (System.Exception ex)
        {
            log("could not hook HotKeyManager.Update, so the key only knows about focused text fields, not the game's own input switch: " + ex.Message);
        }
    }

    private static void AfterUpdate(HotKeyManager __instance)
    {
        try
        {
            // A null instance keeps the previous value rather than clearing it.
            if (__instance != null)
            {
                _isGameInputOff = __instance._isInputDisabled;
            }
        }
        catch (System.Exception ex)
        {
            if (_hasReportedHookFailure)
            {
                return;
            }
            _hasReportedHookFailure = true;
            _log($"reading the game's input switch failed (only the first failure is logged): {ex}");
        }
    }
}
