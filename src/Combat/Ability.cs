/*
 * Base behaviour for a combatant's abilities: subclasses implement Use and call StartCooldown to
 * run a per-frame countdown from maxCooldown to zero. Start caches the sibling Combatant and its
 * enemy, and notes whether the optional slider and panel are assigned. While counting down,
 * onCooldown is true and the slider shows the remaining time. Each Update shows the panel while
 * the ability is cooling down or marked invalid.
 */
using UnityEngine.UI;
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using Core;

namespace Combat
{
    public abstract class Ability : MonoBehaviour
    {
        public string abilityName;
        [SerializeField]
        protected Combatant enemyCombatant;
        protected Combatant self;

        [SerializeField]
        protected float maxCooldown;
        [HideInInspector]
        public float currentCooldown;
        [HideInInspector]
        public bool onCooldown;

        public List<Action> comboRecipe;

        [HideInInspector]
        public bool isValid = true;

        [SerializeField]
        public Slider counter;
        /// <summary>
        /// Set only in Start, so a counter or panel assigned after Start is never updated or shown.
        /// </summary>
        private bool _iscounterNotNull;
        private bool _isPanelNotNull;
        [SerializeField]
        private Image panel;
        public abstract void Use();
        private void Awake()
        {
            SoundManager.LoadMixer();
        }
        private void Start()
        {
            currentCooldown = maxCooldown;
            if (counter != null)
            {
                _iscounterNotNull = true;
                // A full slider therefore means the whole cooldown is still left.
                counter.maxValue = maxCooldown;
            }
            if (panel != null)
            {
                _isPanelNotNull = true;
            }
            //set self to combatant script
            self = this.GetComponent<Combatant>();
            //hide indicator if there is one
            if (_isPanelNotNull)
            {
                panel.gameObject.SetActive(false);
            }
            // Overwrites any inspector value with the enemy of this GameObject's Combatant.
            enemyCombatant = this.gameObject.GetComponent<Combatant>().enemy;
        }
        private void Update()
        {
            if (_isPanelNotNull)
            {
                panel.gameObject.SetActive(onCooldown || !isValid);
            }
        }
        /// <summary>
        /// Initiate an ability with a cooldown
        /// </summary>
        protected void StartCooldown()
        {
            // A call during a running countdown neither restarts nor stacks it.
            if (!onCooldown)
            {
                StartCoroutine(CooldownRoutine());
            }
        }
        /// <summary>
        /// Instantly resets an ability's cooldown
        /// </summary>
        private void ResetCooldown()
        {
            StopCoroutine("CooldownRoutine");
            currentCooldown = maxCooldown;
            onCooldown = false;
        }

        private IEnumerator CooldownRoutine()
        {
            onCooldown = true;
            currentCooldown = maxCooldown;
            while (currentCooldown > 0)
            {
                // Yielding before subtracting keeps the full value for one frame. For example, a
                // maxCooldown of 2 at 60 fps ends after about 120 frames, often just below zero.
                yield return null;
                currentCooldown -= Time.deltaTime;
                if (_iscounterNotNull)
                {
                    counter.value = currentCooldown;
                }
            }
            onCooldown = false;
        }
    }
}
