using GameCore.HotUpdate;
using Il2CppInterop.Runtime.InteropTypes;

namespace TrunkAnywhere.Adapters;

// The current instance of each game singleton only, never a fresh one when none exists.
internal static class GameSingleton
{
    public static T? Existing<T>() where T : BaseSingleton<T>, new()
    {
        return BaseSingleton<T>.IsInstanceCreated ? BaseSingleton<T>.Instance : null;
    }
}
