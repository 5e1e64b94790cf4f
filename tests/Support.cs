using System;
using System.IO;
using Start;
using UnityEngine;
using Object = UnityEngine.Object;

[assembly: Xunit.CollectionBehavior(DisableTestParallelization = true)]

namespace Tests
{
    /// <summary>
    /// The game as the start runs it: the start's scenes, its frames and its typed commands, with
    /// what it prints captured and its saved data in a temporary folder.
    /// </summary>
    public sealed class Game : IDisposable
    {
        readonly StringWriter _output = new StringWriter();
        readonly TextWriter _console = Console.Out;
        public readonly string DataPath = Path.Combine(Path.GetTempPath(), "game-tests-" + Guid.NewGuid().ToString("N"));

        public Game(int seed = 7)
        {
            Console.SetOut(_output);
            Engine.PersistentDataPath = DataPath;
            Engine.QuitRequested = false;
            UnityEngine.Random.InitState(seed);
            Input.SetAxis("Horizontal", 0f);
            Input.SetAxis("Vertical", 0f);
            Input.mousePosition = new Vector3(UnityEngine.Screen.width, UnityEngine.Screen.height / 2f, 0f);
            Scenes.Register();
            Engine.LoadScene("Main Menu");
            Engine.Frame();
        }

        public string Output => _output.ToString();

        /// <summary>Runs the commands and returns what they printed.</summary>
        public string Do(params string[] commands)
        {
            int from = _output.GetStringBuilder().Length;
            foreach (var c in commands) Commands.Execute(c);
            return Output.Substring(from);
        }

        public string Screen() => Commands.Screen();

        /// <summary>From the main menu into the chosen level, a few frames in.</summary>
        public void Enter(string planet = "Mars", string character = "Knight") =>
            Do("click Play", "click " + planet, "click Next", "click " + character, "click Start", "wait 0.1");

        /// <summary>Into the level, until the ship has landed and the first offers show.</summary>
        public void Land(string planet = "Mars", string character = "Knight")
        {
            Enter(planet, character);
            Do("wait 3.9");
        }

        /// <summary>Picks the last generation's first card.</summary>
        public void Pick(int card = 1) => Do("click Card " + card);

        public static T Find<T>() where T : Object => Object.FindObjectOfType<T>();

        public static GameObject Named(string name) => GameObject.Find(name) ?? GameObject.Find(name + "(Clone)");

        public void Dispose()
        {
            Console.SetOut(_console);
            if (Directory.Exists(DataPath)) Directory.Delete(DataPath, true);
        }
    }
}

namespace Tests
{
    using System;
    using System.Linq;
    using WeaponGA;

    /// <summary>Level set-ups that the level tests share.</summary>
    public static class Level
    {
        /// <summary>
        /// Lands on the planet with the enemy spawner switched off, then takes the first card, or
        /// closes the level-up without a weapon.
        /// </summary>
        public static Game Quiet(string planet = "Mars", string character = "Astronaut", bool pick = false)
        {
            var game = new Game();
            game.Enter(planet, character);
            Game.Named("Enemy Manager").SetActive(false);
            game.Do("wait 4");
            if (pick) game.Pick();
            else GameManager.Instance.CloseLevelUp();
            return game;
        }

        public static WeaponConfig Config(WeaponType type, ProjectileSpread spread = ProjectileSpread.Straight,
            MeleePattern pattern = MeleePattern.Arc, int damage = 20, float cooldown = 0.5f, float range = 6f) => new WeaponConfig
        {
            WeaponType = type, Spread = spread, MeleePattern = pattern, Damage = damage, Cooldown = cooldown, Range = range,
            Knockback = 2f, Element = WeaponElement.Fire, Shotgun_PelletCount = 5, Shotgun_ConeAngle = 40f,
            Sin_Amplitude = 1f, Sin_Frequency = 2f, LShape_CornerAngle = 90f, LShape_LegLengthRatio = 1f,
            Arc_ArcDegrees = 120f, Thrust_LungeDistance = 1f
        };

        /// <summary>Builds and equips a weapon as a picked new-weapon card does.</summary>
        public static WeaponController Equip(WeaponConfig cfg)
        {
            var inventory = GameManager.Instance.WeaponInventory;
            var go = Game.Find<WeaponAssembler>().BuildWeaponInstance(cfg, inventory.transform);
            var weapon = go.GetComponent<WeaponController>();
            inventory.AddWeapon(weapon);
            return weapon;
        }

        public static GameObject Spawn(GameObject prefab, float x, float y) =>
            UnityEngine.Object.Instantiate(prefab, new UnityEngine.Vector3(x, y, 0f), UnityEngine.Quaternion.identity);

        static UnityEngine.Vector3 PlayerAt => GameManager.Instance.Player.transform.position;

        static void Toward(Game game, UnityEngine.Vector3 target)
        {
            var d = target - PlayerAt;
            game.Do(FormattableString.Invariant($"move {d.x:F3} {d.y:F3}"), "wait 0.02");
        }

        /// <summary>Walks the player to (x, y) with the movement keys, as a player steers.</summary>
        public static void GoTo(Game game, float x, float y)
        {
            var target = new UnityEngine.Vector3(x, y, 0f);
            for (int i = 0; i < 2000 && UnityEngine.Vector2.Distance(PlayerAt, target) > 0.1f; i++) Toward(game, target);
            game.Do("move 0 0");
        }

        /// <summary>Keeps the player within reach of the target for that long.</summary>
        public static void Follow(Game game, UnityEngine.Transform target, float seconds, float reach = 2f)
        {
            for (float t = 0f; t < seconds; t += UnityEngine.Engine.FrameTime)
            {
                if (target == null) break;
                if (UnityEngine.Vector2.Distance(PlayerAt, target.position) > reach) Toward(game, target.position);
                else game.Do("move 0 0", "wait 0.02");
            }
            game.Do("move 0 0");
        }

        public static T Private<T>(object target, string field) => (T)target.GetType()
            .GetField(field, System.Reflection.BindingFlags.Instance | System.Reflection.BindingFlags.NonPublic).GetValue(target);

        public static int Count(string name) =>
            UnityEngine.Object.FindObjectsOfType<UnityEngine.GameObject>().Count(g => g.name == name + "(Clone)");
    }
}
