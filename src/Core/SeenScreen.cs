/*
 * Records whether a seen screen has two sides and who owns the other side.
 */
namespace TrunkAnywhere.Core;

public sealed record SeenScreen(bool IsTwoSided, long OtherOwnerId);
