/*
 * Ability that, when not on cooldown, deals dmg damage (1 unless set in the inspector) to the
 * opposing combatant through ChangeStat, where a dodge roll may negate it, then starts the
 * cooldown.
 */
using UnityEngine;

namespace Combat
{
    public class LightAttack : Ability
    {
        /// <summary>
        /// The amount of damage dealt on Hit
        /// </summary>
        [SerializeField] private int dmg = 1; 
        private void Awake()
        {
            abilityName = "LightAttack";
        }
        public override void Use()
        {
            if (onCooldown)
            {
                Debug.Log("Ability Light Attack on CD");
                return;
            }
            enemyCombatant.ChangeStat(Combatant.StatType.CurrentHP, -dmg);
            StartCooldown();
        }
    }
}
