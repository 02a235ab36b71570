/*
 * Enemy combatant that acts on its own. While its turn is active, a coroutine uses its abilities
 * in list order at a fixed interval, and each use must first pass a fail roll. CombatController
 * starts the coroutine when the enemy's turn begins and stops it when the turn passes to the
 * player; dying also stops it.
 */
using System;
using System.Collections;
using UnityEngine;

namespace Combat
{
    public class Enemy : Combatant
    {
        
        [SerializeField] protected int MAXFAIL = 1;
        private Coroutine abilityCoroutine;
        private Ability currentAbility;
        [SerializeField] private int currentAbilityindex;
        public bool isDebug;
        
        protected override void Start()
        {
            base.Start();
            
            enemy = GameObject.FindWithTag("Player").GetComponent<Combatant>();
            currentAbilityindex = 0;

            // The abilities list needs at least one entry.
            currentAbility = abilities[currentAbilityindex];
            // Set after base.Start, which leaves currentFail at its default.
            currentFail = MAXFAIL;
            enemy = controller.player;
        }

        #region Functionality
        public void StartAbilityCoroutine()
        {
            // Prevents a second running routine and prevents a start outside the enemy's turn.
            if (abilityCoroutine == null && isActiveTurn)
            {
                abilityCoroutine = StartCoroutine(AbilityRoutine());
            }
        }

        private void StopAbilityCoroutine()
        {
            if (abilityCoroutine != null)
            {
                StopCoroutine(abilityCoroutine);
                abilityCoroutine = null;
            }
        }
        private IEnumerator AbilityRoutine()
        {
            while (isActiveTurn)
            {

                // The interval is MAXTURNTIME / currentSpeed: values of 10 and 1 give 10 s, and a
                // speed of 2 gives 5 s.
                yield return new WaitForSeconds((float)MAXTURNTIME / currentSpeed);
                Debug.Log("Enemy using ability");

                if (!checkFail())
                { 
                    UseAbility(currentAbility);
                }
                else
                {
                    Fail();
                }
                
                // Cycles through the list; with three abilities the order is 0, 1, 2, 0.
                currentAbilityindex = (currentAbilityindex < (abilities.Count - 1)) ?  currentAbilityindex + 1 : 0 ;
                currentAbility = abilities[currentAbilityindex];
            }
        }
        public void StopAbilityBehavior()
        {
            StopAbilityCoroutine();
            
        }
        protected override void Die()
        {
            StopAbilityBehavior();
            base.Die();
            transform.Rotate(Vector3.forward,90f);
            
        }
        #endregion
        
        private bool checkFail()
        {
            // Uses the same 0 to 10 roll as Combatant.Dodge, so a MAXFAIL of 1 fails 2 times in
            // 11.
            if (UnityEngine.Random.Range(0, 11) <= currentFail) return true;
            return false;
        }
        private void Log(string message)
        {
            if (isDebug)
            {
                Debug.Log("[Enemy]" + message);
            }
        }
    }
}
