/*
 * Either no game is running, or a snapshot of the game state was taken.
 */
namespace TrunkAnywhere.Core;

// 世界里的「读」。没有输入、没有 Unity、没有延迟。
public abstract record PressRead
{
    private PressRead() { }

    public sealed record NoGame : PressRead;
    public sealed record InGame(GameState State) : PressRead;
}
