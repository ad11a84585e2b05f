using System.Collections.Concurrent;
using HarmonyLib;
using TrunkAnywhere.Core;
using Vuplex.WebView;
using Vuplex.WebView.Internal;

namespace TrunkAnywhere.Adapters;

// Takes the mod's own messages off the bag screen's web view before the game sees them; all of
// the game's own messages pass through untouched.
internal static class PageMessages
{
    private static readonly ConcurrentQueue<PageMessage> Queue = new();
    private static bool _hasReportedFailure;

    private static System.Action<string> _log = _ => {};

    public static void Apply(Harmony harmony, System.Action<string> log)
    {
        _log = log;
        try
        {
            harmony.Patch(
                AccessTools.Method(typeof(BaseWebView), nameof(BaseWebView.HandleMessageEmitted)),
                prefix: new HarmonyMethod(typeof(PageMessages), nameof(TakeOurs)));
            log("listening for the bag screen's Take All to Trunk button");
        }
        catch (Exception ex)
        {
            log($"could not hook page messages, the Take All to Trunk button will do nothing: {ex.Message}");
        }
    }

    public static bool TryTake(out PageMessage message)
    {
        if (Queue.TryDequeue(out message!))
        {
            return true;
        }
        message = new PageMessage.Unknown("");
        return false;
    }

    private static bool TakeOurs(string serializedMessage)
    {
        try
        {
            if (!PageMessage.IsOurs(serializedMessage))
            {
                return true;
            }
            Queue.Enqueue(PageMessage.Parse(serializedMessage));
            return false;
        }
        catch (Exception ex)
        {
            // A message that cannot be read is left to the game; the failure is reported once.
            ReportFailureOnce(ex);
            return true;
        }
    }

    private static void ReportFailureOnce(Exception ex)
    {
        if (_hasReportedFailure)
        {
            return;
        }
        _hasReportedFailure = true;
        _log($"reading a page message failed, the game handles it instead: {ex.Message}");
    }
}
