/*
 * Stand-in for the game's GameCore.HotUpdate.Battle.Logic: the game world, with its leading role
 * and the stage of the disaster.
 */
namespace GameCore.HotUpdate.Battle.Logic;

public enum WorldStateType
{
    Loading,
    BeforeDisaster_Mode,
    AfterDisaster_Mode,
}

public sealed class BattleLogicWorld : BaseSingleton<BattleLogicWorld>
{
    public AgentManager _AgentManager = new();
    public GameTimeManager _GameTimeManager = new();
}

public sealed class AgentManager
{
    private readonly object _leadingRole = new();

    public object GetLeadingRole() => _leadingRole;
}

public sealed class GameTimeManager
{
    public WorldStateType WorldStateType = WorldStateType.BeforeDisaster_Mode;
}
