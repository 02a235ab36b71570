/*
 * Runs the main level scene and checks Kyl's walking, talking to Marting and the fight that
 * follows, the after-goal dialogue, a story flag set from dialogue, the per-stage bounds,
 * checkpoints and despawns, dying, and BigReset. The constructor loads the level and keeps the
 * GameState asset from Resources, so tests read and set flags on that one object. Reload sets
 * flags on it and then loads the level again so the new scene starts from them. Walk holds a key
 * down for a span of simulated time.
 */
using System;
using System.IO;
using System.Linq;
using Cinemachine;
using Code;
using Core;
using UnityEngine;
using UnityEngine.SceneManagement;
using Yarn.Unity;
using Xunit;
using static Tests.Play;

namespace Tests
{
    public class MainLevelTests
    {
        private readonly GameState gameState;

        public MainLevelTests()
        {
            Start(SceneLoader.MainLevel);
            gameState = Resources.Load<GameState>("GameState");
            Run(0.05f);
        }

        /// <summary>
        /// Kyl is looked up by name on each use, so after a reload the new instance is found.
        /// </summary>
        private static Transform Kyl => GameObject.Find("Kyl(Clone)").transform;
        private static string Scene => SceneManager.GetActiveScene().name;

        private static void Walk(string key, float seconds)
        {
            Engine.PressKey(key);
            Run(seconds);
            Engine.ReleaseKey(key);
        }

        private void Reload(params string[] beaten)
        {
            // Flags are set before the load so that the new scene reads them when it starts. No
            // flag is ever cleared here.
            foreach (var flag in beaten) gameState.Condition[flag].condition = true;
            Engine.LoadScene(SceneLoader.MainLevel);
            Run(0.05f);
        }

        [Fact]
        public void WalkingMovesAndFlipsKyl()
        {
            // One second of walking puts Kyl near x = 5, about 5 units/s. Walking back for 0.2 s
            // gives 5 − 5 × 0.2 = 4, and Kyl turns to face left.
            Walk("d", 1f);
            Assert.InRange(Kyl.position.x, 4.9f, 5.1f);
            Assert.False(Kyl.GetComponent<SpriteRenderer>().flipX);
            Assert.True(Kyl.GetComponent<Animator>().GetBool("IsWalking"));
            Walk("a", 0.2f);
            Assert.InRange(Kyl.position.x, 3.9f, 4.1f);
            Assert.True(Kyl.GetComponent<SpriteRenderer>().flipX);
        }

        [Fact]
        public void TalkingToMartingShowsThePromptAndItsDialogueStartsTheFight()
        {
            // 1.1 s takes Kyl to about x = 5.5, within reach of Marting.
            Walk("d", 1.1f);
            Assert.Equal("talk", Get<SpriteRenderer>("MartingPrompt").sprite.name);
            Tap("e");
            Run(0.1f);
            Assert.Equal("Combat_Marting", Scene);
            Assert.Same(Resources.Load<GameObject>("Characters/Marting"), gameState.CurrentEnemy);
        }

        [Fact]
        public void OnceBeatenMartingAnswersWithTheAfterGoalNodeOnlyOnceAndFinishesWhenItEnds()
        {
            Reload("MartingBeat");
            // Console output is captured to count the dialogue lines, then restored in finally so
            // that a failed assert cannot leave it redirected.
            var output = new StringWriter();
            var console = Console.Out;
            Console.SetOut(output);
            var finished = 0;
            Kyl.GetComponent<MainCharacter>().interactionFinished = () => finished++;
            try
            {
                Walk("d", 1.1f);
                Tap("e");
                // Right after the key the dialogue is still running, so the callback has not fired
                // yet; it fires once within the next 0.1 s.
                Assert.Equal(0, finished);
                Run(0.1f);
                Assert.Equal(1, finished);
                // Walking 0.4 s away and 0.4 s back returns Kyl to Marting for a second talk. The
                // after-goal line must still appear only once, and no fight scene is loaded.
                Walk("a", 0.4f);
                Walk("d", 0.4f);
                Tap("e");
                Run(0.1f);
            }
            finally { Console.SetOut(console); }
            Assert.Single(output.ToString().Split('\n'), line => line.StartsWith("Marting: You won fair"));
            Assert.Equal(SceneLoader.MainLevel, Scene);
        }

        [Fact]
        public void SetGameStateSetsAStoryFlag()
        {
            // The script is swapped for a single node that holds only the command. The runner
            // turns the word true into the handler's bool.
            Engine.SetField(Get<DialogueRunner>("Dialogue"), "yarnScript", "title: Flag\n---\n<<setGameState LeoBeat true>>\n===");
            DialogeManager._DialogeManager.StartDialogue("Flag", () => { });
            // No Run comes before this assert, so the flag must already be set when StartDialogue
            // returns; command lines in the runner do not yield.
            Assert.True(gameState.Condition["LeoBeat"].condition);
        }

        [Fact]
        public void EachStageChoosesItsBoundConfinerCheckpointAndDespawnsTheBeaten()
        {
            // Reload never clears flags, so each row adds its flag to those of the rows before it.
            // The rows therefore follow the story's order: expected bound, checkpoint x, and
            // whether Robert and Leo remain.
            var stages = new (string beaten, string bound, float x, bool robert, bool leo)[]
            {
                (null, "Bound1", 0, true, true),
                ("MartingBeat", "Bound2", 0, true, true),
                ("RobertBeat", "Bound3", 10, false, true),
                ("LeoBeat", "Bound4", 20, true, false),
                ("ElecBeat", "Bound4", 30, true, false),
            };
            foreach (var stage in stages)
            {
                Reload(stage.beaten == null ? new string[0] : new[] { stage.beaten });
                // Exactly one of Bound1 to Bound4 must exist, and the camera confiner must use
                // that bound's collider.
                var bounds = Enumerable.Range(1, 4).Select(i => GameObject.Find("Bound" + i)).Where(b => b != null).ToList();
                Assert.Equal(stage.bound, Assert.Single(bounds).name);
                Assert.Same(bounds[0].GetComponent<BoxCollider>(), Get<CinemachineConfiner>("Camera").m_BoundingVolume);
                Assert.Equal(stage.x, Kyl.position.x);
                Assert.Equal((stage.robert, stage.leo), (GameObject.Find("Robert") != null, GameObject.Find("Leo") != null));
            }
        }

        [Fact]
        public void ElecsAfterGoalNodeLeadsToTheWeddingCredits()
        {
            // All four flags are set, so Elec's after-goal node runs and its dialogue loads the
            // credits scene within 0.2 s.
            Reload("MartingBeat", "RobertBeat", "LeoBeat", "ElecBeat");
            Walk("d", 1.1f);
            Tap("e");
            Run(0.2f);
            Assert.Equal(SceneLoader.WeddingCredits, Scene);
        }

        [Fact]
        public void DyingShowsTheDeathSpriteAndReloadsAndSetConditionReloadsWithTheFlag()
        {
            var manager = Get<GameManager>("GameManager");
            // The death sprite shows by 1.1 s and is gone by 4.1 s. A different GameManager
            // instance then shows that the scene has reloaded. SetCondition reloads again with
            // MartingBeat set, which selects Bound2.
            manager.die();
            Run(1.1f);
            Assert.NotNull(GameObject.Find("DeathSprite"));
            Run(3f);
            Assert.Null(GameObject.Find("DeathSprite"));
            Assert.NotSame(manager, Get<GameManager>("GameManager"));
            Get<GameManager>("GameManager").SetCondition("MartingBeat");
            Run(0.1f);
            Assert.NotNull(GameObject.Find("Bound2"));
        }

        [Fact]
        public void BigResetClearsEveryFlag()
        {
            // Every flag is set first, so the check proves BigReset cleared each one.
            foreach (var state in gameState.Condition.Values) state.condition = true;
            gameState.BigReset();
            Assert.All(gameState.Condition.Values, state => Assert.False(state.condition));
        }
    }
}
