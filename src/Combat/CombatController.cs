/*
 * Runs a timed, turn-based fight between one player and one enemy. Start spawns both actors from
 * the game state and hands them to the combatants and the portraits. InitializeStandardCombat then
 * starts the loop: PlayTurn counts the current combatant's MAXTURNTIME down on the slider, and
 * SwitchTurn hands the turn over and starts the next PlayTurn. Combatants register their fail and
 * death events here. A failed ability shortens the running turn by one second, and a death ends
 * the fight through CloseCombat, which either shows the death screen and reloads or records the
 * win and shows an unlock page.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using Code;
using Core;
using UnityEngine;
using UnityEngine.UI;
using Console = System.Console;

namespace Combat
{
    
    public class CombatController : MonoBehaviour
    {
        #region EditorFields
        /// <summary>
        /// The Player Character
        /// </summary>
        public PlayerCombat player;
        /// <summary>
        /// The Enemy
        /// </summary>
        public Enemy enemy;
        /// <summary>
        /// Whether or not the player is in combat
        /// </summary>
        public bool isCombat;
        /// <summary>
        /// If Debug Logs are turned on
        /// </summary>
        public bool isDebug;
        /// <summary>
        /// Slider visual representation of the turn time left for the player/enemy
        /// </summary>
        [SerializeField] private Slider sliderTurnTime;

        
        /// <summary>
        /// Holds the per-enemy unlock children that ShowUnlockScreen looks up by name.
        /// </summary>
        [SerializeField] private GameObject abilityUnlockPage; 

        #endregion
        #region Private Variables
        /// <summary>
        /// Seconds left in the running turn. PlayTurn counts it down every frame, and
        /// DecrementTurnTime takes a whole second off.
        /// </summary>
        private float _currentTurnTime;
        /// <summary>
        /// Whose turn PlayTurn is timing; its MAXTURNTIME sets the length of the turn.
        /// </summary>
        private Combatant _currentCombatant;

        #endregion
        [SerializeField] private GameState gameState;
        [SerializeField] private SceneLoader _sceneLoader;
        [SerializeField] private Portrait enemyPortrait;
        [SerializeField] private Portrait playerPortrait;
        [SerializeField] private GameObject dead;
        [SerializeField] private GameObject canvas;
        
        
        
        /// <summary>
        /// saphe method for debugging. Take playercombat and enemy from gamestate
        /// </summary>
        public void Start()
        {
            // InstantiateEnemy returns the spawned Actor, which becomes both the source of the
            // portrait sprites and the combatant's Actor for ability animations.
            var enemySprite = gameState.InstantiateEnemy(enemy.gameObject.transform);
            enemyPortrait.SetPortraits(enemySprite.CombatSprites);
            var playerSprite = gameState.InstantiatePlayer(player.gameObject.transform);
            playerPortrait.SetPortraits(playerSprite.CombatSprites);
            enemy.Actor = enemySprite;
            player.Actor = playerSprite;
            SoundManager.LoadMixer();
        }
        
        #region Functionality
        /// <summary>
        /// Invokes InitializeCombat with the "player" and "enemy" combatants
        /// </summary>
        public void InitializeStandardCombat()
        {
            InitializeCombat(player, enemy);
        }
        
        /// <summary>
        /// Initializes Combat and invokes the PlayTurnMethdod
        /// </summary>
        private void InitializeCombat(PlayerCombat _player, Enemy _enemy)
        {
            Log("Initializing combat: " + _player.gameObject.name + " vs " + _enemy.gameObject.name);
            isCombat = true;
            player = _player;
            enemy = _enemy;
            // The enemy always acts first; the player's input stays off until SwitchTurn hands the
            // turn over.
            _currentCombatant = enemy;
            player.SetTurnActive(false);
            player.DisableTurn();
            // The turn flag must be set before StartAbilityCoroutine, which does nothing while the
            // enemy's turn is inactive.
            enemy.SetTurnActive(true);
            enemy.StartAbilityCoroutine();
            // The slider runs left to right on the enemy's turn and right to left on the player's
            // turn.
            this.sliderTurnTime.direction = Slider.Direction.LeftToRight;
            StartCoroutine(PlayTurn());
        }

        /// <summary>
        /// Ends Combat, plays the victory jingle and marks the fight as beaten
        /// </summary>
        private void CloseCombat()
        {
            // Later death events, such as further hits on a combatant already at 0 HP, return here
            // without effect.
            if (!isCombat) return;
            Log("Ending Combat");
            // Stops the PlayTurn/SwitchTurn chain so that no further turn starts.
            StopAllCoroutines();
            enemy.StopAllCoroutines();
            player.DisableTurn();
            isCombat = false;
            SoundManager.StopSound();
            // waitTime is what SoundManager returns for the jingle; it later delays the unlock
            // page.
            float waitTime = SoundManager.PlayAndWait(SoundManager.Sound.VictoryJingle, gameObject.transform.position, SoundManager.Mixer.Music);


            // A dead player goes to the death screen, and no win is recorded.
            if (player.isDead)
            {
                StartCoroutine(Die());
                return;
            }
            
            string sceneName = _sceneLoader.GetSceneName();
            // The part of the scene name after the first underscore names the beaten condition: a
            // scene "Combat_Leo" sets Condition["LeoBeat"]. A name without an underscore records
            // nothing and shows no unlock page.
            int underscoreIndex = sceneName.IndexOf('_');
            
            if (underscoreIndex != -1)
            {
                string substringAfterUnderscore = sceneName.Substring(underscoreIndex + 1);
                gameState.Condition[substringAfterUnderscore + "Beat"].condition = true;
                StartCoroutine(WaitAndCallUnlock(waitTime));
                Console.WriteLine(substringAfterUnderscore);
            }
            else
            {
                Console.WriteLine("Underscore not found in the string.");
            }
        }

        /// <summary>
        /// Waits 2 s, lays the death prefab over the whole canvas, waits 5 s more, then reloads the
        /// scene through the scene loader.
        /// </summary>
        private IEnumerator Die()
        {
            yield return new WaitForSeconds(2f);
            GameObject go = Instantiate(dead);
            go.transform.SetParent(canvas.transform);
            RectTransform rectTransform = go.transform.GetComponent<RectTransform>();
            rectTransform.anchorMin = Vector2.zero;
            rectTransform.anchorMax = Vector2.one;
            rectTransform.pivot = new Vector2(0.5f, 0.5f); // Set the pivot to the center (optional)

            // Set position and scale of the prefab
            rectTransform.anchoredPosition = Vector2.zero;
            rectTransform.localScale = new Vector3(1f, 1f, 1f);
            // With all zeros this stretches the overlay over its parent: anchors from (0,0) to
            // (1,1), a zero position and a zero sizeDelta.
            SetRectProperties(rectTransform, 0f, 0f, 0f, 0f);
            yield return new WaitForSeconds(5f);
            _sceneLoader.Reload();
            StopAllCoroutines();
        }
        
        /// <summary>
        /// Anchors the lower-left corner at left/bottom as a fraction of the screen and the
        /// upper-right corner at the parent's top-right, then sets position and size from the edge
        /// values. With left, top, right and bottom all 0, width and height are 0, so the rect
        /// matches its anchors exactly.
        /// </summary>
        void SetRectProperties(RectTransform rectTransform, float left, float top, float right, float bottom)
        {
            float width = right - left;
            float height = top - bottom;

            // Set anchors
            rectTransform.anchorMin = new Vector2(left / Screen.width, bottom /Screen.height);
            rectTransform.anchorMax = new Vector2(1f, 1f); // Anchor to top-right corner

            // Set anchored position
            rectTransform.anchoredPosition3D = new Vector3(left + width / 2f, bottom + height / 2f, 0f);

            // Set size
            rectTransform.sizeDelta = new Vector2(width, height);
        }
        #endregion

        #region Combat Functionality
        /// <summary>
        /// Register Events in The combat Parties
        /// </summary>
        /// <param name="eventHandler">Reference to event of the combatants</param>
        public void SubscribeToFailedAbility(ref Combatant.FailedAbilityHandler eventHandler)
        {
            // The event is passed by ref so that += updates the combatant's own delegate field
            // rather than a copy. After this, every failed ability calls DecrementTurnTime.
            eventHandler += DecrementTurnTime;
        }

        public void SubscribeToDied(ref Combatant.DiedHandler eventHandler)
        {
            // The death of either combatant ends combat.
            eventHandler += CloseCombat;
        }
        /// <summary>
        /// Both flags flip, so with exactly one side active, as InitializeCombat sets up, the two
        /// sides swap. The enemy's flag changes before StartAbilityCoroutine runs, because that
        /// method needs the flag to be true.
        /// </summary>
        private void SwitchTurn()
        {
            player.SetTurnActive(!player.IsActiveTurn);
            enemy.SetTurnActive(!enemy.IsActiveTurn);

            if (player.IsActiveTurn)
            {
                _currentCombatant = player;
                player.EnableTurn();
                enemy.StopAbilityBehavior();
                this.sliderTurnTime.direction = Slider.Direction.RightToLeft;
            }
            else
            {
                _currentCombatant = enemy;
                enemy.StartAbilityCoroutine();
                player.DisableTurn();
                this.sliderTurnTime.direction = Slider.Direction.LeftToRight;
            }
            Log("Switching Turn, currentCombatant: " + _currentCombatant.gameObject.name);
            StartCoroutine(PlayTurn());
        }

        /// <summary>
        /// Takes one second off the running turn, whoever holds it, so a fail from either side
        /// shortens the current turn.
        /// </summary>
        private void DecrementTurnTime()
        {
            _currentTurnTime--;
        }
        /// <summary>
        /// The turn length comes from the current combatant's MAXTURNTIME. For example, 10 runs the
        /// slider from 10 down to 0 over ten seconds, and then SwitchTurn starts the next PlayTurn.
        /// The loop test comes before the first yield, so a MAXTURNTIME of 0 switches turns at
        /// once.
        /// </summary>
        private IEnumerator PlayTurn()
        {
            sliderTurnTime.maxValue = _currentCombatant.MAXTURNTIME;
            _currentTurnTime =  _currentCombatant.MAXTURNTIME;
            while (_currentTurnTime > 0)
            {
                yield return null;
                _currentTurnTime -= Time.deltaTime;
                sliderTurnTime.value = _currentTurnTime;
            }

            SwitchTurn();
        }
        /// <summary>
        /// Shows the page and enables the child that matches the beaten enemy's GameObject name.
        /// "combatElec" shows the page with no child enabled, and any other name hides the page
        /// again.
        /// </summary>
        private void ShowUnlockScreen()
        {
            abilityUnlockPage.SetActive(true);
            switch (enemy.gameObject.name)
            {
                case "combatMarting":
                {
                    abilityUnlockPage.transform.Find("Marting_Unlock").gameObject.SetActive(true);
                    break;
                }
                case "combatRobert":
                {
                    abilityUnlockPage.transform.Find("Robert_Unlock").gameObject.SetActive(true);
                    break;
                }
                case "combatLeo":
                {
                    abilityUnlockPage.transform.Find("Leo_Unlock").gameObject.SetActive(true);
                    break;
                }
                case "combatElec":
                {
                    break;
                }
                default:
                {
                    abilityUnlockPage.SetActive(false);
                    break;
                }
            }
        }
        
        /// <summary>
        /// Delays the unlock page until the wait time reported for the victory jingle has passed.
        /// </summary>
        private IEnumerator WaitAndCallUnlock(float seconds)
        {
            // Wait for the specified number of seconds
            yield return new WaitForSeconds(seconds);

            // Call the Unlock method after the wait
            ShowUnlockScreen();
        }
        /// <summary>
        /// Method to log Messages to the Console
        /// </summary>
        /// <param name="message">Message to be logged in console</param>
        private void Log(string message)
        {
            if (isDebug)
            {
                Debug.Log("[CombatController]" + message);
            }
        }

        #endregion

    }
}
