/*
 * Player combatant driven by direction and button combos. Each press during the player's turn
 * appends an action to combo. ValidateCombo compares combo with every ability's comboRecipe: it
 * uses the first full match and clears combo, or calls Fail when no recipe still matches.
 * DisplayPrompt shows the next key to press from a fixed prompt sequence chosen by the combo's
 * first action. CombatController calls EnableTurn and DisableTurn to switch input on and off and
 * to reset the combo, the valid flags and the prompts between turns.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.InputSystem;
using UnityEngine.InputSystem.Users;
using UnityEngine.UI;

namespace Combat
{
    public class PlayerCombat : Combatant
    {
        #region Variables
        #region Abilities
        private Ability currentAbility;
        #endregion
        #region InputAction
        private Inputs _playerInputAction;
        private InputAction _up;
        private InputAction _down;
        private InputAction _left;
        private InputAction _right;
        private InputAction _buttonA;
        private InputAction _buttonB;
        /// <summary>
        /// Actions pressed so far in this attempt; cleared on each ability use, each fail and each
        /// turn change.
        /// </summary>
        private List<Action> combo;
        #endregion
        #region EditorFields
        [SerializeField] private bool isDebug;
        #endregion
        #region UI Variables
        /// <summary>
        /// Sprites named after the keys DisplayPrompt uses ("up", "down", "left", "right"), stored
        /// by name in linkedPrompts.
        /// </summary>
        [SerializeField] private List<Sprite> prompts;
    
        private Dictionary<string, Sprite> linkedPrompts;
        /// <summary>
        /// Prompt keys still to show for the combo in progress; DisplayPrompt takes one off the
        /// front per press.
        /// </summary>
        private List<string> keys;
        [SerializeField] private Image currentPrompt;
        #endregion
        #endregion
        #region Unity Methods
        private void Awake()
        {
            linkedPrompts = new Dictionary<string, Sprite>();
            keys = new List<string>();
            combo = new List<Action>();

            foreach (var prompt in prompts)
            {
                // Sprite names must be unique, because Dictionary.Add throws on a duplicate key.
                linkedPrompts.Add(prompt.name, prompt);
            }
            _playerInputAction = new Inputs();
            _up = _playerInputAction.CombatControls.Up;
            // Every direction and button handler follows the same steps: append its action unless
            // the action was also performed this frame, validate, then update the prompt.
            // Validation runs first so that a use or fail that empties combo also hides the
            // prompt.
            _up.started += _ =>
            {
                if (!_up.WasPerformedThisFrame())
                {
                    combo.Add(Action.Up);
                }
                ValidateCombo();
                DisplayPrompt();
            };
            _down = _playerInputAction.CombatControls.Down;
            _down.started += _ =>
            {
                if(!_down.WasPerformedThisFrame()){
                    combo.Add(Action.Down);
                }
                ValidateCombo();
                DisplayPrompt();
            };
            _left = _playerInputAction.CombatControls.Left;
            _left.started += _ =>
            {
                if(!_left.WasPerformedThisFrame())
                {
                    combo.Add(Action.Left);
                }
                ValidateCombo();
                DisplayPrompt();
            };
            // The right direction is bound to the CombatControls action named Rechts.
            _right = _playerInputAction.CombatControls.Rechts;
            _right.started += _ =>
            {
                if(!_right.WasPerformedThisFrame()){
                    combo.Add(Action.Right);
                }
                ValidateCombo();
                DisplayPrompt();
            };
            _buttonA = _playerInputAction.CombatControls.A;
            _buttonA.started += _ =>
            {
                if(!_buttonA.WasPerformedThisFrame()){

                    combo.Add(Action.ButtonA);
                }
                ValidateCombo();
                DisplayPrompt();
            };
            _buttonB = _playerInputAction.CombatControls.B;
            _buttonB.started += _ =>
            {
                if(!_buttonB.WasPerformedThisFrame()){
                    combo.Add(Action.ButtonB);
                }
                ValidateCombo();
                DisplayPrompt();
            };
        }
        protected override void Start()
        {
            base.Start();
            // Nothing else hands the player its target; the abilities read it in their Start.
            enemy = controller.enemy;
            Log("enabled player");
            
            currentPrompt.gameObject.SetActive(false);
        }

        private void OnDestroy()
        {
            // Actions stay enabled past their owner; this stops callbacks on a destroyed player.
            _playerInputAction.CombatControls.Disable();
        }
        #endregion
        #region Functionality

        #region Public Mehtods
        public void EnableTurn()
        {
            // Starts the turn with every ability eligible and with no combo or pending prompt.
            _playerInputAction.CombatControls.Enable();
            foreach (var ability in abilities)
            {
                ability.isValid = true;
            }

            combo.Clear();
            keys.Clear();
        }

        public void DisableTurn()
        {
            // Input stops at once and the abilities are marked invalid; pending prompt keys are
            // left for EnableTurn to clear.
            _playerInputAction.CombatControls.Disable();
            currentPrompt.gameObject.SetActive(false);

            foreach (var ability in abilities)
            {
                ability.isValid = false;
            }
            combo.Clear();
        }

        #endregion
        #region Private Methods

        private void CheckInputs()
        {
            // Builds the combo as joined action names, such as "UpDown", and logs it only when
            // isDebug is set.
            string temp = "";
            foreach (var combination in combo)
            {
                temp += combination.ToString();
            }
            Log(temp);
        }
        private void DisplayPrompt()
        {
            currentPrompt.gameObject.SetActive(true);

            // An empty combo, as left by a use or a fail in ValidateCombo, hides the prompt.
            if (combo.Count == 0)
            {
                currentPrompt.gameObject.SetActive(false);
                return;
            }

            // A sequence is chosen only when none is pending. The choice follows the combo's first
            // action: Down picks Heal's sequence, Right LightAttack's, Left HeavyAttack's and Up
            // Debuff's, each only if that component is on this GameObject and off cooldown. These
            // lists are written here and are not read from comboRecipe.
            if (keys.Count == 0)
            {
                switch (combo[0])
                {
                    case Action.Down:
                        if (gameObject.GetComponent<Heal>() != null && !gameObject.GetComponent<Heal>().onCooldown)
                        {
                            keys = new List<string>
                            {
                                "up",
                                "down"
                            };
                        }
                        break;
                    case Action.Right:
                        if (gameObject.GetComponent<LightAttack>() != null && !gameObject.GetComponent<LightAttack>().onCooldown)
                        {
                            keys = new List<string>
                            {
                                "left",
                                "up",
                            };
                        }
                        break;
                    case Action.Left:
                        if (gameObject.GetComponent<HeavyAttack>() != null && !gameObject.GetComponent<HeavyAttack>().onCooldown)
                        {
                            keys = new List<string>
                            {
                                "right",
                                "left",
                                "right",
                                "down",
                                "up"
                            };
                        }
                        break;
                    case Action.Up:
                        if (gameObject.GetComponent<Debuff>() != null && !gameObject.GetComponent<Debuff>().onCooldown)
                        {
                            keys = new List<string>
                            {
                                "left",
                                "right",
                                "down"
                            };
                        }
                        break;
                    default:
                        currentPrompt.gameObject.SetActive(false);
                        break;
                }
            }

            // Each call shows the front key and removes it. For example, Down with Heal ready
            // queues up and down, shows "up" now and "down" on the next press. Once the queue is
            // empty, the next call with a non-empty combo picks the sequence again from combo[0].
            if (keys.Count > 0)
            {
                currentPrompt.gameObject.SetActive(true);
                currentPrompt.sprite = linkedPrompts[keys.First()];
                keys.Remove(keys.First());
            }
            else
            {
                currentPrompt.gameObject.SetActive(false);
            }
            
        }
        private void ValidateCombo()
        {
            //iterate over abilities in reverse
            for (var i = abilities.Count - 1; i >= 0; i--)
            {
                // Abilities are checked from last to first, so when two recipes complete on the
                // same press, the later one in the list is used. A recipe that is a prefix of
                // another completes first and is used before the longer one can complete.
                var ability = abilities[i];
                if (!ability.isValid) continue;
                
                //validate ability combo
                for (var j = 0; j < combo.Count; j++)
                {
                    //if combination and needed action do not match, we invalidate the ability
                    if (!ability.comboRecipe[j].Equals(combo[j]))
                        {
                            abilities[i].isValid = false;
                            break;
                        }

                    // A full match is used even if the ability is on cooldown; its Use then
                    // returns early, and combo still resets.
                    if (j == ability.comboRecipe.Count - 1)
                    {
                        //use the ability
                        combo = new List<Action>();
                        UseAbility(ability);
                        keys.Clear();
                        foreach (var combatAbility in abilities)
                        {
                            combatAbility.isValid = true;
                        }
                        return;
                    }
                    //ability is still valid
                }
            }
            //Check for any invalid abilities
            if (abilities.All(ability => !ability.isValid))
            {
                // No recipe still matches the combo, so the attempt is dropped and Fail takes a
                // second off the turn through CombatController. With an empty abilities list All
                // returns true, so every press fails.
                combo.Clear();
                keys.Clear();
                Fail();
            }
            
            // All flags are reset, so the next press checks every ability against the whole combo
            // from its first action.
            foreach (Ability ability in abilities )
            {
                ability.isValid = true;
            }


        }
        protected override void Die()
        {
            base.Die();
            // Turns the player 90° the opposite way to Enemy.Die and hides any prompt left on
            // screen.
            transform.Rotate(Vector3.forward,-90f);
            
            currentPrompt.gameObject.SetActive(false);
            
        }
        #endregion
        #region Utils
        
        private void Log(string message)
        {
            if (isDebug)
            {
                Debug.Log("[PlayerCombat]" + message);
            }
        }

        #endregion
        #endregion
    }   
}
