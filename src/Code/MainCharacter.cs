using UnityEngine;

namespace Code
{
    /// <summary>
    /// Kyl: walks with the Move input while walking is on, and talks to the nearest actor with
    /// Interact.
    /// </summary>
    public class MainCharacter : Actor
    {
        private Inputs _inputs;
        private bool _canWalk = true;

        /// <summary>
        /// Set by an Npc's trigger while Kyl stands in it.
        /// </summary>
        public Actor NearestActor { get; set; }

        private void Awake()
        {
            _inputs = new Inputs();
            _inputs.Controlls.Enable();
        }

        private void Update()
        {
            if (!_canWalk) return;
            MovePlayer(_inputs.Controlls.Move.ReadValue<float>());
            if (_inputs.Controlls.Interact.WasPerformedThisFrame() && NearestActor is IInteractable interactable)
            {
                interactable.Interact(() => interactionFinished?.Invoke());
            }
        }

        /// <summary>
        /// Used when Kyl is spawned into a fight, where the combat controls take over.
        /// </summary>
        public void DeactivateWalk()
        {
            _canWalk = false;
        }
    }
}
