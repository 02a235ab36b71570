/*
 * Ability that, when not on cooldown, raises its owner's dodge stat by 2, lowers its fail stat by
 * 2, then starts the cooldown.
 */
using UnityEngine;

namespace Combat
{
    public class Buff : Ability
    {
        private void Awake()
        {
            abilityName = "Buff"; 
        }
        public override void Use()
        {
            if (onCooldown)
            {
                return;
            }
            self.ChangeStat(Combatant.StatType.CurrentDodge, 2);
            self.ChangeStat(Combatant.StatType.CurrentFail, -2);

            StartCooldown();
        }

    }
}
