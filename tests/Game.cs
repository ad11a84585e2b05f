/*
 * Plays a game through the stand-in host, as a player would: starts it on a fresh game folder,
 * types the actions and returns what the console showed, the plugin's own log file and its cfg file.
 */
using System.Diagnostics;

namespace TrunkAnywhere.Tests;

internal sealed record Played(string Console, string LogFile, string Config);

internal static class Game
{
    public static Played Play(string? config, bool toolkit, params string[] actions)
    {
        var dir = Directory.CreateTempSubdirectory("trunk-game-").FullName;
        var configFile = Path.Combine(dir, "BepInEx", "config", "com.dev.survivallog.trunkanywhere.cfg");
        if (config != null)
        {
            Directory.CreateDirectory(Path.GetDirectoryName(configFile)!);
            File.WriteAllText(configFile, config);
        }
        var start = new ProcessStartInfo("dotnet") { RedirectStandardInput = true, RedirectStandardOutput = true, WorkingDirectory = AppContext.BaseDirectory };
        start.ArgumentList.Add(Path.Combine(AppContext.BaseDirectory, "Host.dll"));
        if (toolkit)
            start.ArgumentList.Add("--toolkit");
        start.ArgumentList.Add(dir);
        using var host = Process.Start(start)!;
        var console = host.StandardOutput.ReadToEndAsync();
        host.StandardInput.Write(string.Join('\n', actions.Append("quit")) + "\n");
        host.StandardInput.Close();
        Assert.True(host.WaitForExit(60_000), "the host did not stop");
        return new Played(console.Result, File.ReadAllText(Path.Combine(dir, "BepInEx", "trunk-anywhere.log")), File.ReadAllText(configFile));
    }

    // Each part is found after the one before it.
    public static void InOrder(string text, params string[] parts)
    {
        var at = 0;
        foreach (var part in parts)
        {
            var found = text.IndexOf(part, at, StringComparison.Ordinal);
            Assert.True(found >= 0, $"'{part}' not found in order in:\n{text}");
            at = found + part.Length;
        }
    }
}
