// Stand-in for the Input System package: the project-wide actions, which the host presses or holds, and
// the current gamepad, null unless the host connects one.
using System;
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine.InputSystem;

public class InputAction
{
    public struct CallbackContext { }
    bool pending;
    int frame = -1;
    /// <summary>Host: the value held (Move, Look) until it is held again.</summary>
    public Vector2 value;
    public event Action<CallbackContext> performed;
    /// <summary>Host: the action is pressed and performed in the next frame.</summary>
    public void Press() => pending = true;
    public bool WasPressedThisFrame() => frame == Time.frameCount;
    public bool WasPerformedThisFrame() => frame == Time.frameCount;
    public T ReadValue<T>() where T : struct => (T)(object)value;
    internal void Tick()
    {
        if (!pending) return;
        pending = false;
        frame = Time.frameCount;
        performed?.Invoke(default);
    }
}

public class InputActionAsset
{
    readonly Dictionary<string, InputAction> actions;
    public InputActionAsset(params string[] names) => actions = names.ToDictionary(n => n, _ => new InputAction());
    internal IEnumerable<InputAction> all => actions.Values;
    public InputAction FindAction(string name) => actions.GetValueOrDefault(name);
    public InputAction this[string name] => actions[name];
}

public static class InputSystem
{
    public static InputActionAsset actions;
}

public class Gamepad
{
    public static Gamepad current;
    public bool enabled = true;
    /// <summary>Host: whether a control is held down.</summary>
    public bool pressed;
    public bool IsPressed() => pressed;
}
