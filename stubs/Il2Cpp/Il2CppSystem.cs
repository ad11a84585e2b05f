/*
 * Stand-in for Il2CppSystem.Type: a game class's type, compared by name.
 */
namespace Il2CppSystem;

public sealed record Type(string Name);
