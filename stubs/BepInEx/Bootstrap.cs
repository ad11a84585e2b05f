/*
 * Stand-in for BepInEx.Bootstrap: the chainloader loads every DLL in BepInEx/plugins, makes one
 * instance of each [BepInPlugin] class in it, lists it by GUID and loads it.
 */
using System.Reflection;

namespace BepInEx.Bootstrap;

public abstract class BaseChainloader<TPlugin> where TPlugin : class
{
    public Dictionary<string, PluginInfo> Plugins { get; } = new();

    public void Execute()
    {
        foreach (var file in Directory.GetFiles(Paths.PluginPath, "*.dll"))
        {
            foreach (var type in Assembly.LoadFrom(file).GetTypes())
            {
                if (type.GetCustomAttribute<BepInPlugin>() is not { } metadata || !typeof(TPlugin).IsAssignableFrom(type))
                    continue;
                var plugin = (TPlugin)Activator.CreateInstance(type)!;
                Plugins[metadata.GUID] = new PluginInfo(metadata, plugin);
                Load(plugin);
            }
        }
    }

    protected abstract void Load(TPlugin plugin);
}
