/*
 * Stand-in for the game's GameCore.HotUpdate.ReduxUI: the web UI's store with its windows, the bag
 * screen and the items of each owner, the reducers the plugin hooks and the actions it sends. Each
 * action really happens here: items move, screens open and close, and the pop text and the bag
 * repaint are printed.
 */
using System.Runtime.CompilerServices;
using Il2CppInterop.Runtime.InteropTypes;
using Vuplex.WebView;
using Vuplex.WebView.Internal;

namespace GameCore.HotUpdate.ReduxUI;

public sealed class WebUI_BackpackUI
{
}

public sealed class Data_Item(bool isShopItem) : Il2CppObjectBase
{
    public bool IsShopItem { get; } = isShopItem;
}

public sealed class State_Data_Item : Il2CppObjectBase
{
    public Il2CppSystem.Collections.Generic.Dictionary<long, Il2CppSystem.Collections.Generic.Dictionary<long, Data_Item>> OwnerCache { get; } = new();

    public Il2CppSystem.Collections.Generic.Dictionary<long, Data_Item> HeldBy(long ownerId)
    {
        if (!OwnerCache.TryGetValue(ownerId, out var held))
            OwnerCache[ownerId] = held = new();
        return held;
    }
}

// The bag screen: side A shows one of A's tabs (the backpack, and the trunk once there is a
// vehicle); a two-sided screen also shows owner B.
public sealed class State_Web_BackpackUI : Il2CppObjectBase
{
    public bool IsDualBag;
    public long OwnerId_A;
    public long OwnerId_B;
    public Il2CppSystem.Collections.Generic.List<long> ATabOwnerIds = new();
}

public sealed class WebUILayer
{
    public CanvasWebViewPrefab canvasWebViewPrefab = new();
}

public sealed class ReduxUISystem : BaseSingleton<ReduxUISystem>
{
    public const long BackpackOwnerId = 1;

    private readonly List<string> _openUIs = [];
    private readonly WebUILayer _webUILayer = new();

    // The game's own page handler.
    public ReduxUISystem() =>
        ((BaseWebView)_webUILayer.canvasWebViewPrefab.WebView!).MessageEmitted += message => Console.WriteLine($"[game] the page posted: {message}");

    public State_Web_BackpackUI? BagScreen { get; private set; }

    public State_Data_Item Items { get; internal set; } = new();

    public bool IsUIActive(Il2CppSystem.Type ui) => _openUIs.Contains(ui.Name);

    public bool HasModalUIOpenExcept(Il2CppSystem.Type ui) => _openUIs.Any(name => name != ui.Name);

    public Il2CppObjectBase? GetStateByUI(Il2CppSystem.Type ui) => ui.Name == nameof(WebUI_BackpackUI) ? BagScreen : null;

    public T? GetData<T>(Il2CppSystem.Type data) where T : Il2CppObjectBase => data.Name == nameof(State_Data_Item) ? Items as T : null;

    public void GetOpenUITypeNames(Il2CppSystem.Collections.Generic.List<string> names) => names.AddRange(_openUIs);

    public WebUILayer GetWebUILayer() => _webUILayer;

    // Another window replaces the bag screen.
    public void OpenWindow(string name)
    {
        if (BagScreen != null)
            Reducer_Web_BackpackUI.Trigger_RA_ClearUI();
        _openUIs.Add(name);
        Console.WriteLine($"[game] window open: {name}");
    }

    public void CloseAll()
    {
        if (BagScreen != null)
            Ac_BackpackUI_Close.SendAction();
        _openUIs.Clear();
        Console.WriteLine("[game] every window closed");
    }

    public void ShowTab(long ownerId)
    {
        if (BagScreen == null || !BagScreen.ATabOwnerIds.Contains(ownerId))
        {
            Console.WriteLine($"[game] no bag screen shows a tab of owner {ownerId}");
            return;
        }
        BagScreen.OwnerId_A = ownerId;
        Console.WriteLine($"[game] side A shows owner {ownerId}");
    }

    public void PrintBags()
    {
        foreach (var (ownerId, held) in Items.OwnerCache.OrderBy(owner => owner.Key))
            Console.WriteLine($"[game] owner {ownerId} holds: {string.Join(", ", held.Select(item => item.Value.IsShopItem ? $"{item.Key} (unpaid)" : $"{item.Key}"))}");
    }

    internal State_Web_BackpackUI ShowBagScreen(bool isDualBag, long ownerIdB)
    {
        BagScreen = new State_Web_BackpackUI { IsDualBag = isDualBag, OwnerId_A = BackpackOwnerId, OwnerId_B = ownerIdB };
        BagScreen.ATabOwnerIds.Add(BackpackOwnerId);
        if (VehicleConfig.HasVehicle())
            BagScreen.ATabOwnerIds.Add(VehicleConfig.TrunkOwnerId);
        if (!_openUIs.Contains(nameof(WebUI_BackpackUI)))
            _openUIs.Add(nameof(WebUI_BackpackUI));
        Console.WriteLine(isDualBag ? $"[game] bag screen open: your backpack and owner {ownerIdB}" : "[game] bag screen open: your backpack");
        return BagScreen;
    }

    internal void HideBagScreen(string how)
    {
        BagScreen = null;
        _openUIs.Remove(nameof(WebUI_BackpackUI));
        Console.WriteLine($"[game] bag screen {how}");
    }
}

public static class Reducer_Web_BackpackUI
{
    [MethodImpl(MethodImplOptions.NoInlining)]
    public static State_Web_BackpackUI RA_OpenUI(bool isDualBag, long ownerIdB) => ReduxUISystem.Instance.ShowBagScreen(isDualBag, ownerIdB);

    [MethodImpl(MethodImplOptions.NoInlining)]
    public static void Trigger_RA_Close() => ReduxUISystem.Instance.HideBagScreen("closed");

    [MethodImpl(MethodImplOptions.NoInlining)]
    public static void Trigger_RA_ClearUI() => ReduxUISystem.Instance.HideBagScreen("replaced by another window");
}

public static class Reducer_Data_Item
{
    [MethodImpl(MethodImplOptions.NoInlining)]
    public static State_Data_Item RA_ChangePos(Ac_Item_ChangePos ac, State_Data_Item state)
    {
        if (!state.HeldBy(ac.FromOwnerId).Remove(ac.ItemId, out var item))
        {
            Console.WriteLine($"[game] owner {ac.FromOwnerId} holds no item {ac.ItemId}");
            return state;
        }
        state.HeldBy(ac.ToOwnerId)[ac.ItemId] = item;
        Console.WriteLine($"[game] item {ac.ItemId} moved from {ac.FromOwnerId} to {ac.ToOwnerId}");
        return state;
    }
}

public sealed record Ac_Item_ChangePos(long ItemId, long FromOwnerId, long ToOwnerId)
{
    public static void SendAction(long itemId, long fromOwnerId, long toOwnerId)
    {
        var ui = ReduxUISystem.Instance;
        ui.Items = Reducer_Data_Item.RA_ChangePos(new Ac_Item_ChangePos(itemId, fromOwnerId, toOwnerId), ui.Items);
    }
}

public static class Ac_Item_MoveBag
{
    public static void SendAction(long fromOwnerId, long toOwnerId)
    {
        var items = ReduxUISystem.Instance.Items;
        var moving = items.HeldBy(fromOwnerId).ToList();
        items.HeldBy(fromOwnerId).Clear();
        foreach (var (itemId, item) in moving)
            items.HeldBy(toOwnerId)[itemId] = item;
        Console.WriteLine($"[game] {moving.Count} item(s) moved from {fromOwnerId} to {toOwnerId}");
    }
}

public static class Ac_BackpackUI_Close
{
    public static void SendAction() => Reducer_Web_BackpackUI.Trigger_RA_Close();
}

public static class Ac_Item_RefreshAllBagViews
{
    public static void SendAction() => Console.WriteLine("[game] bag views repainted");
}

public static class Ac_PopText_AddPopText
{
    public static void SendAction(string text) => Console.WriteLine($"[game] pop text: {text}");
}
