/*
 * Pushes the take-all label and the embedded page script into the game's web UI, at most once
 * every two seconds. KeepInstalled is the throttled entry point. It sends the label assignment
 * followed by the cached script through Run, which returns false while no web view exists or when
 * execution throws.
 */
using System;
using System.IO;
using GameCore.HotUpdate.ReduxUI;
using TrunkAnywhere.Core.Texts;
using Vuplex.WebView;

namespace TrunkAnywhere.Adapters;

internal sealed class WebPage
{
    private const float CheckSeconds = 2f;
    private const string ScriptResource = "TrunkAnywhere.page.js";
    private readonly Action<string> _log;
    private string _script;
    private float _nextCheckAt;
    private bool _hasReportedInstall;
    private bool _hasReportedRunFailure;

    public WebPage(Action<string> log)
    {
        _log = log;
    }

    public void KeepInstalled(float now)
    {
        if (now < _nextCheckAt)
        {
            return;
        }

        // The next check time is set before running, so a missing web view is retried two seconds
        // later: a call at 10 runs and sets the next check to 12, and a call at 11.5 returns
        // early.
        _nextCheckAt = now + CheckSeconds;
        if (!Run(LabelLine() + Script()) || _hasReportedInstall)
        {
            return;
        }

        _hasReportedInstall = true;
        _log("page script sent to the web UI");
    }

    private bool Run(string javaScript)
    {
        var layer = GameSingleton.Existing<ReduxUISystem>()?.GetWebUILayer();
        var webView = layer?.canvasWebViewPrefab?.WebView;
        if (webView == null)
        {
            return false;
        }

        try
        {
            webView.ExecuteJavaScript(javaScript, null);
            return true;
        }
        catch (Exception ex)
        {
            if (!_hasReportedRunFailure)
            {
                _log("could not run script in the web UI (reported once): " + ex.Message);
            }

            _hasReportedRunFailure = true;
            return false;
        }
    }

    private static string LabelLine()
    {
        // This line comes before the script, so the global is assigned before the script body
        // runs.
        return "window.__trunkanywhereLabel = '" + TakeAllLabel.Pick(GameLanguage.IsChinese()) + "';\n";
    }

    private string Script()
    {
        if (_script != null)
        {
            return _script;
        }

        // The script is read once and cached in _script, and a missing resource throws out of
        // KeepInstalled.
        using var stream = typeof(WebPage).Assembly.GetManifestResourceStream(ScriptResource)
            ?? throw new InvalidOperationException(ScriptResource + " is not embedded");
        using var reader = new StreamReader(stream);
        return _script = reader.ReadToEnd();
    }
}
