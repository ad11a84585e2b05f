using System.Runtime.CompilerServices;
using BepInEx;
using BepInEx.Configuration;
using BepInEx.Bootstrap;
using BepInEx.Logging;
using BepInEx.Unity.IL2CPP;
using ExiledToolkit;

namespace TrunkAnywhere.Adapters;

// Applies each setting once at start, and again whenever it changes while the game runs when
// Exiled's Toolkit is installed.
internal static class OptionalLive
{
    public const string ToolkitGuid = "com.dev.survivallog.exiledtoolkit";

    // Names the cure for settings that are read only once.
    public const string MissingNote = "Exiled's Toolkit is not installed, so settings are read once at start. Install Toolkit 0.4.0 or newer to change settings in game without a restart.";

    private static bool _isTypingUnavailable;

    private static readonly System.Lazy<ManualLogSource> Log =
        new(() => BepInEx.Logging.Logger.CreateLogSource(typeof(OptionalLive).Assembly.GetName().Name ?? "Settings"));

    public static bool IsToolkitInstalled => IL2CPPChainloader.Instance.Plugins.ContainsKey(ToolkitGuid);

    // The generic wrapper keeps the entry typed at the call site, so a new entry cannot be watched
    // with the wrong reader.
    public static void Watch<T>(ConfigEntry<T> entry, System.Action<T> apply)
    {
        Watch(() => apply(entry.Value), entry);
    }

    // Watched through the Toolkit when it is there and new enough; otherwise applied once.
    public static void Watch(System.Action apply, params ConfigEntryBase[] entries)
    {
        if (IsToolkitInstalled && TryWatchWithToolkit(apply, entries))
        {
            return;
        }
        ApplyOnce(apply);
    }

    // Kept in its own method so the rest of this class still loads when the Toolkit there is
    // older than 0.4.0.
    private static bool TryWatchWithToolkit(System.Action apply, ConfigEntryBase[] entries)
    {
        try
        {
            WatchWithToolkit(apply, entries);
            return true;
        }
        catch (Exception ex) when (ex is TypeLoadException or MissingMethodException or FileNotFoundException or FileLoadException)
        {
            Log.Value.LogWarning($"Exiled's Toolkit is older than 0.4.0, so settings are read once at start: {ex.Message}");
            return false;
        }
    }

    // Whether a text box is being typed into. A Toolkit older than 0.12.0 has no such check: the
    // keys then also answer while typing.
    public static bool IsTyping()
    {
        if (_isTypingUnavailable || !IsToolkitInstalled)
        {
            return false;
        }
        try
        {
            return ReadTypingWithToolkit();
        }
        catch (Exception ex) when (ex is TypeLoadException or MissingMemberException or FileNotFoundException or FileLoadException)
        {
            _isTypingUnavailable = true;
            Log.Value.LogWarning($"Exiled's Toolkit is older than 0.12.0, so the mod's keys also work while typing in a text box: {ex.Message}");
            return false;
        }
    }

    // Each Toolkit call sits in its own method that is never inlined, so a missing member fails
    // only that call.
    [MethodImpl(MethodImplOptions.NoInlining)]
    private static bool ReadTypingWithToolkit() => Typing.IsActive;

    [MethodImpl(MethodImplOptions.NoInlining)]
    private static void WatchWithToolkit(System.Action apply, ConfigEntryBase[] entries) => LiveSettings.Watch(apply, entries);

    // A setting that fails to apply is logged, not thrown.
    private static void ApplyOnce(System.Action apply)
    {
        try
        {
            apply();
        }
        catch (System.Exception ex)
        {
            Log.Value.LogError($"could not apply a setting: {ex}");
        }
    }
}
