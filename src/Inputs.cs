/*
 * Builds the game's two action maps in code: Controlls, which MainCharacter enables in Awake and
 * reads in each Update to walk and talk, and CombatControls for the combo keys. Each map's
 * constructor adds its actions with their keyboard bindings, so both maps are ready as soon as
 * Inputs is created.
 */
using UnityEngine.InputSystem;

/// <summary>
/// The game's input actions, in the form the Input System generates from them: map Controlls for
/// walking and talking, map CombatControls for the fight combos.
/// </summary>
public class Inputs
{
    public ControllsActions Controlls { get; } = new ControllsActions();
    public CombatControlsActions CombatControls { get; } = new CombatControlsActions();

    public class ControllsActions : InputActionMap
    {
        public InputAction Interact { get; }
        public InputAction Move { get; }

        public ControllsActions() : base("Controlls")
        {
            Interact = AddAction("Interact", binding: "<Keyboard>/e");
            Move = AddAction("Move");
            // A gives -1 and D gives +1 on this axis, which MainCharacter reads as a float and
            // passes to MovePlayer.
            Move.AddCompositeBinding("1DAxis").With("Negative", "<Keyboard>/a").With("Positive", "<Keyboard>/d");
        }
    }

    public class CombatControlsActions : InputActionMap
    {
        public InputAction Up { get; }
        public InputAction Down { get; }
        public InputAction Left { get; }
        public InputAction Rechts { get; }
        public InputAction A { get; }
        public InputAction B { get; }

        public CombatControlsActions() : base("CombatControls")
        {
            Up = AddAction("Up", binding: "<Keyboard>/w");
            Down = AddAction("Down", binding: "<Keyboard>/s");
            Left = AddAction("Left", binding: "<Keyboard>/a");
            // Left and Rechts use the same A and D keys as the Move composite in Controlls.
            Rechts = AddAction("Rechts", binding: "<Keyboard>/d");
            A = AddAction("A", binding: "<Keyboard>/j");
            B = AddAction("B", binding: "<Keyboard>/k");
        }
    }
}
