/*
 * Combat logic shared by the player and the enemy. Start fills the current stats from the
 * inspector maxima and registers the fail and death events with the CombatController. Abilities
 * then change stats through ChangeStat, which rolls dodges, caps healing, updates the damage bar,
 * shows a short coloured bark and plays a sound looked up in combatSfx. UseAbility plays the
 * ability's animation on the Actor and calls its Use; Fail raises OnFailedAbility, and falling to
 * zero HP raises OnDied. SoundWrapper pairs a combat sound category with a SoundManager sound for
 * the inspector.
 */
using System;
using System.Collections.Generic;
using Code;
using Core;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

namespace Combat
{
    public class Combatant : MonoBehaviour
    {
        /// <summary>
        /// List of Abilities of the combatant
        /// </summary>
        public List<Ability> abilities;

        /// <summary>
        /// Time Left to Select for the player or time until the enemy uses its ability
        /// </summary>
        [HideInInspector] public int currentTurntime;
        #region Editor Fields
        /// <summary>
        /// Start copies these maxima into the current stats. MAXTURNTIME also sets this combatant's
        /// turn length in CombatController and, for Enemy, the numerator of the interval between
        /// abilities.
        /// </summary>
        [Space]
        [Header("Initial stats")]
        /// <summary>
        /// Max HP at game start
        /// </summary>
         [SerializeField] protected int MAXHP = 10;
        /// <summary>
        /// Max Dodge at game start
        /// </summary>
        [SerializeField] protected int MAXDODGE = 1;
        /// <summary>
        /// Maxspeed at game start
        /// </summary>
        [SerializeField] protected int MAXSPEED = 1;
        /// <summary>
        /// Max TurnTime at game start (TurnTime )
        /// </summary>
        [SerializeField] public int MAXTURNTIME = 10;


        /// <summary>
        /// controller must be assigned, because Start registers the events on it. enemy is the
        /// target, which each subclass's Start assigns.
        /// </summary>
        [Space]
        [Header("Combat Dependencies")]
        /// <summary>
        /// Reference to the CombatController
        /// </summary>
        [SerializeField] protected CombatController controller;
        /// <summary>
        /// Reference to the Enemy
        /// </summary>
        [HideInInspector] public Combatant enemy;

        /// <summary>
        /// Category-to-sound pairs set in the inspector.
        /// </summary>
        [SerializeField] private List<SoundWrapper> combatSfx;

        /// <summary>
        /// hpBar is optional. barkText must be assigned, because Start and Bark use it without a
        /// check.
        /// </summary>
        [Space]
        [Header("UI elements")]
        [SerializeField] private Slider hpBar;
        [SerializeField] private TMP_Text barkText;
        [SerializeField] private Color positiveColor;
        [SerializeField] private Color negativeColor;
        #endregion
        protected enum ColorType
        {
            Neutral,
            Positive,
            Negative
        }

        #region Stats
        /// <summary>
        /// Start resets these from the maxima, except currentFail, which starts at 0 unless a
        /// subclass sets it, as Enemy does.
        /// </summary>
        [HideInInspector] public int currentHP;
        [HideInInspector] public int currentDodge;
        [HideInInspector] public int currentSpeed;
        [HideInInspector] public int currentFail;
        /// <summary>
        /// Receives the spawned Actor from CombatController.Start; UseAbility plays animations on
        /// it.
        /// </summary>
        [SerializeField] private Actor actor;

        public Actor Actor
        {
            get { return actor; }
            set { actor = value; }
        }

        #endregion
        #region Turn Variables
        /// <summary>
        /// Set by Die. CombatController reads it to choose between the death screen and a win.
        /// </summary>
        public bool isDead;
        protected bool isActiveTurn;

        [HideInInspector] public bool IsActiveTurn => isActiveTurn;

        /// <summary>
        /// Cached in Start so that ChangeStat does not test hpBar against null on every change.
        /// </summary>
        private bool _isHpBarNotNull = false;
        #endregion
        #region Events
        /// <summary>
        /// CombatController adds its handlers in Start, and Fail and Die invoke them directly.
        /// </summary>
        public delegate void FailedAbilityHandler();
        public event FailedAbilityHandler OnFailedAbility;

        public delegate void DiedHandler();
        public event DiedHandler OnDied;
        #endregion

        private void Awake()
        {
            SoundManager.LoadMixer();
        }

        #region Unity Methods
        /// <summary>
        /// Sets the initial combat Settings
        /// Registers Events from the CombatController
        /// </summary>
        protected virtual void Start()
        {
            currentDodge = MAXDODGE;
            currentHP = MAXHP;
            currentSpeed = MAXSPEED;
            currentTurntime = MAXTURNTIME;

            // The bark text stays hidden until the first bark.
            barkText.gameObject.SetActive(false);
            if (hpBar != null)
            {
                _isHpBarNotNull = true;
                hpBar.maxValue = MAXHP;
                // The bar starts empty and fills as HP is lost, because ChangeStat subtracts each
                // HP change from it. A 3-point hit adds 3, and a heal removes the healed amount.
                hpBar.value = 0;
            }
            // Must run after controller is assigned; the handlers registered here are the ones
            // Fail and Die invoke.
            controller.SubscribeToFailedAbility(ref OnFailedAbility);
            controller.SubscribeToDied(ref OnDied);

        }
        #endregion
        #region Functionality

        #region PublicMethods
        public enum StatType
        {
            CurrentHP,
            CurrentSpeed,
            CurrentDodge,
            CurrentFail,
            CurrentTurntime
        }
        /// <summary>
        /// Positive values are gains and negative values are losses, except for CurrentFail, where
        /// a rise is the debuff. Zero takes each stat's non-positive branch: a dodge roll with no
        /// damage for HP, a negative bark for speed, dodge and turn time, and "Buff!" for fail.
        /// </summary>
        public void ChangeStat(StatType stat, int value)
        {
            switch (stat)
            {
                case StatType.CurrentHP:
                    if (value > 0)
                    {
                        // Healing is capped at the missing HP. With MAXHP 10 and currentHP 9, a
                        // heal of 3 adds 1, and the bark shows 1.
                        value = Math.Clamp(value, 0, MAXHP - currentHP);
                        currentHP += value;
                        if (_isHpBarNotNull)
                        {
                            hpBar.value -= value;
                        }
                        Bark(value.ToString(), ColorType.Positive);
                        SoundManager.PlaySound(GetCombatSFX(SoundWrapper.CombatSFX.Heal), SoundManager.Mixer.Sfx);
                    }
                    else
                    {
                        // Damage lands only if the dodge roll fails, and the bark shows the
                        // negative amount, such as "-3".
                        if (!Dodge())
                        {
                            currentHP += value;
                            if (_isHpBarNotNull)
                            {
                                hpBar.value -= value;
                            }
                            Bark(value.ToString(), ColorType.Negative);
                            SoundManager.PlaySound(GetCombatSFX(SoundWrapper.CombatSFX.Attack), SoundManager.Mixer.Sfx);
                        }
                        else
                        {
                            Bark("Dodge", ColorType.Positive);
                            SoundManager.PlaySound(GetCombatSFX(SoundWrapper.CombatSFX.Dodge), SoundManager.Mixer.Sfx);
                        }
                    }
                    // Checked after every HP change, including heals and dodged hits.
                    if (currentHP <= 0)
                    {
                        Die();
                    }
                    break;
                case StatType.CurrentSpeed:
                    currentSpeed += value;
                    if (value > 0)
                    {
                        Bark("Buff!", ColorType.Positive);
                        SoundManager.PlaySound(GetCombatSFX(SoundWrapper.CombatSFX.Heal), SoundManager.Mixer.Sfx);
                    }
                    else
                    {
                        Bark("Debuff!", ColorType.Negative);
                        SoundManager.PlaySound(GetCombatSFX(SoundWrapper.CombatSFX.Fail), SoundManager.Mixer.Sfx);
                    }
                    break;
                case StatType.CurrentDodge:
                    currentDodge += value;
                    if (value > 0)
                    {
                        Bark("Buff!", ColorType.Positive);
                        SoundManager.PlaySound(GetCombatSFX(SoundWrapper.CombatSFX.Heal), SoundManager.Mixer.Sfx);
                    }
                    else
                    {
                        Bark("Debuff!", ColorType.Negative);
                        SoundManager.PlaySound(GetCombatSFX(SoundWrapper.CombatSFX.Fail), SoundManager.Mixer.Sfx);
                    }
                    break;
                // Enemy's fail roll succeeds when a roll from 0 to 10 is at most currentFail, so a
                // rise in this stat is the debuff.
                case StatType.CurrentFail:
                    currentFail += value;
                    if (value > 0)
                        Bark("Debuff!", ColorType.Negative);
                    else
                        Bark("Buff!", ColorType.Positive);
                    break;
                case StatType.CurrentTurntime:
                    currentTurntime += value;
                    if (value > 0)
                    {
                        Bark("Added Time!", ColorType.Positive);
                        SoundManager.PlaySound(GetCombatSFX(SoundWrapper.CombatSFX.Heal), SoundManager.Mixer.Sfx);
                    }
                    else
                    {
                        Bark("Fail!", ColorType.Negative);
                        SoundManager.PlaySound(GetCombatSFX(SoundWrapper.CombatSFX.Fail), SoundManager.Mixer.Sfx);
                    }
                    break;
                default:
                    Debug.LogWarning("[Combatant]" + name + "Unsupported stat type");
                    break;
            }

        }
        public void AddAbility(Ability ability)
        {
            abilities.Add(ability);
        }

        public void RemoveAbility(Ability ability)
        {
            abilities.Remove(ability);
        }

        public void SetTurnActive(bool active)
        {
            isActiveTurn = active;
        }
        /// <summary>
        /// Invokes Die() with 0 HP
        /// </summary>
        public void Kill()
        {
            // Bypasses ChangeStat, so there is no dodge roll, no bar update and no bark.
            currentHP = 0;
            Die();
        }
        #endregion
        #region ProtectedMethods
        /// <summary>
        /// Invokes the OnFailedAbilityEvent
        /// </summary>
        protected virtual void Fail()
        {
            Debug.Log("[Combatant]" + name + " failed to use Ability");
            Bark("Fail!", ColorType.Negative);
            SoundManager.PlaySound(GetCombatSFX(SoundWrapper.CombatSFX.Fail), SoundManager.Mixer.Sfx);
            // CombatController's handler takes one second off the running turn.
            OnFailedAbility();
        }
        /// <summary>
        /// The animation trigger fires even for an ability on cooldown; only the name bark is
        /// skipped. The Use methods of the shown abilities return early while on cooldown.
        /// </summary>
        public void UseAbility(Ability ability)
        {
            actor.SetAnim(ability);
            if (!ability.onCooldown)
            {
                Bark(ability.abilityName);
            }
            ability.Use();
        }
        /// <summary>
        /// Colours the text by type; Neutral and any value not listed give white.
        /// </summary>
        protected void Bark(string message, ColorType type = ColorType.Neutral)
        {
            barkText.gameObject.SetActive(true);
            barkText.text = message;
            switch (type)
            {
                case ColorType.Neutral:
                    barkText.color = Color.white;
                    break;
                case ColorType.Negative:
                    barkText.color = negativeColor;
                    break;
                case ColorType.Positive:
                    barkText.color = positiveColor;
                    break;
                default:
                    barkText.color = Color.white;
                    break;
            }
        }
        /// <summary>
        /// Sets isDead to True and invokes OnDied 
        /// </summary>
        protected virtual void Die()
        {
            // isDead is set before OnDied fires, so CloseCombat can tell whether the player died.
            isDead = true;
            Debug.Log("[Combatant]" + name + " died");
            SoundManager.PlaySound(GetCombatSFX(SoundWrapper.CombatSFX.Die), SoundManager.Mixer.Sfx);
            OnDied();
        }
        /// <summary>
        /// Random.Range with ints excludes the upper bound, so the roll is 0 to 10. currentDodge 1
        /// dodges on 0 or 1, a 2 in 11 chance. A value of 10 or more always dodges, and a negative
        /// value never does.
        /// </summary>
        private bool Dodge()
        {
            if (UnityEngine.Random.Range(0, 11) <= currentDodge) return true;
            return false;
        }        
        /// <summary>
        /// Returns the sound of the first matching entry; with no match it falls back to
        /// SoundManager.Sound.Fail.
        /// </summary>
        private SoundManager.Sound GetCombatSFX(SoundWrapper.CombatSFX type)
        {
            foreach (var wrapper in combatSfx)
            {
                if (wrapper._soundName == type)
                {
                    return wrapper._soundType;
                }
            }

            return SoundManager.Sound.Fail;
        }
        #endregion

        #endregion
    }
    /// <summary>
    /// Serializable so that the combatSfx list can be filled in the inspector. Each entry maps one
    /// CombatSFX category to one SoundManager sound.
    /// </summary>
    [Serializable]
    public class SoundWrapper
    {
        [SerializeField] public CombatSFX _soundName;
        public enum CombatSFX {
            Attack,
            Heal,
            Dodge,
            Fail,
            Die,
        }

        [SerializeField] public SoundManager.Sound _soundType;

        public SoundWrapper(SoundWrapper.CombatSFX soundName, SoundManager.Sound soundType)
        {
            _soundType = soundType;
            _soundName = soundName;
        }
    }
}
