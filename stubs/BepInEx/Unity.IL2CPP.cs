/*
 * Stand-in for BepInEx.Unity.IL2CPP: the plugin base with its log, config and components, and the
 * IL2CPP chainloader. The components it adds are the ones the host runs each frame.
 */
using System.Reflection;
using BepInEx.Bootstrap;
using BepInEx.Configuration;
using BepInEx.Logging;
using UnityEngine;

namespace BepInEx.Unity.IL2CPP;

public abstract class BasePlugin
{
    protected BasePlugin()
    {
        var metadata = GetType().GetCustomAttribute<BepInPlugin>()!;
        Log = Logger.CreateLogSource(metadata.Name);
        Config = new ConfigFile(Path.Combine(Paths.ConfigPath, metadata.GUID + ".cfg"));
    }

    public ManualLogSource Log { get; }
    public ConfigFile Config { get; }

    public abstract void Load();

    public T AddComponent<T>() where T : MonoBehaviour
    {
        var component = (T)Activator.CreateInstance(typeof(T), IntPtr.Zero)!;
        IL2CPPChainloader.Instance.Components.Add(component);
        return component;
    }
}

public sealed class IL2CPPChainloader : BaseChainloader<BasePlugin>
{
    public static IL2CPPChainloader Instance { get; } = new();

    public List<MonoBehaviour> Components { get; } = [];

    protected override void Load(BasePlugin plugin) => plugin.Load();
}
