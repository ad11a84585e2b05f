/*
 * Stand-in for Il2CppInterop.Runtime.InteropTypes: the base of every game object, with the checked
 * cast the plugin uses.
 */
namespace Il2CppInterop.Runtime.InteropTypes;

public class Il2CppObjectBase
{
    public T? TryCast<T>() where T : Il2CppObjectBase => this as T;
}
