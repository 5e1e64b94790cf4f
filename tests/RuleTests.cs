/*
 * Checks the weapon rules inside a level set up by Level.Quiet, with the enemy spawner off and no
 * weapon picked. The rules covered are what the level-up offer composer offers, how the weapon
 * assembler builds a config, the inventory cap and what the upgrade applier does to live weapons.
 * Each test opens its own Game with `using`, so printed output is captured and the console and
 * data folder are restored at the end. Weapons are equipped through GameManager.Instance and the
 * scene's WeaponAssembler, so state built earlier in a test changes what later calls see.
 */
using System.Linq;
using UnityEngine;
using WeaponGA;
using Xunit;

namespace Tests
{
    public class RuleTests
    {
        /// <summary>
        /// Builds a composer over the live inventory. A fixed seed repeats the same System.Random
        /// sequence, and any weapons equipped earlier in the test change what it offers.
        /// </summary>
        static LevelUpOfferComposer Composer(int seed = 3) =>
            new LevelUpOfferComposer(new System.Random(seed), new GASettings(), GameManager.Instance.WeaponInventory);

        /// <summary>
        /// Builds n ranged configs as separate objects whose damage runs 10, 11, 12 and so on.
        /// </summary>
        static WeaponConfig[] Offers(int n) =>
            Enumerable.Range(0, n).Select(i => Level.Config(WeaponType.Ranged, damage: 10 + i)).ToArray();

        [Fact]
        public void The_composer_offers_new_weapons_while_there_is_room_upgrades_at_the_cap_and_NoOption_when_nothing_is_left()
        {
            using var game = Level.Quiet();
            // With an empty inventory and two candidate configs, the test expects two NewWeapon
            // cards and two NoOption cards out of four. Sorting on `t == NoOption` puts false
            // before true, so the composer's own order does not matter.
            var empty = Composer().Compose(Offers(2));
            Assert.Equal(new[] { LevelUpOptionType.NewWeapon, LevelUpOptionType.NewWeapon, LevelUpOptionType.NoOption, LevelUpOptionType.NoOption },
                empty.Select(o => o.Type).OrderBy(t => t == LevelUpOptionType.NoOption));
            // A null candidate array still yields four cards, all NoOption.
            Assert.Equal(4, Composer().Compose(null).Count(o => o.Type == LevelUpOptionType.NoOption));
            Assert.Equal(2, empty.Where(o => o.NewWeaponConfig != null).Select(o => o.NewWeaponConfig).Distinct().Count());

            // With one melee weapon and no candidates, all four cards must be upgrades. The
            // five-field tuple at the next assertion must differ on every card.
            Level.Equip(Level.Config(WeaponType.Melee));
            var one = Composer().Compose(new WeaponConfig[0]);
            Assert.All(one, o => Assert.Equal(LevelUpOptionType.Upgrade, o.Type));
            Assert.Equal(4, one.Select(o => (o.UpgradeOffer.Stat, o.UpgradeOffer.Category, o.UpgradeOffer.Type, o.UpgradeOffer.NewElement, o.UpgradeOffer.NewPattern)).Distinct().Count());

            // Five more equips bring the inventory to six, the cap shown in the inventory test.
            // From there, 20 seeds with 8 candidates each must offer only upgrades.
            for (int i = 0; i < 5; i++) Level.Equip(Level.Config(WeaponType.Ranged, ProjectileSpread.LShape));
            var full = Enumerable.Range(0, 20).SelectMany(seed => Composer(seed).Compose(Offers(8))).ToList();
            Assert.DoesNotContain(full, o => o.Type != LevelUpOptionType.Upgrade);
            var numeric = full.Select(o => o.UpgradeOffer).Where(u => u.Type == UpgradeType.PercentNumeric).ToList();
            // Numeric rolls must stay in range: a cooldown change between -50% and -5%, a damage
            // change between +5% and +35%. None of the equipped weapons uses Thrust or a sine
            // spread, and neither of their stats may appear.
            Assert.All(numeric.Where(u => u.Stat == UpgradeStat.Cooldown), u => Assert.InRange(u.PercentDelta, -50, -5));
            Assert.All(numeric.Where(u => u.Stat == UpgradeStat.Damage), u => Assert.InRange(u.PercentDelta, 5, 35));
            Assert.DoesNotContain(numeric, u => u.Stat == UpgradeStat.ThrustDistance || u.Stat == UpgradeStat.Sin_Amplitude);
        }

        [Fact]
        public void The_assembler_splits_shotgun_damage_slows_it_and_picks_the_skin_by_shape_and_fire_rate()
        {
            using var game = Level.Quiet();
            var assembler = Game.Find<WeaponAssembler>();
            // 30 damage over 4 pellets is expected to give 7 per pellet, and the 0.2 cooldown to
            // become 0.3, that is ×1.5.
            var cfg = Level.Config(WeaponType.Ranged, ProjectileSpread.Shotgun, damage: 30, cooldown: 0.2f);
            cfg.Shotgun_PelletCount = 4;
            var shotgun = assembler.BuildWeaponInstance(cfg, null);
            var ranged = shotgun.GetComponent<RangedWeaponBehavior>();
            Assert.Equal((7, 0.3f, 4), (ranged.Damage, ranged.CooldownSeconds, ranged.PelletCount), new ToleranceComparer());
            Assert.Equal("Shotgun_Fast", shotgun.GetComponent<WeaponController>().SpriteRenderer.sprite.name);
            // The visual parent must hold exactly one sprite renderer.
            Assert.Single(ranged.VisualParent.GetComponentsInChildren<SpriteRenderer>());

            var spear = assembler.BuildWeaponInstance(Level.Config(WeaponType.Melee, pattern: MeleePattern.Thrust, cooldown: 0.3f), null);
            var melee = spear.GetComponent<MeleeWeaponBehavior>();
            Assert.Equal("Thrust_Slow", spear.GetComponent<WeaponController>().SpriteRenderer.sprite.name);
            // 1 is the Thrust_LungeDistance that Level.Config sets.
            Assert.Equal(1f, melee.ThrustDistance);
            Assert.Equal("AttackOrigin", melee.AttackOrigin.name);
            Assert.Same(melee.AttackOrigin.GetComponent<BoxCollider2D>(), melee.HitboxCollider);
        }

        /// <summary>
        /// Compares the (damage, cooldown, pellets) tuple with a float tolerance of 1e-4, because
        /// 0.2 × 1.5 in float is not exactly 0.3. The hash uses only the damage, so tuples that are
        /// equal within the tolerance still hash the same.
        /// </summary>
        class ToleranceComparer : System.Collections.Generic.IEqualityComparer<(int, float, int)>
        {
            public bool Equals((int, float, int) a, (int, float, int) b) => a.Item1 == b.Item1 && Mathf.Abs(a.Item2 - b.Item2) < 1e-4f && a.Item3 == b.Item3;
            public int GetHashCode((int, float, int) v) => v.Item1;
        }

        [Fact]
        public void The_inventory_holds_at_most_six_weapons()
        {
            using var game = Level.Quiet();
            // Seven equips leave six weapons, and the refused one prints the error that
            // Game.Output captures.
            for (int i = 0; i < 7; i++) Level.Equip(Level.Config(WeaponType.Melee));
            Assert.Equal(6, GameManager.Instance.WeaponInventory.Weapons.Count);
            Assert.Contains("[error] You already have max weapons!", game.Output);
        }

        [Fact]
        public void Upgrades_round_damage_floor_cooldown_keep_a_pellet_and_flip_elements_on_either_kind()
        {
            using var game = Level.Quiet();
            var gun = Level.Equip(Level.Config(WeaponType.Ranged, ProjectileSpread.Shotgun, damage: 10, cooldown: 0.02f));
            var sword = Level.Equip(Level.Config(WeaponType.Melee));
            var ranged = gun.GetComponent<RangedWeaponBehavior>();
            // Damage is read back after building because the assembler may split it across the
            // shotgun's five pellets, as the previous test shows.
            int damage = ranged.Damage;
            UpgradeOffer Numeric(WeaponController w, UpgradeStat stat, int percent) =>
                new UpgradeOffer { Type = UpgradeType.PercentNumeric, Target = w, Stat = stat, PercentDelta = percent };

            UpgradeApplier.Apply(Numeric(gun, UpgradeStat.Damage, 20));
            // Even after any assembly slowdown, -90% of a 0.02 cooldown falls below 0.01, so the
            // expected 0.01 shows a floor.
            UpgradeApplier.Apply(Numeric(gun, UpgradeStat.Cooldown, -90));
            // -99% of 5 pellets is 0.05, and the assertion expects 1 pellet to remain.
            UpgradeApplier.Apply(Numeric(gun, UpgradeStat.Shotgun_PelletCount, -99));
            UpgradeApplier.Apply(Numeric(sword, UpgradeStat.ArcDegrees, 50));
            UpgradeApplier.Apply(new UpgradeOffer { Type = UpgradeType.EnumFlip, Target = sword, Category = EnumCategory.Element, NewElement = WeaponElement.Ice });
            UpgradeApplier.Apply(new UpgradeOffer { Type = UpgradeType.EnumFlip, Target = gun, Category = EnumCategory.Spread, NewSpread = ProjectileSpread.LShape });
            // A null offer must be ignored without throwing.
            UpgradeApplier.Apply(null);

            Assert.Equal(Mathf.RoundToInt(damage * 1.2f), ranged.Damage);
            Assert.Equal(0.01f, ranged.CooldownSeconds);
            Assert.Equal(1, ranged.PelletCount);
            Assert.Equal(ProjectileSpread.LShape, ranged.SpreadMode);
            // The default arc of 120° plus 50% gives 180°.
            Assert.Equal(180f, sword.GetComponent<MeleeWeaponBehavior>().ArcDegrees);
            Assert.Equal(WeaponElement.Ice, sword.GetComponent<MeleeWeaponBehavior>().Element);
        }
    }
}
