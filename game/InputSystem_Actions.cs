using UnityEngine.InputSystem;

/// <summary>
/// The project's input actions, reduced to the UI map's Pause action (Escape).
/// </summary>
public class InputSystem_Actions
{
    public UIActions UI { get; } = new UIActions();

    public class UIActions
    {
        public InputAction Pause { get; } = new InputAction("Pause", binding: "<Keyboard>/escape");

        public void Enable() => Pause.Enable();

        public void Disable() => Pause.Disable();
    }
}
