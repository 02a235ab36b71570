/*
 * Declares an interaction contract with a completion callback, and a six-value input enum.
 */
using System;
using UnityEngine;

namespace Code
{
    public interface IInteractable
    {
        void Interact(Action interactionDone);
    }
}

namespace Combat
{
    public enum Action
    {
        Up,
        Down,
        Left,
        Right,
        ButtonA,
        ButtonB
    }

}
