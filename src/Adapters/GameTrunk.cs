using System;
using System.Collections.Generic;
using GameCore.HotUpdate;
using GameCore.HotUpdate.Battle.Logic;
using GameCore.HotUpdate.Battle.Show;
using GameCore.HotUpdate.ReduxUI;
using HarmonyLib;
using Il2CppInterop.Runtime;
using TrunkAnywhere.Core;
using Texts = TrunkAnywhere.Core.Texts;
using UnityEngine;

namespace TrunkAnywhere.Adapters;

// The only code that names game classes while running: turns the game's own state into
// `GameState`, and carries its `OpenCommand`s out.
internal sealed class GameTrunk(Action<string> log)
{
    // A game step that threw keeps throwing, so each kind of failure is logged only once.
    private readonly HashSet<string> _reportedFailures = [];

    public PressRead Read()
    {
        var world = GameSingleton.Existing<BattleLogicWorld>();
        var role = world?._AgentManager?.GetLeadingRole();
        var ui = GameSingleton.Existing<ReduxUISystem>();
        // No game while the world, the hero, the screens or a playable stage is missing.
        if (world == null || role == null || ui == null || ToStage(world._GameTimeManager?.WorldStateType) is not { } stage)
        {
            return new PressRead.NoGame();
        }
        var state = new GameState(
            stage,
            VehicleConfig.HasVehicle(),
            HotKeyManager.IsUGUIInputFocused() || OptionalLive.IsTyping(),
            // The game's own switch for its hotkeys.
            InputHooks.IsGameInputOff,
            ui.HasModalUIOpenExcept(Il2CppType.Of<WebUI_BackpackUI>()),
            ReadBag(ui));
        return new PressRead.InGame(state);
    }

    public BagView ReadBag()
    {
        try
        {
            ReduxUISystem ui = GameSingleton.Existing<ReduxUISystem>();
            return ui == null ? new BagView.Unknown() : ReadBag(ui);
        }
        catch (Exception ex)
        {
            ReportOnce("bag screen read", ex);
            return new BagView.Unknown();
        }
    }

    // Only for the log: what else is open when a press is ignored.
    public string OpenWindowNames()
    {
        try
        {
            Il2CppSystem.Collections.Generic.List<string> names = new();
            List<string> windowNames = new();
            GameSingleton.Existing<ReduxUISystem>()?.GetOpenUITypeNames(names);
            for (int i = 0; i < names.Count; i++)
            {
                windowNames.Add(names[i]);
            }
            return windowNames.Count == 0 ? "none" : string.Join(", ", windowNames);
        }
        catch (Exception ex)
        {
            ReportOnce("open window names", ex);
            return "unreadable";
        }
    }

    public bool IsKeyTakenByGame(KeyCode key)
    {
        try
        {
            // The mod's own key belongs to none of the game's actions.
            return HotKeyManager.IsKeyTakenByOtherAction(key, HotKeyAction.None);
        }
        catch (Exception ex)
        {
            ReportOnce("key binding check", ex);
            return false;
        }
    }

    public TakeAllRead ReadTakeAll()
    {
        var ui = GameSingleton.Existing<ReduxUISystem>();
        var screen = ui?.IsUIActive(Il2CppType.Of<WebUI_BackpackUI>()) == true
            ? ui.GetStateByUI(Il2CppType.Of<WebUI_BackpackUI>())?.TryCast<State_Web_BackpackUI>()
            : null;
        if (ui == null || screen == null)
        {
            return new TakeAllRead.Closed();
        }
        var held = HeldBy(ui, screen.OwnerId_B);
        return new TakeAllRead.Open(
            screen.IsDualBag,
            screen.OwnerId_A,
            screen.OwnerId_B,
            TabOwnerIds(screen),
            held != null ? held.Count : 0,
            HoldsUnpaid(held));
    }

    public void MoveBag(long fromOwnerId, long toOwnerId)
    {
        Send("bag move", () => Ac_Item_MoveBag.SendAction(fromOwnerId, toOwnerId));
    }

    public void CloseBackpack()
    {
        Send("backpack close", () => Ac_BackpackUI_Close.SendAction());
    }

    // The same notice the game's own trunk key sends; not sent once the game world is gone.
    public void AskForTrunk()
    {
        if (GameSingleton.Existing<BattleLogicWorld>()?._AgentManager?.GetLeadingRole() == null)
        {
            log("the trunk was not asked for: the game world is gone");
            return;
        }
        Send("trunk open", () => EventDispatcherTools.NotifyGlobal(EnumNotify_Vehicle.VehicleEvent_BagTabTrunk_Open));
    }

    // Both screens repaint on their own when something in the game moves; nothing changed here, so
    // the screens are asked for one.
    public void ShowMoveRefused()
    {
        Send("bag refresh", () => Ac_Item_RefreshAllBagViews.SendAction());
        Send("pop text", () => Ac_PopText_AddPopText.SendAction(Texts.Blocked.Pick(GameLanguage.IsChinese())));
    }

    private static BagView ReadBag(ReduxUISystem ui)
    {
        return BagView.Classify(
            ui.IsUIActive(Il2CppType.Of<WebUI_BackpackUI>()),
            BackpackHooks.LastOpened,
            VehicleConfig.TrunkOwnerId);
    }

    private static List<long> TabOwnerIds(State_Web_BackpackUI bag)
    {
        var ownerIds = bag.ATabOwnerIds;
        var tabs = new List<long>();
        for (var i = 0; ownerIds != null && i < ownerIds.Count; i++)
        {
            tabs.Add(ownerIds[i]);
        }
        return tabs;
    }

    private static Il2CppSystem.Collections.Generic.Dictionary<long, Data_Item>? HeldBy(ReduxUISystem ui, long ownerId)
    {
        var items = ui.GetData<State_Data_Item>(Il2CppType.Of<State_Data_Item>())?.OwnerCache;
        return items != null && items.TryGetValue(ownerId, out var held) ? held : null;
    }

    private static bool HoldsUnpaid(Il2CppSystem.Collections.Generic.Dictionary<long, Data_Item>? held)
    {
        if (held == null)
        {
            return false;
        }
        foreach (Data_Item item in held.Values)
        {
            if (item != null && item.IsShopItem)
            {
                return true;
            }
        }
        return false;
    }

    // The game names its two playable stages by value; the rule reads stages of its own, and any
    // other state is no stage it knows.
    private static WorldStage? ToStage(WorldStateType? state) => state switch
    {
        WorldStateType.BeforeDisaster_Mode => WorldStage.BeforeDisaster,
        WorldStateType.AfterDisaster_Mode => WorldStage.AfterDisaster,
        _ => null
    };

    // A game that threw reports the same kind of trouble again and again; only the first of each
    // kind reaches the log.
    private void Send(string operation, Action send)
    {
        try
        {
            send();
        }
        catch (Exception ex)
        {
            ReportOnce(operation, ex);
        }
    }

    private void ReportOnce(string operation, Exception ex)
    {
        if (_reportedFailures.Add(operation))
        {
            log($"{operation} failed (each kind reported once): {ex}");
        }
    }
}
