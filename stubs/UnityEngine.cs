/*
 * Stand-in for UnityEngine: key codes, the key pressed this frame and the frame clock, both set by
 * the host as it runs each frame, and the component base whose Update the host calls.
 */
namespace UnityEngine;

public enum KeyCode
{
    None = 0,
    Tab = 9,
    Return = 13,
    Escape = 27,
    Space = 32,
    A = 97, B, C, D, E, F, G, H, I, J, K, L, M, N, O, P, Q, R, S, T, U, V, W, X, Y, Z,
    F1 = 282, F2, F3, F4, F5, F6, F7, F8, F9, F10, F11, F12,
}

public class MonoBehaviour
{
    public MonoBehaviour(IntPtr pointer)
    {
    }
}

public static class Input
{
    public static KeyCode PressedThisFrame { get; set; }

    public static bool GetKeyDown(KeyCode key) => key != KeyCode.None && key == PressedThisFrame;
}

public static class Time
{
    public static float unscaledTime { get; set; }
}
