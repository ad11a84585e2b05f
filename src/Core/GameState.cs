/*
 * An immutable snapshot of the game conditions taken at one key press.
 */
namespace TrunkAnywhere.Core;

public sealed record GameState(
    WorldStage Stage,
    bool HasVehicle,
    bool IsTyping,
    bool IsGameInputOff,
    bool IsOtherWindowOpen,
    BagView Bag);
