/*
 * Stand-in for Vuplex.WebView.Internal: the web view itself. A script it is asked to run is not
 * run but its first line printed; a message the page posts is handed to the game's page handler.
 */
using System.Runtime.CompilerServices;

namespace Vuplex.WebView.Internal;

public class BaseWebView : IWebView
{
    public event Action<string>? MessageEmitted;

    public void ExecuteJavaScript(string javaScript, Action<string> callback)
    {
        Console.WriteLine($"[web view] runs a script: {javaScript.Split('\n')[0]} ...");
        callback?.Invoke("");
    }

    [MethodImpl(MethodImplOptions.NoInlining)]
    public void HandleMessageEmitted(string serializedMessage) => MessageEmitted?.Invoke(serializedMessage);
}
