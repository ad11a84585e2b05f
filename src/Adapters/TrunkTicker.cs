using System;
using System.Collections.Generic;
using UnityEngine;

namespace TrunkAnywhere.Adapters;

// The mod's per-frame hook into the game: drives the session and keeps the page installed.
public sealed class TrunkTicker : MonoBehaviour
{
    private const int MaxReportedFailures = 20;

    private static readonly HashSet<string> ReportedFailures = new();

    internal static TrunkSession? Session;
    internal static WebPage? Page;
    internal static Action<string> Log = _ => {};

    public TrunkTicker(IntPtr pointer) : base(pointer)
    {
    }

    private void Update()
    {
        try
        {
            Session?.Update();
        }
        catch (Exception ex)
        {
            ReportFailure(ex);
        }
        try
        {
            Page?.KeepInstalled(Time.unscaledTime);
        }
        catch (Exception ex)
        {
            ReportFailure(ex);
        }
    }

    // Each distinct failure is logged once, and only up to a fixed number of them.
    private static void ReportFailure(Exception ex)
    {
        if (ReportedFailures.Count >= MaxReportedFailures || !ReportedFailures.Add(ex.GetType().FullName + ": " + ex.Message))
        {
            return;
        }
        Log($"update failed (each distinct failure reported once): {ex}");
        if (ReportedFailures.Count == MaxReportedFailures)
        {
            Log($"{MaxReportedFailures} distinct update failures reported; further ones are not logged");
        }
    }
}
