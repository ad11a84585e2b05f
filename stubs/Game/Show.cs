/*
 * Stand-in for the game's GameCore.HotUpdate.Battle.Show: its hotkeys, a small table of keys bound
 * to its own actions, its switch that turns them off and whether a text field has the focus.
 */
using System.Runtime.CompilerServices;
using UnityEngine;

namespace GameCore.HotUpdate.Battle.Show;

public enum HotKeyAction
{
    None,
    OpenBackpack,
    OpenTrunk,
    OpenMap,
}

public sealed class HotKeyManager : BaseSingleton<HotKeyManager>
{
    private static readonly Dictionary<KeyCode, HotKeyAction> Bindings = new()
    {
        [KeyCode.B] = HotKeyAction.OpenBackpack,
        [KeyCode.T] = HotKeyAction.OpenTrunk,
        [KeyCode.M] = HotKeyAction.OpenMap,
    };

    public static bool IsTextFieldFocused { get; set; }

    public bool _isInputDisabled;

    public static bool IsUGUIInputFocused() => IsTextFieldFocused;

    public static bool IsKeyTakenByOtherAction(KeyCode key, HotKeyAction except) =>
        Bindings.TryGetValue(key, out var action) && action != except;

    // The game reads its own hotkeys here each frame; in the stand-in the host's actions stand for
    // them.
    [MethodImpl(MethodImplOptions.NoInlining)]
    public void Update()
    {
    }
}
