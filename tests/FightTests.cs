/*
 * Drives the Combat_Marting fight scene and checks who holds the turn, how the enemy acts, how
 * combos, abilities, barks and HP bars respond, and the win and loss endings. xUnit builds a new
 * instance for each test, so the constructor reloads the scene every time and sets the enemy's
 * MAXFAIL to -1. Tests then change other MAX fields before any time passes. Time moves only
 * through Run and keys only through Tap, so every assert follows from the seconds and keys given.
 */
using Code;
using Combat;
using Host;
using TMPro;
using UnityEngine;
using UnityEngine.UI;
using Xunit;
using static Tests.Play;

namespace Tests
{
    public class FightTests
    {
        public FightTests()
        {
            Start("Combat_Marting");
            // The enemy's fail roll never succeeds unless a test says so.
            Engine.SetField(Marting, "MAXFAIL", -1);
        }

        private static PlayerCombat Player => Get<PlayerCombat>("Player");
        private static Enemy Marting => Get<Enemy>("combatMarting");
        /// <summary>
        /// The TurnTime slider's value, which these tests read as the seconds left in the current
        /// turn.
        /// </summary>
        private static float TurnLeft => Get<Slider>("TurnTime").value;
        private static string Bark(string fighter) => Get<TMP_Text>(fighter + "Bark").text;

        [Fact]
        public void StartSpawnsBothActorsSetsPortraitsAndOpensOnTheEnemysTurn()
        {
            // 0.05 s lets the scene's start-up run before anything is checked.
            Run(0.05f);
            Assert.NotNull(Marting.transform.Find("Marting(Clone)").GetComponent<Actor>());
            Assert.NotNull(Player.transform.Find("Kyl(Clone)").GetComponent<MainCharacter>());
            Assert.Equal("MartingCombat", Get<Image>("EnemyPortrait").sprite.name);
            Assert.Equal("KylCombat", Get<Image>("PlayerPortrait").sprite.name);
            Assert.True(Marting.IsActiveTurn);
            Assert.False(Player.IsActiveTurn);
        }

        [Fact]
        public void TheTurnPassesAfterMaxTurnTimeAndAKeyNoRecipeStartsWithCostsASecond()
        {
            // 10.1 s is just past the enemy's opening 10 s turn. Later steps show the player's
            // turn is also 10 s: 1 s lost to the failed key plus 8.7 s (9.7 in all) still leaves
            // the turn with the player, and 0.3 s more (10.0) hands it back.
            Run(10.1f);
            Assert.True(Player.IsActiveTurn);
            var before = TurnLeft;
            Tap("k");
            Assert.Equal("Fail!", Bark("Player"));
            // The failed key costs 1 s; the extra 0.1 s of range allows for the frame the tap
            // takes.
            Assert.InRange(TurnLeft, before - 1.1f, before - 1f);
            Run(8.7f);
            Assert.True(Player.IsActiveTurn);
            Run(0.3f);
            Assert.True(Marting.IsActiveTurn);
        }

        [Fact]
        public void TheEnemyActsEveryTurnTimeOverSpeedInListOrder()
        {
            // Speed 4 in a 10 s turn means one enemy action every 2.5 s, so each Run(2.6f) covers
            // one more action. With the player's dodge at -1, the asserts expect 10 HP to drop to
            // 9, then to 6, and then a Heal that only goes on cooldown.
            Engine.SetField(Marting, "MAXSPEED", 4);
            Engine.SetField(Player, "MAXDODGE", -1);
            Run(2.6f);
            Assert.Equal(9, Player.currentHP);
            Run(2.6f);
            Assert.Equal(6, Player.currentHP);
            Assert.False(Get<Heal>("combatMarting").onCooldown);
            Run(2.6f);
            Assert.True(Get<Heal>("combatMarting").onCooldown);
            Assert.Equal(6, Player.currentHP);
        }

        [Fact]
        public void AFailedEnemyRollHurtsNobodyAndShortensItsTurn()
        {
            // MAXFAIL 10 makes every fail roll succeed. Only 9.2 s pass in all (5.1 + 4.1), yet
            // the player already holds the turn, so the failed action ended the enemy's turn
            // early.
            Engine.SetField(Marting, "MAXFAIL", 10);
            Run(5.1f);
            Assert.Equal(10, Player.currentHP);
            Assert.Equal("Fail!", Bark("combatMarting"));
            Run(4.1f);
            Assert.True(Player.IsActiveTurn);
        }

        [Fact]
        public void ACompletedComboUsesItsAbilityAndThePromptShowsTheNextKey()
        {
            // With the enemy's dodge at -1 the attack must land, so Marting's HP goes from 10 to
            // 9.
            Engine.SetField(Marting, "MAXDODGE", -1);
            Run(10.1f);
            Tap("d");
            var prompt = Get<Image>("Prompt");
            // After each correct key the prompt sprite names the next key of the d, a, w combo.
            Assert.Equal("left", prompt.sprite.name);
            Tap("a");
            Assert.Equal("up", prompt.sprite.name);
            Tap("w");
            Assert.False(prompt.gameObject.activeSelf);
            Assert.Equal(9, Marting.currentHP);
            Assert.True(Get<LightAttack>("Player").onCooldown);
        }

        [Fact]
        public void AbilitiesChangeStatsAsWrittenAndDoNothingOnCooldown()
        {
            Engine.SetField(Marting, "MAXDODGE", -1);
            // The player's certain dodge keeps HP at 10 through the enemy's opening turn.
            Engine.SetField(Player, "MAXDODGE", 10);
            Run(10.1f);
            Tap("a", "d", "a", "d", "s", "w");
            Assert.Equal(7, Marting.currentHP);
            Tap("a", "d", "a", "d", "s", "w");
            // The second heavy combo finds the ability on cooldown, so HP stays at 7.
            Assert.Equal(7, Marting.currentHP);
            Assert.NotNull(GameObject.Find("HeavyAttackCover"));
            Tap("s", "w", "s");
            Assert.Equal(10, Player.currentHP);
            Tap("j", "k");
            // Both expected pairs are 2 away from the MAX values set above: dodge goes from 10 to
            // 12 here, and below, Marting's dodge goes from -1 to -3 and its fail from -1 to 1.
            Assert.Equal((12, -2), (Player.currentDodge, Player.currentFail));
            Tap("w", "a", "d", "s");
            Assert.Equal((-3, 1), (Marting.currentDodge, Marting.currentFail));
        }

        [Fact]
        public void AHitMovesTheLostHpBarAndACertainDodgeTakesNothing()
        {
            Engine.SetField(Player, "MAXDODGE", 10);
            Engine.SetField(Marting, "MAXDODGE", -1);
            Run(5.1f);
            // At 5.1 s the enemy has acted once, and the player's certain dodge leaves HP at 10
            // with a Dodge bark.
            Assert.Equal((10, "Dodge"), (Player.currentHP, Bark("Player")));
            // 5 s more reaches 10.1 s in all, so the combo below lands in the player's turn.
            Run(5f);
            Tap("d", "a", "w");
            // The lost-HP slider reads 1 after one point of damage.
            Assert.Equal(1f, Get<Slider>("combatMartingHP").value);
            Assert.Equal("-1", Bark("combatMarting"));
            Get<DisableBark>("combatMartingBark").Disable();
            Assert.Null(GameObject.Find("combatMartingBark"));
        }

        /// <summary>
        /// MAXHP 1 lets the single light attack kill. The unlock page is absent at 2.8 s and shown
        /// at 3.1 s, so it appears between those times. Going by the test name, Scenes.Enter stands
        /// for its button, and GameManager being found 0.05 s later shows the level has loaded.
        /// </summary>
        [Fact]
        public void AWinSetsTheFlagAndShowsTheUnlockPageAfterTheJingleWhoseButtonLoadsTheLevel()
        {
            Engine.SetField(Marting, "MAXHP", 1);
            Engine.SetField(Marting, "MAXDODGE", -1);
            Run(10.1f);
            Tap("d", "a", "w");
            Assert.True(Marting.isDead);
            Assert.True(Get<AudioSource>("VictoryJingle").isPlaying);
            Assert.True(Resources.Load<GameState>("GameState").Condition["MartingBeat"].condition);
            Run(2.8f);
            Assert.Null(GameObject.Find("AbilityUnlockPage"));
            Run(0.3f);
            Assert.NotNull(GameObject.Find("Marting_Unlock"));
            Scenes.Enter();
            Run(0.05f);
            Assert.NotNull(GameObject.Find("GameManager"));
        }

        [Fact]
        public void ALossShowsTheDefeatOverlayAfterTwoSecondsAndReloadsTheFightFiveLater()
        {
            // With MAXHP 1 and dodge -1, the enemy's first action at 5.1 s kills the player. The
            // overlay appears between 1.8 and 2.1 s after that. After 5.2 s more the fight has
            // restarted and the MartingBeat flag is still false.
            Engine.SetField(Player, "MAXHP", 1);
            Engine.SetField(Player, "MAXDODGE", -1);
            Run(5.1f);
            Assert.True(Player.isDead);
            Run(1.8f);
            Assert.Null(GameObject.Find("Defeat(Clone)"));
            Run(0.3f);
            Assert.NotNull(GameObject.Find("Defeat(Clone)"));
            Run(5.2f);
            Assert.False(Player.isDead);
            Assert.Null(GameObject.Find("Defeat(Clone)"));
            Assert.False(Resources.Load<GameState>("GameState").Condition["MartingBeat"].condition);
        }
    }
}
