/*
 * Ability that, when not on cooldown, gives its owner 3 HP, capped by ChangeStat at the missing
 * HP, then starts the cooldown.
 */
using UnityEngine;

namespace Combat
{
    public class Heal : Ability
    {
        private void Awake()
        {
            abilityName = "Heal";
        }
        public override void Use()
        {
            if (onCooldown)
            {
                Debug.Log("Ability on CD");
                return;
            } 
            self.ChangeStat(Combatant.StatType.CurrentHP, 3);
            StartCooldown();
        }
    }
}
