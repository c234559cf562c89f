// The host's part: lays out each scene's objects, the prefabs and the blank placeholder art in code, as loading a
// Unity scene would. No scene or prefab file is written; fields are set with Engine.Set, as a scene file sets them.
using System;
using System.IO;
using Code.DI;
using Code.Gameplay;
using Code.Gameplay.Camera;
using Code.Gameplay.Enemies;
using Code.Gameplay.Player;
using Code.UI;
using TMPro;
using UnityEngine;
using UnityEngine.InputSystem;
using UnityEngine.SceneManagement;
using UnityEngine.UI;

namespace Example
{
    /// <summary>
    /// Register fills Engine.Resources and Engine.Scenes, which Engine.Reset keeps, so it runs once
    /// and must come before Start, whose first load looks MainMenu up in Engine.Scenes.
    /// </summary>
    public static class Scenes
    {
        public const int PlayerLayer = 6;
        public const int GroundLayer = 7;
        public const int EnemyLayer = 8;

        /// <summary>
        /// Kept across loads so that the input file is read only the first time MainMenu is built,
        /// not on every return to the menu.
        /// </summary>
        private static InputActionAsset _inputActions;

        public static void Register()
        {
            // Each asset is a placeholder that carries only its name, so a Resources.Load of these
            // paths finds something.
            foreach (var clip in new[] { "AttackSFX", "DamageSFX", "DeathSFX", "WinSFX", "BirdDeathSFX", "JumpSFX", "WalkSFX" })
            {
                Engine.Resources["Audio/SFX/" + clip] = new AudioClip { name = clip };
            }
            foreach (var controller in new[] { "penguin_idle_01", "penguin_walk_01", "penguin_jump_01", "penguin_atack_01" })
            {
                Engine.Resources["Animations/" + controller] = new RuntimeAnimatorController { name = controller };
            }
            // Engine.Prefab takes the boss out of the scene, so this object gets no messages, is
            // not found and survives every scene load.
            Engine.Resources["Prefabs/Boss"] = BossPrefab();
            Engine.Scenes["MainMenu"] = MainMenu;
            Engine.Scenes["Gameplay1"] = Gameplay1;
            Engine.Scenes["Gameplay2"] = Gameplay2;
        }

        /// <summary>Starts the game as the engine does: a fresh engine loads MainMenu, then its first frame runs.</summary>
        public static void Start()
        {
            // Reset leaves no objects; LoadScene only records MainMenu, so the first Frame builds
            // and wakes it at its end, and the second Frame runs Start and the first Update.
            Engine.Reset();
            SceneManager.LoadScene("MainMenu");
            Engine.Frame();
            Engine.Frame();
        }

        private static void MainMenu()
        {
            // File.ReadAllText throws if Input/GameInput.inputactions is missing next to the
            // program.
            _inputActions ??= InputActionAsset.FromJson(File.ReadAllText(Path.Combine(AppContext.BaseDirectory, "Input", "GameInput.inputactions")));
            Add<Bootstrapper>(Make("Bootstrapper"), ("inputActionAsset", _inputActions));
            Make("Music").AddComponent<AudioSource>();
            Add<MainMenuController>(Make("MainMenuController"),
                ("logotype", Ui("Logotype").AddComponent<TMP_Text>()),
                ("startGameButton", Ui("StartGameButton").AddComponent<Button>()),
                ("exitButton", Ui("ExitButton").AddComponent<Button>()),
                ("parallaxRoot", Make("ParallaxRoot").transform),
                ("fader", Ui("Fader").AddComponent<Image>()),
                ("backgroundImage", Ui("Background").AddComponent<Image>()));
        }

        private static void Gameplay1()
        {
            // Two 40-wide grounds centred at x 0 and x 44 span -20..20 and 24..64, leaving a gap
            // from 20 to 24; the 4-wide Void trigger at x 22 fills it, below the ground's top.
            Box(Make("Ground", 0f, -1f, GroundLayer), 40f, 2f);
            Box(Make("Ground", 44f, -1f, GroundLayer), 40f, 2f);
            var healthBar = Ui("HealthBar").AddComponent<Slider>();
            var player = Player(healthBar);
            var enemy = Make("BasicEnemy", 8f, 0.5f, EnemyLayer);
            Box(enemy, 1f, 1f, true);
            Add<BasicEnemy>(enemy, ("_spriteRenderer", enemy.AddComponent<SpriteRenderer>()), ("_audioSource", enemy.AddComponent<AudioSource>()));
            // A solid, non-trigger wall 20 units tall at x 14, handed to the controller as
            // blockBorder.
            var blockBorder = Box(Make("BlockBorder", 14f, 10f), 1f, 20f);
            Box(Make("Void", 22f, -2f), 4f, 2f, true).gameObject.AddComponent<VoidEnemy>();
            // At x 40 this trigger stands over the second ground, past the gap.
            Box(Make("EndBorder", 40f, 5f), 1f, 10f, true).gameObject.AddComponent<EndBorderFirst>();
            Camera(player);
            var (deathScreen, deathText, exitButton) = Screen("DeathScreen", "DeathText", "ExitButton");
            var controller = Make("GameplayControllerFirst");
            Add<GameplayControllerFirst>(controller, ("deathScreen", deathScreen), ("deathText", deathText), ("exitButton", exitButton),
                ("playerHealth", player), ("audioSource", controller.AddComponent<AudioSource>()), ("blockBorder", blockBorder));
        }

        private static void Gameplay2()
        {
            // One 80-wide ground centred at x 20 spans -20..60, under both the trigger at x 5 and
            // the boss prefab's x 20.
            Box(Make("Ground", 20f, -1f, GroundLayer), 80f, 2f);
            var healthBar = Ui("HealthBar").AddComponent<Slider>();
            var player = Player(healthBar);
            Box(Make("BossTrigger", 5f, 5f), 1f, 20f, true).gameObject.AddComponent<BossTrigger>();
            Camera(player);
            var (deathScreen, deathText, exitButton) = Screen("DeathScreen", "DeathText", "ExitButton");
            var (winScreen, winText, returnButton) = Screen("WinScreen", "WinText", "ReturnButton");
            var controller = Make("GameplayControllerSecond");
            Add<GameplayControllerSecond>(controller, ("deathScreen", deathScreen), ("winScreen", winScreen), ("deathText", deathText),
                ("winText", winText), ("exitButton", exitButton), ("returnButton", returnButton), ("playerHealth", player),
                ("audioSource", controller.AddComponent<AudioSource>()));
        }

        /// <summary>The one player of both levels, at (0, 0.5), with its GroundCheck at its feet.</summary>
        private static PlayerHealth Player(Slider healthBar)
        {
            // The 1x1 box centred at y 0.5 spans 0..1, so it rests on the ground, whose 2-high box
            // at y -1 has its top at 0.
            var player = Make("Player", 0f, 0.5f, PlayerLayer);
            player.tag = "Player";
            Box(player, 1f, 1f);
            var body = player.AddComponent<Rigidbody2D>();
            var sprite = player.AddComponent<SpriteRenderer>();
            var animator = player.AddComponent<Animator>();
            // sounds serves both as PlayerHealth's audioSource and as PlayerMovement's
            // jumpAudioSource; walking gets its own source.
            var sounds = player.AddComponent<AudioSource>();
            var walkSound = player.AddComponent<AudioSource>();
            // Local y -0.5 under a player at y 0.5 puts GroundCheck at world y 0, the box's bottom
            // edge.
            var groundCheck = Make("GroundCheck", 0f, -0.5f, parent: player.transform);
            // PlayerHealth is added first because PlayerMovement takes it as _playerHealth; the
            // returned component also gives callers the player's transform.
            var health = Add<PlayerHealth>(player, ("_enemyLayer", Mask(EnemyLayer)), ("_healthBar", healthBar), ("audioSource", sounds));
            Add<PlayerMovement>(player, ("_rb", body), ("_groundCheck", groundCheck.transform), ("_groundLayer", Mask(GroundLayer)),
                ("_animator", animator), ("_spriteRenderer", sprite), ("_playerHealth", health), ("walkAudioSource", walkSound),
                ("jumpAudioSource", sounds));
            return health;
        }

        private static void Camera(PlayerHealth player)
        {
            var camera = Make("Main Camera");
            // z -10 keeps the camera in front of everything laid out at z 0.
            camera.transform.position = new Vector3(0f, 0f, -10f);
            Add<CameraFollow>(camera, ("_target", player.transform));
        }

        /// <summary>An overlay image with its text and button under it.</summary>
        private static (Image, TMP_Text, Button) Screen(string screenName, string textName, string buttonName)
        {
            var screen = Ui(screenName).AddComponent<Image>();
            // The text and button are children of the screen, so setting the screen inactive hides
            // them as well.
            return (screen, Ui(textName, screen.transform).AddComponent<TMP_Text>(), Ui(buttonName, screen.transform).AddComponent<Button>());
        }

        private static GameObject BossPrefab()
        {
            // The feather sits outside the boss's tree, so a copy of the boss made by
            // Engine.Instantiate keeps pointing at this original feather.
            var feather = Engine.Prefab("Feather");
            Add<FeatherProjectile>(feather, ("_playerLayer", Mask(PlayerLayer)));
            var boss = Engine.Prefab("Boss");
            // Stored in the prefab, so a copy made without a position starts at (20, 1.5).
            boss.transform.position = new Vector3(20f, 1.5f, 0f);
            boss.layer = EnemyLayer;
            Box(boss, 2f, 2f, true);
            Add<Boss>(boss, ("_featherPrefab", feather), ("_spriteRenderer", boss.AddComponent<SpriteRenderer>()),
                ("_audioSource", boss.AddComponent<AudioSource>()), ("_diveSFX", Clip("DiveSFX")), ("_featherSFX", Clip("FeatherSFX")),
                ("_sweepSFX", Clip("SweepSFX")), ("_hitSFX", Clip("HitSFX")), ("_deathSFX", Clip("BossDeathSFX")));
            return boss;
        }

        /// <summary>
        /// These clips are made fresh per call and never put in Resources; only their names are
        /// set.
        /// </summary>
        private static AudioClip Clip(string name) => new() { name = name };

        private static LayerMask Mask(int layer) => 1 << layer;

        private static GameObject Make(string name, float x = 0f, float y = 0f, int layer = 0, Transform parent = null)
        {
            // For a root object, SetParent(null) leaves it at the top, so the local position set
            // next is also its world position.
            var gameObject = new GameObject(name) { layer = layer };
            gameObject.transform.SetParent(parent);
            gameObject.transform.localPosition = new Vector3(x, y, 0f);
            return gameObject;
        }

        private static GameObject Ui(string name, Transform parent = null)
        {
            // Ui objects get a RectTransform and no position.
            var gameObject = new GameObject(name, typeof(RectTransform));
            gameObject.transform.SetParent(parent);
            return gameObject;
        }

        private static BoxCollider2D Box(GameObject gameObject, float width, float height, bool trigger = false)
        {
            var box = gameObject.AddComponent<BoxCollider2D>();
            box.size = new Vector2(width, height);
            box.isTrigger = trigger;
            return box;
        }

        /// <summary>
        /// Inside a scene build, Engine.Added defers Awake, and prefabs are never woken, so the
        /// fields are in place before Awake runs.
        /// </summary>
        private static T Add<T>(GameObject gameObject, params (string field, object value)[] fields) where T : Component
        {
            var component = gameObject.AddComponent<T>();
            foreach (var (field, value) in fields)
            {
                // The name must match a field of the component or a base type, private or not,
                // else Engine.Set throws MissingFieldException.
                Engine.Set(component, field, value);
            }
            return component;
        }
    }
}
