/*
 * xUnit tests that play the game through a Game host and check its scene objects, printed output
 * and Screen() text. Each test builds a Game, or a level from Level.Quiet, in a using block so it
 * is disposed at the end. It then sends text commands through Do, such as "move x y", "wait
 * seconds", "mouse x y", "click label" and "key name". The checks read static game state
 * (GameManager.Instance, Time.timeScale), scene searches such as FindObjectsOfType and
 * Level.Count, and private members reached by reflection. The three classes cover level-ups and
 * picks, weapons in combat, and enemies, XP, HP and menus.
 */
using System.Collections.Generic;
using System.IO;
using System.Linq;
using UnityEngine;
using UnityEngine.UI;
using WeaponGA;
using Xunit;

namespace Tests
{
    public class LevelTests
    {
        /// <summary>
        /// Buttons of every UIPickWeapon in the scene, in the order FindObjectsOfType returns them;
        /// used to see which offer cards can be clicked.
        /// </summary>
        static Button[] Cards() => Object.FindObjectsOfType<UIPickWeapon>().Select(p => p.Button).ToArray();

        /// <summary>
        /// Reads the level-up menu's private _currentDisplayedOptions; the pick test relies on
        /// index i being the option behind "Card i+1".
        /// </summary>
        static List<LevelUpOption> Shown() =>
            Level.Private<List<LevelUpOption>>(GameManager.Instance.UIManager.LevelUpMenu, "_currentDisplayedOptions");

        [Fact]
        public void The_ship_lands_from_below_the_view_and_only_then_the_player_shows_and_moves()
        {
            using var game = new Game();
            game.Enter(character: "Astronaut");
            var player = GameManager.Instance.Player;
            var ship = GameManager.Instance.IntroShipController;
            // A viewport y below 0 means the ship starts beneath the bottom edge of the view.
            // Until it lands, the player's controller and every renderer, inactive children
            // included, are off.
            Assert.True(Camera.main.WorldToViewportPoint(ship.transform.position).y < 0f);
            Assert.False(player.GetComponent<PlayerController>().enabled);
            Assert.All(player.GetComponentsInChildren<Renderer>(true), r => Assert.False(r.enabled));

            // A second of held input before landing must leave the player at x = 0.
            game.Do("move 1 0", "wait 1");
            Assert.Equal(0f, player.transform.position.x);
            // The move command above is never reset, so after landing and the click on the first
            // card, the player walks right and must end between x = 4.7 and 5.1.
            game.Do("wait 3", "click Card 1", "wait 1");

            Assert.True(ship.hasLanded);
            Assert.True(player.GetComponentInChildren<SpriteRenderer>().enabled);
            Assert.InRange(player.transform.position.x, 4.7f, 5.1f);
        }

        [Fact]
        public void A_level_up_stops_time_shows_each_generation_read_only_and_the_last_pickable()
        {
            using var game = new Game();
            game.Enter();
            Game.Named("Enemy Manager").SetActive(false);
            var clickable = new List<bool>();
            // OnOffersReady fires once per generation of offers; the handler notes whether any
            // card is active and interactable at that moment.
            Game.Find<WeaponGA.GARunner>().OnOffersReady += (o, more) => clickable.Add(Cards().Any(c => c.gameObject.activeSelf && c.interactable));
            game.Do("wait 4");

            Assert.Equal(0f, Time.timeScale);
            Assert.Contains("menu: LevelUpMenu", game.Screen());
            // Range(0, 25).Select(i => i == 24) is 24 falses and then one true: 25 generations,
            // where only the last lets a card be clicked.
            Assert.Equal(Enumerable.Range(0, 25).Select(i => i == 24), clickable);
            Assert.Equal(4, Shown().Count(o => o.Type == LevelUpOptionType.NewWeapon));

            // Picking resumes time; another 25 XP then gives a second level-up, and the menu opens
            // again.
            game.Pick();
            Assert.Equal(1f, Time.timeScale);
            GameManager.Instance.AddXP(25);
            game.Do("wait 1");
            Assert.Contains("menu: LevelUpMenu", game.Screen());
        }

        [Fact]
        public void Picking_a_new_weapon_builds_equips_and_logs_it_and_time_resumes()
        {
            // The Single check below needs the inventory to be empty here, before any card is
            // clicked.
            using var game = Level.Quiet(pick: false);
            GameManager.Instance.AddXP(25);
            game.Do("wait 1");
            // The third option sits on Card 3; picking it must equip this very config object,
            // since Assert.Same compares references.
            var offered = Shown()[2].NewWeaponConfig;
            game.Do("click Card 3");

            var weapon = Assert.Single(GameManager.Instance.WeaponInventory.Weapons);
            Assert.Same(offered, weapon.CurrentConfig);
            Assert.Equal(1f, Time.timeScale);
            // One pick writes exactly one JSON line. player_level is 2 because the 25 XP above is
            // the whole first level.
            var line = Assert.Single(File.ReadAllLines(Path.Combine(game.DataPath, "ChosenUpgrades.jsonl")));
            Assert.Contains("\"type\":\"new_weapon\"", line);
            Assert.Contains("\"player_level\":2", line);
            Assert.Contains("\"Damage\":" + offered.Damage, line);
        }

        /// <summary>
        /// Calls the private static ReadCurrentValue(target, stat) by reflection. The (float) cast
        /// unboxes the result, so that method must return a float, not an int or a double.
        /// </summary>
        static float Read(UpgradeOffer offer) => (float)typeof(LevelUpOfferComposer)
            .GetMethod("ReadCurrentValue", System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Static)
            .Invoke(null, new object[] { offer.Target, offer.Stat });

        [Fact]
        public void Picking_an_upgrade_changes_that_weapons_stat_by_its_percent_or_flips_its_enum_and_logs_it()
        {
            using var game = Level.Quiet(pick: false);
            // Six shotgun-spread weapons: three ranged for even i and three melee. The first shown
            // option is then read as an upgrade offer.
            for (int i = 0; i < 6; i++) Level.Equip(Level.Config(i % 2 == 0 ? WeaponType.Ranged : WeaponType.Melee, ProjectileSpread.Shotgun));
            GameManager.Instance.AddXP(25);
            game.Do("wait 1");
            var offer = Shown()[0].UpgradeOffer;
            var ranged = offer.Target.GetComponent<RangedWeaponBehavior>();
            var melee = offer.Target.GetComponent<MeleeWeaponBehavior>();
            // Only percent upgrades have a number to compare; for enum flips, before stays 0.
            float before = offer.Type == UpgradeType.PercentNumeric ? Read(offer) : 0f;

            game.Do("click Card 1");

            // With PercentDelta 20 the factor is 1.2. Damage 10 must become RoundToInt(12) = 12,
            // and pellets round too but never drop below 1. Any other stat must equal before × 1.2
            // to four decimal places.
            float factor = 1f + offer.PercentDelta / 100f;
            // The truth test on ranged is Unity's object test, so a weapon without
            // RangedWeaponBehavior reads the melee element.
            if (offer.IsElementFlip) Assert.Equal(offer.NewElement, ranged ? ranged.Element : melee.Element);
            else if (offer.IsSpreadFlip) Assert.Equal(offer.NewSpread, ranged.SpreadMode);
            else if (offer.IsPatternFlip) Assert.Equal(offer.NewPattern, melee.Pattern);
            else if (offer.Stat == UpgradeStat.Damage) Assert.Equal(Mathf.RoundToInt(before * factor), Read(offer));
            else if (offer.Stat == UpgradeStat.Shotgun_PelletCount) Assert.Equal(Mathf.Max(1, Mathf.RoundToInt(before * factor)), Read(offer));
            else Assert.Equal(before * factor, Read(offer), 4);
            var line = File.ReadAllLines(Path.Combine(game.DataPath, "ChosenUpgrades.jsonl")).Single();
            Assert.Contains(offer.Type == UpgradeType.EnumFlip ? "\"kind\":\"upgrade_enum\"" : "\"kind\":\"upgrade_numeric\"", line);
        }
    }
}

namespace Tests
{
    public class CombatTests
    {
        /// <summary>
        /// Counts printed lines of the form "[sound] name (group)". The space after the name keeps
        /// a longer sound name that merely starts with it out of the count.
        /// </summary>
        static int Sounds(Game game, string name) => game.Output.Split('\n').Count(l => l.StartsWith("[sound] " + name + " "));

        /// <summary>
        /// Heading of the transform's right axis in degrees; pointing straight up gives atan2(1, 0)
        /// = 90.
        /// </summary>
        static float Angle(Transform t)
        {
            Vector3 right = t.rotation * Vector3.right;
            return Mathf.Atan2(right.y, right.x) * Mathf.Rad2Deg;
        }

        [Fact]
        public void A_ranged_weapon_turns_to_the_mouse_fires_on_its_cooldown_and_its_shots_kill_and_expire()
        {
            using var game = Level.Quiet();
            // Screen point (960, 1080) is the top middle of the 1920×1080 screen, straight above
            // the camera's centre, so the first weapon must point at 90° to one decimal place.
            game.Do("mouse 960 1080", "wait 0.5");
            Assert.Equal(90f, Angle(GameManager.Instance.WeaponInventory.transform.GetChild(0)), 1);

            // (1920, 540) is the middle of the right edge, so the aim is along +x, toward the
            // enemy spawned next.
            game.Do("mouse 1920 540");
            var weapon = Level.Equip(Level.Config(WeaponType.Ranged, cooldown: 0.5f, range: 8f));
            // At (5, 0.25) the enemy is within the 8-unit range and, with its movement off, stays
            // in the line of fire.
            var enemy = Level.Spawn(Start.Assets.MeleeEnemy, 5f, 0.25f);
            enemy.GetComponent<EnemyMovement>().enabled = false;
            game.Do("wait 0.2");
            Assert.Equal(1, Level.Count("Bullet"));
            game.Do("wait 0.9");

            // Unity's == makes a destroyed object equal null. The kill must leave one XP pickup
            // and one EnemyHurt sound.
            Assert.True(enemy == null);
            Assert.Equal(1, Level.Count("XP"));
            Assert.Equal(1, Sounds(game, "EnemyHurt"));
            game.Do("wait 1");
            // A second later at most two bullets remain, so earlier shots have expired.
            Assert.InRange(Level.Count("Bullet"), 0, 2);
        }

        [Theory]
        [InlineData(ProjectileSpread.Shotgun, "Bullet", 5)]
        [InlineData(ProjectileSpread.Shotgun, "Bullet", 1)]
        [InlineData(ProjectileSpread.Sinusoidal, "WaveBullet", 1)]
        [InlineData(ProjectileSpread.LShape, "BentBullet", 1)]
        public void Each_spread_fires_its_own_projectiles_and_a_shotgun_splits_its_damage_over_them(ProjectileSpread spread, string projectile, int count)
        {
            using var game = Level.Quiet();
            var cfg = Level.Config(WeaponType.Ranged, spread, cooldown: 2f);
            cfg.Shotgun_PelletCount = count;
            var weapon = Level.Equip(cfg).GetComponent<RangedWeaponBehavior>();
            game.Do("wait 0.1");
            // The shotgun fires Shotgun_PelletCount pellets, and the other spreads, run with count
            // 1, fire one projectile of their own kind. Each projectile carries the config damage
            // divided by the count, so count 1 leaves it unchanged.
            Assert.Equal(count, Level.Count(projectile));
            Assert.Equal(cfg.Damage / count, weapon.Damage);
        }

        [Fact]
        public void Shots_destroy_enemy_shots_and_stop_at_obstacles()
        {
            using var game = Level.Quiet();
            var library = Start.Assets.WeaponLibrary;
            var shot = Level.Spawn(library.StraightProjectilePrefab, 3f, 0f).GetComponent<ProjectileStraight>();
            shot.Init(new Vector2(3f, 0f), new Vector2(1f, 0f), 10f, 5, 1f, 50f, WeaponElement.None);
            // An enemy shot 1 unit ahead of the first player shot, on the same line.
            var enemyShot = Level.Spawn(Start.Assets.RangedEnemy.GetComponent<RangedAttack>().projectilePrefab, 4f, 0f);
            // This shot starts at (14, -8) heading +x; the test expects an obstacle on that path
            // to destroy it within 0.5 s.
            var toRock = Level.Spawn(library.StraightProjectilePrefab, 14f, -8f).GetComponent<ProjectileStraight>();
            toRock.Init(new Vector2(14f, -8f), new Vector2(1f, 0f), 10f, 5, 1f, 50f, WeaponElement.None);
            game.Do("wait 0.5");

            Assert.True(shot == null && enemyShot == null);
            Assert.True(toRock == null);
        }

        [Theory]
        [InlineData(MeleePattern.Arc)]
        [InlineData(MeleePattern.Thrust)]
        public void A_melee_swing_hits_each_enemy_in_reach_once(MeleePattern pattern)
        {
            using var game = Level.Quiet();
            game.Do("mouse 1920 540", "wait 0.5");
            // With a 3 s cooldown, at most one swing can start during the 1 s wait.
            var weapon = Level.Equip(Level.Config(WeaponType.Melee, pattern: pattern, damage: 4, cooldown: 3f));
            var a = Level.Spawn(Start.Assets.MeleeEnemy, 1.6f, 0.1f);
            var b = Level.Spawn(Start.Assets.MeleeEnemy, 2.2f, 0.1f);
            foreach (var e in new[] { a, b }) e.GetComponent<EnemyMovement>().enabled = false;
            game.Do("wait 1");

            // Two EnemyHurt sounds mean each enemy was hit exactly once, and the swing must have
            // ended.
            Assert.Equal(2, Sounds(game, "EnemyHurt"));
            Assert.False(weapon.GetComponent<MeleeWeaponBehavior>()._isAttacking);
        }
    }
}

namespace Tests
{
    public class EnemyAndPlayerTests
    {
        [Fact]
        public void The_spawner_spawns_enemies_outside_the_view_inside_the_area()
        {
            using var game = new Game();
            game.Land();
            game.Pick();
            var spawned = new List<Vector3>();
            // Waits 0.02 s at a time, up to 150 steps (3 s), and stops at the first frame with any
            // enemy, so only fresh spawn positions are checked.
            for (int i = 0; i < 150 && spawned.Count == 0; i++)
            {
                game.Do("wait 0.02");
                spawned.AddRange(Object.FindObjectsOfType<EnemyHealth>().Select(e => e.transform.position));
            }

            Assert.NotEmpty(spawned);
            Assert.All(spawned, p =>
            {
                Vector3 v = Camera.main.WorldToViewportPoint(p);
                // Each spawn is off screen on at least one axis, yet within ±29 of the origin on
                // both.
                Assert.True(v.x < 0f || v.x > 1f || v.y < 0f || v.y > 1f);
                Assert.InRange(p.x, -29f, 29f);
                Assert.InRange(p.y, -29f, 29f);
            });
        }

        [Fact]
        public void The_spawner_ramps_its_rate_and_unlocks_ranged_enemies_later()
        {
            using var game = new Game();
            game.Land();
            game.Pick();
            game.Do("wait 8");
            Assert.All(Object.FindObjectsOfType<EnemyHealth>(), e => Assert.Equal("Slime(Clone)", e.name));

            int before = Object.FindObjectsOfType<EnemyHealth>().Length;
            // Moving the spawner's clock to 1200 s must raise the rate to at least 20 more enemies
            // in 3 s and let Spitters appear.
            Game.Find<EnemySpawner2D>().ElapsedTime = 1200f;
            game.Do("wait 3");
            var enemies = Object.FindObjectsOfType<EnemyHealth>();
            Assert.True(enemies.Length >= before + 20, $"{before} -> {enemies.Length}");
            Assert.Contains(enemies, e => e.name == "Spitter(Clone)");
        }

        [Fact]
        public void Melee_enemies_seek_round_obstacles_keep_apart_and_hurt_the_player_in_range()
        {
            using var game = Level.Quiet();
            game.Do("move -1 1", "wait 3.3", "move 0 0");
            var enemy = Level.Spawn(Start.Assets.MeleeEnemy, -23f, 10f);
            // The twin starts 0.1 from the first enemy; by the end they must be more than 0.5
            // apart.
            var twin = Level.Spawn(Start.Assets.MeleeEnemy, -23f, 10.1f);
            game.Do("wait 6");

            // After 6 s the enemy is within 2 units of the player and has hurt them, with the
            // PlayerHurt sound played.
            Assert.InRange(Vector3.Distance(enemy.transform.position, GameManager.Instance.Player.transform.position), 0f, 2f);
            Assert.True(Vector3.Distance(enemy.transform.position, twin.transform.position) > 0.5f);
            Assert.True(GameManager.Instance.GetPlayerStats().Health < 100);
            Assert.Contains("[sound] PlayerHurt (SFX)", game.Output);
        }

        [Fact]
        public void Ranged_enemies_keep_their_distance_dodge_and_shoot_the_player()
        {
            using var game = Level.Quiet();
            var enemy = Level.Spawn(Start.Assets.RangedEnemy, 12f, 0f);
            game.Do("wait 5");
            // Spawned at x = 12, the Spitter settles between 4.5 and 7.5, and the HP its shots
            // cost the player comes to a whole multiple of 3.
            Assert.InRange(enemy.transform.position.x, 4.5f, 7.5f);
            int lost = 100 - GameManager.Instance.GetPlayerStats().Health;
            Assert.True(lost > 0 && lost % 3 == 0);

            enemy.GetComponent<RangedAttack>().enabled = false;
            enemy.GetComponent<RangedMovement>().animator = null;
            // With its attack off and no animator, the enemy is put at x = 1.5. Within 0.2 s it
            // must back off past x = 2, and within 2 more seconds return to its band.
            enemy.transform.position = new Vector3(1.5f, 0f, 0f);
            game.Do("wait 0.2");
            Assert.True(enemy.transform.position.x > 2f);
            game.Do("wait 2");
            Assert.InRange(enemy.transform.position.x, 4.5f, 7.5f);
        }

        [Fact]
        public void A_hit_pushes_the_enemy_and_a_death_is_announced_drops_XP_and_removes_it()
        {
            using var game = Level.Quiet();
            var enemy = Level.Spawn(Start.Assets.MeleeEnemy, 8f, 8f).GetComponent<EnemyHealth>();
            EnemyHealth died = null;
            System.Action<EnemyHealth> onDied = e => died = e;
            EnemyHealth.OnAnyEnemyDied += onDied;
            // A hit of 5 with push 6 along +x must leave its Rigidbody2D moving right faster than
            // 5.
            enemy.TakeHit(5, new Vector2(1f, 0f), 6f, WeaponElement.None);
            Assert.True(enemy.GetComponent<Rigidbody2D>().linearVelocity.x > 5f);

            enemy.TakeDamage(7);
            // OnAnyEnemyDied is static, so the handler is taken off before the game runs on.
            EnemyHealth.OnAnyEnemyDied -= onDied;
            game.Do("wait 0.1");

            // The death was announced with this enemy; after the wait the enemy is destroyed and
            // one XP pickup has dropped.
            Assert.Same(enemy, died);
            Assert.True(enemy == null);
            Assert.Equal(1, Level.Count("XP"));
        }

        [Fact]
        public void An_XP_pickup_adds_XP_and_the_bar_shows_XP_and_level()
        {
            using var game = Level.Quiet();
            Level.Spawn(Start.Assets.XpPickup, 2f, 0f);
            // Walking right for 0.5 s reaches the pickup at x = 2.
            game.Do("move 1 0", "wait 0.5", "move 0 0");

            Assert.Equal(10, GameManager.Instance.CurrentXP);
            Assert.Contains("slider: XPBar = 10", game.Screen());
            Assert.Contains("text: LVL: 1", game.Screen());
            Assert.Equal(0, Level.Count("XP"));
        }

        [Fact]
        public void The_first_level_takes_25_XP_then_five_times_the_root_of_all_XP_and_one_grant_can_give_several()
        {
            using var game = Level.Quiet();
            var gm = GameManager.Instance;
            gm.AddXP(24);
            // 24 XP stays at level 1, which needs 25.
            Assert.Equal((1, 24, 25), (gm.CurrentLVL, gm.CurrentXP, gm.NextLVLXP));
            gm.AddXP(76);
            // 76 more makes 100 in all. 25 buys level 2, leaving 75; the next level costs 5 × √100
            // = 50, so 50 of it buys level 3, leaving 25 with 50 needed next.
            Assert.Equal((3, 25, 50), (gm.CurrentLVL, gm.CurrentXP, gm.NextLVLXP));

            // One grant that gave two level-ups shows two menus, one after the other.
            game.Do("wait 1");
            Assert.Contains("menu: LevelUpMenu", game.Screen());
            game.Pick();
            game.Do("wait 1");
            Assert.Contains("menu: LevelUpMenu", game.Screen());
        }

        [Fact]
        public void The_HP_display_follows_the_player_and_at_0_HP_the_game_over_screen_opens_without_pause()
        {
            using var game = Level.Quiet();
            game.Do("move 1 0", "wait 0.5", "move 0 0");
            var hp = Game.Named("HP");
            Assert.Equal(GameManager.Instance.Player.transform.position, hp.transform.position);
            Assert.Contains("text: HP: 100", game.Screen());

            GameManager.Instance.GetPlayerStats().TakeDamage(98);
            // With "screen" as its last command, Do returns the screen's text.
            Assert.Contains("text: HP: 2", game.Do("wait 0.1", "screen"));
            Level.Spawn(Start.Assets.MeleeEnemy, 3f, 0f);
            // An enemy 3 units away brings 2 HP to 0 within 3 s. The escape after that must leave
            // the game-over menu in place.
            game.Do("wait 3", "key escape");

            Assert.Contains("menu: GameOver", game.Screen());
            Assert.Contains("text: HP: 0", game.Screen());
            Assert.Contains("[sound] PlayerDie (SFX)", game.Output);
            Assert.True(GameManager.Instance.IsGameEnded);
            // The 0.1 s wait lets the requested scene load take place.
            game.Do("click Main Menu", "wait 0.1");
            Assert.Contains("scene: Main Menu", game.Screen());
        }

        [Fact]
        public void Escape_pauses_and_resumes_steps_back_from_a_submenu_and_the_pause_buttons_work()
        {
            using var game = Level.Quiet();
            game.Do("key escape");
            Assert.Contains("menu: PauseMenu", game.Screen());
            Assert.Equal(0f, Time.timeScale);
            game.Do("key escape");
            Assert.Contains("menu: HUD", game.Screen());
            Assert.Equal(1f, Time.timeScale);

            // Escape inside the Inventory submenu steps back to the pause menu instead of
            // resuming.
            game.Do("key escape", "click Inventory", "key escape");
            Assert.Contains("menu: PauseMenu", game.Screen());
            game.Do("click Resume");
            Assert.Contains("menu: HUD", game.Screen());
            Assert.Equal(1f, Time.timeScale);

            // Leaving for the main menu from the pause menu also sets time back to 1.
            game.Do("key escape", "click Main Menu", "wait 0.1");
            Assert.Contains("scene: Main Menu", game.Screen());
            Assert.Equal(1f, Time.timeScale);
        }

        [Fact]
        public void The_inventory_shows_an_icon_per_weapon_and_the_menu_describes_each()
        {
            using var game = Level.Quiet();
            var sword = Level.Equip(Level.Config(WeaponType.Melee, pattern: MeleePattern.Thrust));
            var gun = Level.Equip(Level.Config(WeaponType.Ranged, ProjectileSpread.Shotgun, cooldown: 0.2f));
            var slots = Game.Named("Inventory").GetComponentsInChildren<Image>();

            // The first two slot icons follow equip order; all six slot images are counted, filled
            // or not.
            Assert.Equal(new[] { "Thrust_Slow", "Shotgun_Fast" }, slots.Take(2).Select(s => s.sprite.name));
            Assert.Equal(6, slots.Length);
            string menu = game.Do("key escape", "click Inventory", "screen");
            // The inventory menu describes each weapon's type, its pattern or range and spread,
            // with two-decimal numbers.
            Assert.Contains("Type: Melee | Pattern: Thrust\tDistance: 1.00", menu);
            Assert.Contains("Type: Ranged | Range: 6.00\t\tSpread: Shotgun", menu);
        }
    }
}
