/*
 * Stand-in for Vuplex.WebView: the web view behind the game's web UI. It is no browser: it prints
 * the scripts it is asked to run.
 */
namespace Vuplex.WebView;

public interface IWebView
{
    void ExecuteJavaScript(string javaScript, Action<string> callback);
}

public sealed class CanvasWebViewPrefab
{
    public IWebView? WebView { get; } = new Internal.BaseWebView();
}
