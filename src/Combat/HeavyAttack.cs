/*
 * Ability that, when not on cooldown, deals 3 damage to the opposing combatant, which ChangeStat's
 * dodge roll may negate, then starts the cooldown.
 */
using UnityEngine;

namespace Combat
{
    public class HeavyAttack : Ability
    {
        private void Awake()
        {
            abilityName = "HeavyAttack";
        }
        public override void Use()
        {
            if (onCooldown)
            {
                Debug.Log("Ability on CD");
                return;
            }
            enemyCombatant.ChangeStat(Combatant.StatType.CurrentHP, -3);
            StartCooldown();
        }   
    }
}
