// Does the part of Unity's asset database and scenes: the assets the game loads, and in code the
// objects and inspector values that each scene would hold, with one line of what its screen shows.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using Cinemachine;
using Code;
using Combat;
using Core;
using TMPro;
using UnityEngine;
using UnityEngine.Audio;
using UnityEngine.Events;
using UnityEngine.UI;
using Yarn.Unity;
using Action = Combat.Action;
using Object = UnityEngine.Object;

namespace Host
{
    /// <summary>
    /// Setup registers the assets and scene builders, then Start loads the first scene. Each
    /// builder, run by Engine.LoadScene, makes that scene's objects and replaces Screen and Enter,
    /// which Program reads after every frame.
    /// </summary>
    public static class Scenes
    {
        /// <summary>
        /// The order matters: index i puts that NPC at x 10*i+6 in MainLevel and gives it dialogue
        /// event i. Each name also names its "Characters/" asset and its "Combat_" scene.
        /// </summary>
        public static readonly string[] Enemies = { "Marting", "Robert", "Leo", "Elec" };
        /// <summary>
        /// These are the names of the unlock page's children, which all start inactive. The fight
        /// screen lists the ones the game turns on.
        /// </summary>
        private static readonly string[] Unlocks = { "Marting_Unlock", "Robert_Unlock", "Leo_Unlock" };
        /// <summary>
        /// Made in Setup's asset block, so it survives scene loads. Both builders and Start read
        /// it, and its CurrentPlayer is the Kyl that MainLevel copies.
        /// </summary>
        private static GameState gameState;
        /// <summary>
        /// An asset given to CombatController as dead. The fight screen shows DEFEAT once a copy of
        /// it sits under the canvas.
        /// </summary>
        private static GameObject defeat;
        private static string dialogue;

        /// <summary>What the screen shows now, in one line.</summary>
        public static Func<string> Screen { get; private set; }
        /// <summary>The Enter key: the button of the page that shows, if any.</summary>
        public static System.Action Enter { get; private set; }

        /// <summary>
        /// Must run before Start, which reads gameState. Reset first drops earlier registrations,
        /// and a missing Dialogue.yarn throws here before any asset is registered.
        /// </summary>
        public static void Setup()
        {
            Engine.Reset();
            dialogue = File.ReadAllText(Path.Combine(AppContext.BaseDirectory, "Dialogue.yarn"));
            // Everything made in this block is an asset: it is kept out of every scene, gets no
            // messages and is not destroyed by scene loads.
            Engine.Assets(() =>
            {
                foreach (var sound in Enum.GetValues<SoundManager.Sound>())
                {
                    // VictoryJingle lasts 3 s and every other sound 0.5 s.
                    // SoundManager.PlayAndWait returns this length, so it sets how long callers
                    // wait.
                    var length = sound == SoundManager.Sound.VictoryJingle ? 3f : 0.5f;
                    Engine.Resource(sound.ToString(), new AudioClip { name = sound.ToString(), length = length });
                }
                Engine.Resource("Mixer", new AudioMixer("Music", "Sfx") { name = "Mixer" });
                gameState = ScriptableObject.CreateInstance<GameState>();
                gameState.CurrentPlayer = Character<MainCharacter>("Kyl");
                Engine.Resource("GameState", gameState);
                foreach (var enemy in Enemies) Engine.Resource("Characters/" + enemy, Character<Actor>(enemy));
                defeat = new GameObject("Defeat");
                defeat.AddComponent<RectTransform>();
            });
            foreach (var enemy in Enemies) Engine.Scene("Combat_" + enemy, () => Fight(enemy));
            Engine.Scene(SceneLoader.MainLevel, MainLevel);
            Engine.Scene(SceneLoader.WeddingCredits, () => { Screen = () => "The end"; Enter = null; });
        }

        /// <summary>Loads the first scene; a fight started on its own fights the enemy of its name.</summary>
        public static void Start(string sceneName)
        {
            // For example, "Combat_Leo" drops the seven-letter prefix and loads "Characters/Leo"
            // as CurrentEnemy. Any other name leaves CurrentEnemy as it is.
            if (sceneName.StartsWith("Combat_"))
                gameState.CurrentEnemy = Resources.Load<GameObject>("Characters/" + sceneName.Substring("Combat_".Length));
            Engine.LoadScene(sceneName);
        }

        private static void Fight(string enemyName)
        {
            var canvas = new GameObject("Canvas");
            var turn = Child("TurnTime", canvas).AddComponent<Slider>();
            // The unlock page and its three children start inactive, so Enter does nothing until
            // the game shows the page.
            var page = Child("AbilityUnlockPage", canvas, false);
            foreach (var unlock in Unlocks) Child(unlock, page, false);
            var controllerObject = new GameObject("CombatController");
            var controller = controllerObject.AddComponent<CombatController>();
            var loader = controllerObject.AddComponent<SceneLoader>();

            var (player, playerHp, playerBark) = Fighter<PlayerCombat>("Player", controller, canvas);
            player.gameObject.tag = "Player";
            var prompt = Child("Prompt", canvas).AddComponent<Image>();
            // Four prompt sprites named up, down, left and right. Screen shows the current one's
            // name, for example "next key: left".
            Set(player, ("currentPrompt", prompt), ("prompts", new[] { "up", "down", "left", "right" }.Select(Blank).ToList()));
            // Each skill gets a cooldown and a combo of Actions. The player's skills also get a
            // counter slider and a cover image on the canvas.
            player.abilities = new List<Ability>
            {
                Skill<LightAttack>(player, canvas, 1f, Action.Right, Action.Left, Action.Up),
                Skill<HeavyAttack>(player, canvas, 4f, Action.Left, Action.Right, Action.Left, Action.Right, Action.Down, Action.Up),
                Skill<Heal>(player, canvas, 5f, Action.Down, Action.Up, Action.Down),
                Skill<Debuff>(player, canvas, 6f, Action.Up, Action.Left, Action.Right, Action.Down),
                Skill<Buff>(player, canvas, 6f, Action.ButtonA, Action.ButtonB),
            };
            // The enemy object is named "combat" plus the name, for example "combatLeo". Its
            // skills get no canvas and an empty combo, so they have no counter or cover.
            var (enemy, enemyHp, enemyBark) = Fighter<Enemy>("combat" + enemyName, controller, canvas);
            Set(enemy, ("MAXSPEED", 2));
            enemy.abilities = new List<Ability> { Skill<LightAttack>(enemy, null, 1f), Skill<HeavyAttack>(enemy, null, 4f), Skill<Heal>(enemy, null, 5f) };

            controller.player = player;
            controller.enemy = enemy;
            // Private fields are set by name through Engine.SetField, which throws
            // MissingFieldException for a name that no field of the type or its bases has.
            Set(controller, ("sliderTurnTime", turn), ("abilityUnlockPage", page), ("gameState", gameState), ("_sceneLoader", loader),
                ("enemyPortrait", Portrait("EnemyPortrait", canvas)), ("playerPortrait", Portrait("PlayerPortrait", canvas)),
                ("dead", defeat), ("canvas", canvas));
            // The scene's own start opens the fight once every Start has run.
            controllerObject.AddComponent<FightStart>().controller = controller;

            // Enter only acts while the unlock page is shown, and then returns to the main level.
            Enter = () => { if (page.activeInHierarchy) loader.LoadMainLevel(); };
            // Rebuilt on every call, and Join drops null parts, for example "Kyl HP 80/100 | Leo
            // HP 100/100 | your turn, 3s left". turn.value is rounded, so 2.6 reads 3s.
            Screen = () => Join(
                Side("Kyl", playerHp, playerBark), Side(enemyName, enemyHp, enemyBark),
                controller.isCombat ? $"{(player.IsActiveTurn ? "your" : enemyName + "'s")} turn, {turn.value:0}s left" : null,
                prompt.gameObject.activeSelf ? "next key: " + prompt.sprite?.name : null,
                Join(player.abilities.Where(a => a.onCooldown).Select(a => a.abilityName + " cooling").ToArray()),
                page.activeSelf ? $"unlock page {string.Join(" ", Unlocks.Where(u => page.transform.Find(u).gameObject.activeSelf))} [Enter]" : null,
                canvas.transform.Find(defeat.name + "(Clone)") != null ? "DEFEAT" : null);
        }

        private static void MainLevel()
        {
            // Kyl is a fresh copy of the player asset on each load, so the asset itself never
            // moves.
            var kyl = Object.Instantiate(gameState.CurrentPlayer);
            var npcs = Enemies.Select((name, i) => NpcAt(name, 10 * i + 6)).ToArray();
            // Bound1 to Bound4 are centred on x 3, 13, 23 and 33 and are 10 wide, so Bound1 spans
            // x -2 to 8. They are not triggers, so Engine's trigger pass ignores them.
            var bounds = Enumerable.Range(0, 4).Select(i => Point("Bound" + (i + 1), 10 * i + 3)).ToArray();
            foreach (var bound in bounds) bound.AddComponent<BoxCollider>().size = new Vector3(10, 6, 1);
            var checks = Enumerable.Range(0, 4).Select(i => Point("Check" + (i + 1), 10 * i)).ToArray();
            var death = new GameObject("DeathSprite");
            death.AddComponent<SpriteRenderer>().sprite = Blank("death");
            death.SetActive(false);
            var managerObject = new GameObject("GameManager");
            // The manager's three NPC fields get npcs 0 to 2: Marting, Robert and Leo.
            var manager = Add<GameManager>(managerObject, ("_spriteRenderer", death), ("_gameState", gameState),
                ("sceneLoader", managerObject.AddComponent<SceneLoader>()), ("kyl", kyl), ("marting", npcs[0]), ("robert", npcs[1]),
                ("leo", npcs[2]), ("bounds", bounds), ("checks", checks), ("_cinemachineConfiner", new GameObject("Camera").AddComponent<CinemachineConfiner>()));

            var dialogueObject = new GameObject("Dialogue");
            var runner = Add<DialogueRunner>(dialogueObject, ("yarnScript", dialogue));
            Add<DialogeManager>(dialogueObject, ("_dialogueRunner", runner));
            // Events 0 to 3 start the fights, event 4 the wedding, as the dialogue's CallAction numbers them.
            var events = Enemies.Select(name => Event(() => manager.StartFight(name))).Append(Event(manager.wedding)).ToArray();
            Add<CustomCommands>(dialogueObject, ("dialogueRunner", runner), ("_gameState", gameState), ("_events", events));

            Enter = null;
            // For example, "Kyl at 7 facing right | Marting: [E] talk | Bound1". An NPC is listed
            // while its prompt renderer holds a sprite, and the bound shown is the first active
            // one.
            Screen = () => Join(
                $"Kyl at {kyl.transform.position.x:0} facing {(kyl.GetComponent<SpriteRenderer>().flipX ? "left" : "right")}",
                Join(npcs.Where(n => n.transform.Find(n.name + "Prompt").GetComponent<SpriteRenderer>().sprite != null).Select(n => n.name + ": [E] talk").ToArray()),
                bounds.FirstOrDefault(b => b.activeSelf)?.name,
                death.activeSelf ? "you died" : null);
        }

        private static GameObject Character<T>(string name) where T : Actor, new()
        {
            var go = new GameObject(name);
            // These fields point at components on the same object, so when MainLevel copies Kyl,
            // Engine.Instantiate points them at the copy's own components. combatSprites holds one
            // blank sprite, for example "KylCombat".
            Add<T>(go, ("_animator", go.AddComponent<Animator>()), ("_spriteRenderer", go.AddComponent<SpriteRenderer>()),
                ("_controller", go.AddComponent<CharacterController>()), ("speed", 5f), ("combatSprites", new[] { Blank(name + "Combat") }));
            return go;
        }

        private static (T, Slider, TMP_Text) Fighter<T>(string name, CombatController controller, GameObject canvas) where T : Combatant, new()
        {
            var go = new GameObject(name);
            var hp = Child(name + "HP", canvas).AddComponent<Slider>();
            var barkObject = Child(name + "Bark", go);
            barkObject.AddComponent<DisableBark>();
            var bark = barkObject.AddComponent<TMP_Text>();
            // One SoundWrapper for each CombatSFX value, paired with the Sound of the same name.
            // Enum.Parse throws ArgumentException if a CombatSFX has no Sound of that name.
            var sounds = Enum.GetValues<SoundWrapper.CombatSFX>().Select(s => new SoundWrapper(s, Enum.Parse<SoundManager.Sound>(s.ToString()))).ToList();
            var fighter = Add<T>(go, ("controller", controller), ("hpBar", hp), ("barkText", bark), ("combatSfx", sounds),
                ("positiveColor", new Color(0, 1, 0)), ("negativeColor", new Color(1, 0, 0)));
            return (fighter, hp, bark);
        }

        private static Ability Skill<T>(Combatant owner, GameObject canvas, float cooldown, params Action[] recipe) where T : Ability, new()
        {
            var skill = Add<T>(owner.gameObject, ("maxCooldown", cooldown));
            skill.comboRecipe = recipe.ToList();
            if (canvas == null) return skill;
            return Set(skill, ("counter", Child(typeof(T).Name + "Counter", canvas).AddComponent<Slider>()),
                ("panel", Child(typeof(T).Name + "Cover", canvas).AddComponent<Image>()));
        }

        private static Npc NpcAt(string name, float x)
        {
            var go = Point(name, x);
            var box = go.AddComponent<BoxCollider>();
            box.isTrigger = true;
            box.size = new Vector3(2, 2, 2);
            // The trigger reaches 1 unit each way around (x, 0, 0), so Marting at 6 counts Kyl
            // inside for x 5 to 7. The "<name>Prompt" child is the one Screen looks up.
            return Add<Npc>(go, ("promptImg", Blank("talk")), ("_promptSpriteRenderer", Child(name + "Prompt", go).AddComponent<SpriteRenderer>()),
                ("_gameState", gameState), ("condition", name + "Beat"), ("canInteract", true), ("interactable", true),
                ("dialogues", new[] { name + "Start", name + "Done" }));
        }

        private static Portrait Portrait(string name, GameObject canvas)
        {
            var go = Child(name, canvas);
            go.AddComponent<Image>();
            return go.AddComponent<Portrait>();
        }

        private static UnityEvent Event(UnityAction call)
        {
            var unityEvent = new UnityEvent();
            unityEvent.AddListener(call);
            return unityEvent;
        }

        private static Sprite Blank(string name) => new Sprite { name = name };

        private static GameObject Point(string name, float x)
        {
            var go = new GameObject(name);
            go.transform.position = new Vector3(x, 0, 0);
            return go;
        }

        private static GameObject Child(string name, GameObject parent, bool active = true)
        {
            var go = new GameObject(name);
            go.transform.SetParent(parent.transform);
            go.SetActive(active);
            return go;
        }

        /// <summary>
        /// Fields are set after AddComponent. In a scene builder Engine holds Awake back until the
        /// whole scene is built, so Awake sees these fields; in the asset block no message is sent
        /// at all.
        /// </summary>
        private static T Add<T>(GameObject go, params (string field, object value)[] fields) where T : Component, new()
            => Set(go.AddComponent<T>(), fields);

        private static T Set<T>(T component, params (string field, object value)[] fields)
        {
            foreach (var (field, value) in fields) Engine.SetField(component, field, value);
            return component;
        }

        /// <summary>
        /// The slider counts damage, so HP left is maxValue minus value: maxValue 100 and value 30
        /// give "Leo HP 70/100". The bark follows in quotes while its object is active.
        /// </summary>
        private static string Side(string name, Slider hp, TMP_Text bark)
            => $"{name} HP {hp.maxValue - hp.value:0}/{hp.maxValue:0}" + (bark.gameObject.activeSelf ? $" \"{bark.text}\"" : "");

        private static string Join(params string[] parts) => string.Join(" | ", parts.Where(p => !string.IsNullOrEmpty(p)));
    }

    /// <summary>The fight scene's own start: opens the fight once the scene's Start messages have run.</summary>
    public class FightStart : MonoBehaviour
    {
        public CombatController controller;
        /// <summary>
        /// Added after every other behaviour of the fight, so in the first frame's Start pass it
        /// runs after all of theirs.
        /// </summary>
        private void Start() => controller.InitializeStandardCombat();
    }
}
