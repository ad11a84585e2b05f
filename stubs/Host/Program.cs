/*
 * The stand-in host: does BepInEx's and the game's part and no more. Lays out GAME_DIR/BepInEx,
 * lists Exiled's Toolkit as installed when --toolkit is given, loads the plugin through the
 * chainloader stand-in, starts a game world before the disaster, then reads one player action per
 * line and runs one frame after each: the game's HotKeyManager.Update, then each added
 * component's Update.
 */
using System.Reflection;
using BepInEx;
using BepInEx.Unity.IL2CPP;
using ExiledToolkit;
using GameCore.HotUpdate;
using GameCore.HotUpdate.Battle.Logic;
using GameCore.HotUpdate.Battle.Show;
using GameCore.HotUpdate.ReduxUI;
using UnityEngine;
using Vuplex.WebView.Internal;

const string Actions = """
    actions, one a line: key KEY | frames N | backpack | storage OWNER | trunk | tab OWNER | close |
    window NAME | item OWNER ITEM [shop] | drag ITEM FROM TO | bags | page TEXT | set KEY VALUE |
    vehicle yes|no | stage before|after | world yes|no | typing ui|web|off | hotkeys on|off |
    language en|zh | quit
    """;
// Each frame moves the clock on by exactly 1/60 s, so 60 frames always count as one second, while
// Unity's unscaledTime follows real elapsed time.
const float FrameSeconds = 1f / 60;

var gameDir = args.Where(arg => arg != "--toolkit").ToArray() is [var dir] ? dir : null;
if (gameDir is null)
{
    Console.WriteLine("usage: dotnet run --project stubs/Host -- [--toolkit] GAME_DIR");
    return 2;
}

Paths.BepInExRootPath = Path.Combine(Path.GetFullPath(gameDir), "BepInEx");
Directory.CreateDirectory(Paths.PluginPath);
File.Copy(Path.Combine(AppContext.BaseDirectory, "TrunkAnywhere.dll"), Path.Combine(Paths.PluginPath, "TrunkAnywhere.dll"), overwrite: true);
var chainloader = IL2CPPChainloader.Instance;
if (args.Contains("--toolkit"))
    chainloader.Plugins["com.dev.survivallog.exiledtoolkit"] = new PluginInfo(new BepInPlugin("com.dev.survivallog.exiledtoolkit", "Exiled's Toolkit", "0.12.0"), null);
chainloader.Execute();

VehicleConfig.IsOwned = true;
StartWorld();
Console.WriteLine($"game world started before the disaster, with a vehicle: your backpack is owner {ReduxUISystem.BackpackOwnerId}, the trunk owner {VehicleConfig.TrunkOwnerId}");
Console.WriteLine(Actions);

while (Console.ReadLine() is { } line)
{
    var words = line.Split(' ', StringSplitOptions.RemoveEmptyEntries);
    if (words is ["quit"])
        break;
    if (words.Length == 0)
        continue;
    int frames;
    KeyCode pressed;
    try
    {
        pressed = words is ["key", var key] ? Enum.Parse<KeyCode>(key, ignoreCase: true) : KeyCode.None;
        frames = Act(words, line);
    }
    catch (Exception ex) when (ex is FormatException or ArgumentException or InvalidOperationException)
    {
        Console.WriteLine(Actions);
        continue;
    }
    for (var frame = 0; frame < frames; frame++)
    {
        Input.PressedThisFrame = frame == 0 ? pressed : KeyCode.None;
        Time.unscaledTime += FrameSeconds;
        // The game's HotKeyManager.Update always runs before every component's Update here, while
        // Unity does not fix the order of Update calls across different scripts unless an
        // execution order is set.
        HotKeyManager.Instance.Update();
        foreach (var component in chainloader.Components)
            component.GetType().GetMethod("Update", BindingFlags.Instance | BindingFlags.NonPublic | BindingFlags.Public)?.Invoke(component, null);
    }
}
return 0;

// Carries out one action and returns how many frames run after it. A wrong line throws before
// anything changes.
int Act(string[] words, string line)
{
    var ui = ReduxUISystem.Instance;
    switch (words)
    {
        case ["key", _]:
            return 1;
        case ["frames", var count]:
            return int.Parse(count);
        case ["backpack"]:
            Reducer_Web_BackpackUI.RA_OpenUI(isDualBag: false, ownerIdB: 0);
            break;
        case ["storage", var owner]:
            Reducer_Web_BackpackUI.RA_OpenUI(isDualBag: true, ownerIdB: long.Parse(owner));
            break;
        case ["trunk"]:
            EventDispatcherTools.NotifyGlobal(EnumNotify_Vehicle.VehicleEvent_BagTabTrunk_Open);
            break;
        case ["tab", var owner]:
            ui.ShowTab(long.Parse(owner));
            break;
        case ["close"]:
            ui.CloseAll();
            break;
        case ["window", var name]:
            ui.OpenWindow(name);
            break;
        case ["item", var owner, var item, .. var rest] when rest is [] or ["shop"]:
            ui.Items.HeldBy(long.Parse(owner)).Add(long.Parse(item), new Data_Item(isShopItem: rest is ["shop"]));
            break;
        case ["drag", var item, var from, var to]:
            Ac_Item_ChangePos.SendAction(long.Parse(item), long.Parse(from), long.Parse(to));
            break;
        case ["bags"]:
            ui.PrintBags();
            break;
        case ["page", _, ..]:
            ((BaseWebView)ui.GetWebUILayer().canvasWebViewPrefab.WebView!).HandleMessageEmitted(line.Trim()[5..]);
            break;
        case ["set", var key, var value]:
            var plugin = (BasePlugin)chainloader.Plugins.Values.Single(info => info.Instance is BasePlugin).Instance!;
            plugin.Config.Entries.Single(entry => entry.Key == key).SetSerializedValue(value);
            break;
        case ["vehicle", "yes" or "no"]:
            VehicleConfig.IsOwned = words[1] == "yes";
            break;
        case ["stage", "before" or "after"]:
            BattleLogicWorld.Instance._GameTimeManager.WorldStateType = words[1] == "before" ? WorldStateType.BeforeDisaster_Mode : WorldStateType.AfterDisaster_Mode;
            break;
        case ["world", "yes"]:
            StartWorld();
            break;
        case ["world", "no"]:
            BaseSingleton<BattleLogicWorld>.DestroyInstance();
            break;
        case ["typing", "ui" or "web" or "off"]:
            HotKeyManager.IsTextFieldFocused = words[1] == "ui";
            Typing.IsActive = words[1] == "web";
            break;
        case ["hotkeys", "on" or "off"]:
            HotKeyManager.Instance._isInputDisabled = words[1] == "off";
            break;
        case ["language", "en" or "zh"]:
            SettingManager.Instance.Chinese = words[1] == "zh";
            break;
        default:
            throw new FormatException(line);
    }
    return 1;
}

static void StartWorld()
{
    _ = BattleLogicWorld.Instance;
    _ = ReduxUISystem.Instance;
    _ = SettingManager.Instance;
    _ = HotKeyManager.Instance;
}
