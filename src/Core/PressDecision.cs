/*
 * A closed set of key-press outcomes: the private constructor allows only these three nested
 * cases.
 */
namespace TrunkAnywhere.Core;

public abstract record PressDecision
{
    private PressDecision() { }

    public sealed record Ignore(IgnoreReason Reason) : PressDecision;
    public sealed record OpenTrunk : PressDecision;
    public sealed record CloseBackpackThenOpen : PressDecision;
}
