/*
 * Ability that, when not on cooldown, raises the opposing combatant's fail stat by 2, lowers its
 * dodge stat by 2, then starts the cooldown.
 */
namespace Combat
{
    public class Debuff : Ability
    {
        private void Awake()
        {
            abilityName = "Debuff";
        }
        public override void Use()
        {

            if (onCooldown)
            {
                return;
            }
            enemyCombatant.ChangeStat(Combatant.StatType.CurrentFail, 2);
            enemyCombatant.ChangeStat(Combatant.StatType.CurrentDodge, -2);

            StartCooldown();
        }
    }
}
