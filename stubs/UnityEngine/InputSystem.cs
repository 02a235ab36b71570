// Stand-in for Unity's Input System package: actions bound to keyboard keys, grouped in maps that
// are enabled and disabled. Engine.PressKey and ReleaseKey stand for the keyboard.
using System;
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine.InputSystem
{
    public class InputAction
    {
        public struct CallbackContext { }

        private static readonly List<InputAction> enabled = new List<InputAction>();
        private static readonly HashSet<string> held = new HashSet<string>();
        internal readonly List<(string part, string key)> bindings = new List<(string, string)>();
        private int performedFrame = -1;

        public string name { get; }
        public event Action<CallbackContext> started, performed, canceled;

        public InputAction(string name, string binding = null)
        {
            this.name = name;
            if (binding != null) bindings.Add((null, KeyOf(binding)));
        }

        /// <summary>
        /// The composite name is ignored. Parts added through With never raise started, performed
        /// or canceled, since KeyChanged matches only unnamed bindings; in Unity a 1D axis
        /// composite is performed as its value changes.
        /// </summary>
        public CompositeSyntax AddCompositeBinding(string composite) => new CompositeSyntax(this);
        public void Enable() { if (!enabled.Contains(this)) enabled.Add(this); }
        public void Disable() => enabled.Remove(this);
        public bool WasPerformedThisFrame() => performedFrame == Time.frameCount;

        /// <summary>A button's or 1D axis's value from the keys held: -1, 0 or 1.</summary>
        public T ReadValue<T>() where T : struct
        {
            float value = 0f;
            if (enabled.Contains(this))
                foreach (var (part, key) in bindings.Where(b => held.Contains(b.key)))
                    value += part == "Negative" ? -1f : 1f;
            // T must be float, and any other type throws on this cast; Unity reads the value type
            // the controls give, such as Vector2.
            return (T)(object)value;
        }

        internal static string KeyOf(string binding) => binding.Substring(binding.LastIndexOf('/') + 1);

        internal static void KeyChanged(string key, bool down)
        {
            if (down ? !held.Add(key) : !held.Remove(key)) return;
            foreach (var action in enabled.Where(a => a.bindings.Contains((null, key))).ToList())
            {
                if (!down)
                {
                    action.canceled?.Invoke(default);
                    continue;
                }
                action.started?.Invoke(default);
                action.performedFrame = Time.frameCount;
                action.performed?.Invoke(default);
            }
        }

        internal static void Reset()
        {
            enabled.Clear();
            held.Clear();
        }
    }

    public struct CompositeSyntax
    {
        private readonly InputAction action;
        internal CompositeSyntax(InputAction action) => this.action = action;

        public CompositeSyntax With(string part, string binding)
        {
            action.bindings.Add((part, InputAction.KeyOf(binding)));
            return this;
        }
    }

    public class InputActionMap
    {
        private readonly List<InputAction> actions = new List<InputAction>();
        public string name { get; }
        public InputActionMap(string name) => this.name = name;

        public InputAction AddAction(string name, string binding = null)
        {
            var action = new InputAction(name, binding);
            actions.Add(action);
            return action;
        }

        public void Enable() => actions.ForEach(a => a.Enable());
        public void Disable() => actions.ForEach(a => a.Disable());
    }
}

namespace UnityEngine.InputSystem.Users
{
    /// <summary>Only here so that the namespace exists; nothing of it is used.</summary>
    public struct InputUser { }
}
