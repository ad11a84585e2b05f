/*
 * The verdict for an item move: let it through or stop it.
 */
namespace TrunkAnywhere.Core;

public enum MoveVerdict
{
    Allow,
    Block,
}
