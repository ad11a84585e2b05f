/*
 * Builds one log writer for the plugin and hands it to the trunk session, each hook set, the web
 * page and the ticker component, then binds the trunk key and passes every key change to the
 * session.
 */
using BepInEx;
using BepInEx.Configuration;
using BepInEx.Unity.IL2CPP;
using HarmonyLib;
using TrunkAnywhere.Adapters;
using UnityEngine;

namespace TrunkAnywhere;

[BepInPlugin(Guid, "Trunk Anywhere", Version)]
[BepInDependency(OptionalLive.ToolkitGuid, BepInDependency.DependencyFlags.SoftDependency)]
public sealed class Plugin : BasePlugin
{
    private const string Guid = "com.dev.survivallog.trunkanywhere";
    private const string Version = "0.4.3";

    public override void Load()
    {
        if (!OptionalLive.IsToolkitInstalled)
            Log.LogInfo(OptionalLive.MissingNote);

        // F6 is the default key, and OptionalLive watches this bound entry below.
        var key = Config.Bind("Controls", "TrunkKey", KeyCode.F6, """
            Key that opens the backpack and trunk view anywhere before the disaster, once you own a vehicle. It does nothing while a storage, shop or any other window is open, or while you type. None turns the key off.
            在灾难来临前、拥有车辆后，在任何地方打开背包和后备箱界面的按键。打开储物、商店或其他窗口时，或正在输入文字时不起作用。设为 None 可关闭此按键。
            """);

        var trunkLog = new TrunkLog(Log, System.IO.Path.Combine(Paths.BepInExRootPath, "trunk-anywhere.log"));
        var harmony = new Harmony(Guid);
        var session = new TrunkSession(new GameTrunk(trunkLog.Write), trunkLog.Write);
        // This line is written after the session is built but before any hooks are applied, so
        // hook messages come after it in the log.
        trunkLog.Write($"===== Trunk Anywhere {Version} started");
        UnpaidGuard.Apply(harmony, trunkLog.Write);
        BackpackHooks.Apply(harmony, trunkLog.Write);
        InputHooks.Apply(harmony, trunkLog.Write);
        PageMessages.Apply(harmony, trunkLog.Write);
        OptionalLive.Watch(key, keyCode => { session.UseKey(keyCode); trunkLog.Write($"trunk key {keyCode}"); });

        // The static fields are set before AddComponent so they already hold their values when the
        // component is created.
        TrunkTicker.Session = session;
        TrunkTicker.Page = new WebPage(trunkLog.Write);
        TrunkTicker.Log = trunkLog.Write;
        AddComponent<TrunkTicker>();
    }
}
