/*
 * Stand-in for Exiled's Toolkit, another plugin: whether a web text box is being typed into (set
 * by the host), and settings applied now and again whenever one of them changes.
 */
using BepInEx.Configuration;

namespace ExiledToolkit;

public static class Typing
{
    public static bool IsActive { get; set; }
}

public static class LiveSettings
{
    public static void Watch(Action apply, params ConfigEntryBase[] entries)
    {
        apply();
        foreach (var entry in entries)
            entry.SettingChanged += (_, _) => apply();
    }
}
