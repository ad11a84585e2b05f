/*
 * Stand-in for Il2CppInterop.Runtime: the type of a game class, as the IL2CPP runtime names it.
 */
namespace Il2CppInterop.Runtime;

public static class Il2CppType
{
    public static Il2CppSystem.Type Of<T>() => new(typeof(T).Name);
}
