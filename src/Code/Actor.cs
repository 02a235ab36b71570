/*
 * Moves a character sideways with a CharacterController, faces its sprite along the last non-zero
 * input and drives the animator's walking flag. Combat code also uses it to fire an animator
 * trigger named after an ability and to read the sprites shown as combat portraits.
 */
using Combat;
using UnityEngine;

namespace Code
{
    public class Actor : MonoBehaviour
    {
        [SerializeField] private Animator _animator;
        [SerializeField] private SpriteRenderer _spriteRenderer;
        [SerializeField] private CharacterController _controller;
        [SerializeField] private float speed;
        private bool isWalking;
        [SerializeField] private Sprite[] combatSprites;
        public Sprite[] CombatSprites
        {
            get { return combatSprites; }
            set { combatSprites = value; }
        }
        protected int maxHP;
        protected float curentHP;

        private float lastInput;
        public System.Action interactionFinished;
        /// <summary>
        /// Positive input moves along transform.right and negative input moves against it. For
        /// example, input -1 flips the sprite, and it stays flipped while input then sits at zero,
        /// because lastInput keeps the last non-zero sign.
        /// </summary>
        protected void MovePlayer(float input)
        {
            if (input != 0)
            {
                lastInput = input;
                _spriteRenderer.flipX = input < 0;
            } 
            else
            {
                _spriteRenderer.flipX = lastInput < 0;
            }

            Vector3 movementDirection = transform.right * input;
            _controller.Move(movementDirection * speed * Time.deltaTime);
            isWalking = !(input == 0);
            _animator.SetBool("IsWalking", isWalking);
        }

        /// <summary>
        /// The animator needs one trigger per ability name, such as "HeavyAttack".
        /// </summary>
        public void SetAnim(Ability ability)
        {
            Debug.Log($"{ability.abilityName} is set in anim controller {_animator}");
            _animator.SetTrigger(ability.abilityName);
        }

    }

}
