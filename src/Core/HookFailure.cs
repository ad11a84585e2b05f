/*
 * Recognises log messages that begin exactly with Prefix, compared case-sensitively.
 */
namespace TrunkAnywhere.Core;

public static class HookFailure
{
    public const string Prefix = "could not hook";

    public static bool Is(string message) => message.StartsWith(Prefix, System.StringComparison.Ordinal);
}
