/*
 * Stand-in for BepInEx 6: the plugin attributes, the folder layout and the record of a loaded
 * plugin. On a real install BepInEx itself provides these.
 */
namespace BepInEx;

[AttributeUsage(AttributeTargets.Class)]
public sealed class BepInPlugin(string guid, string name, string version) : Attribute
{
    public string GUID { get; } = guid;
    public string Name { get; } = name;
    public string Version { get; } = version;
}

[AttributeUsage(AttributeTargets.Class, AllowMultiple = true)]
public sealed class BepInDependency(string dependencyGuid, BepInDependency.DependencyFlags flags) : Attribute
{
    public enum DependencyFlags
    {
        HardDependency = 1,
        SoftDependency = 2,
    }

    public string DependencyGUID { get; } = dependencyGuid;
    public DependencyFlags Flags { get; } = flags;
}

// The host sets the root once it has laid out the game folder.
public static class Paths
{
    public static string BepInExRootPath { get; set; } = "BepInEx";
    public static string ConfigPath => Path.Combine(BepInExRootPath, "config");
    public static string PluginPath => Path.Combine(BepInExRootPath, "plugins");
}

public sealed record PluginInfo(BepInPlugin Metadata, object? Instance);
