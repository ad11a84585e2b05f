/*
 * Recognizes page messages that start with Prefix and turns the verb after it into a typed
 * command, leaving everything else as Unknown.
 */
using System;

namespace TrunkAnywhere.Core;

/// <summary>
/// The page to mod channel protocol, every message starting with Prefix. Unknown keeps
/// the original text.
/// </summary>
public abstract record PageMessage
{
    public const string Prefix = "slmod|trunkanywhere|";

    private PageMessage()
    {
    }

    /// <summary>
    /// A null message gives false, and the ordinal comparison keeps the match independent of
    /// culture.
    /// </summary>
    public static bool IsOurs(string message) => message is not null && message.StartsWith(Prefix, StringComparison.Ordinal);

    public static PageMessage Parse(string message)
    {
        if(!IsOurs(message))
            return new Unknown(message);

        var rest = message.Substring(Prefix.Length);
        var cut = rest.IndexOf('|');
        // The verb is the text up to the first '|'. For example, Prefix + "diag|a|b" gives the
        // verb diag and the Diag text "a|b".
        var verb = cut < 0 ? rest : rest.Substring(0, cut);

        return verb switch
        {
            "takeAllToTrunk" when cut < 0 => new TakeAllToTrunk(),
            "diag" when cut >= 0 => new Diag(rest.Substring(cut + 1)),
            _ => new Unknown(message)
        };
    }

    /// <summary>Take All toward the trunk side of the page.</summary>
    public sealed record TakeAllToTrunk : PageMessage;

    /// <summary>A diagnostic text the page sends after the verb.</summary>
    public sealed record Diag(string Text) : PageMessage;

    /// <summary>
    /// Holds the whole message, prefix included, and is null when a null message was parsed.
    /// </summary>
    public sealed record Unknown(string Text) : PageMessage;
}
