/*
 * Whether the world is before or after the disaster.
 */
namespace TrunkAnywhere.Core;

public enum WorldStage
{
    BeforeDisaster,
    AfterDisaster,
}
