/*
 * Stand-in for Il2CppSystem.Collections.Generic: the game's lists and dictionaries, which behave
 * as the .NET ones do.
 */
namespace Il2CppSystem.Collections.Generic;

public class List<T> : System.Collections.Generic.List<T>
{
}

public class Dictionary<TKey, TValue> : System.Collections.Generic.Dictionary<TKey, TValue> where TKey : notnull
{
}
