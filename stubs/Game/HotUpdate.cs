/*
 * Stand-in for the game's GameCore.HotUpdate: its singletons, the language setting, the vehicle
 * and the global notices. The trunk notice opens the bag screen two-sided, with the trunk as B.
 */
using GameCore.HotUpdate.ReduxUI;

namespace GameCore.HotUpdate;

public abstract class BaseSingleton<T> where T : BaseSingleton<T>, new()
{
    private static T? _instance;

    public static bool IsInstanceCreated => _instance != null;

    public static T Instance => _instance ??= new T();

    // The host's way to end a singleton, as the game does when it leaves a world.
    public static void DestroyInstance() => _instance = null;
}

public sealed class SettingManager : BaseSingleton<SettingManager>
{
    public bool Chinese { get; set; }

    public bool IsChinese() => Chinese;
}

public static class VehicleConfig
{
    public static bool IsOwned { get; set; }

    public static long TrunkOwnerId => 7;

    public static bool HasVehicle() => IsOwned;
}

public enum EnumNotify_Vehicle
{
    VehicleEvent_BagTabTrunk_Open,
}

public static class EventDispatcherTools
{
    public static void NotifyGlobal(EnumNotify_Vehicle notice)
    {
        if (notice == EnumNotify_Vehicle.VehicleEvent_BagTabTrunk_Open)
            Reducer_Web_BackpackUI.RA_OpenUI(isDualBag: true, ownerIdB: VehicleConfig.TrunkOwnerId);
    }
}
