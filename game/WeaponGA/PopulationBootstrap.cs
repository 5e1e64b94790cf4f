/*
 * Builds the starting population for the weapon genetic algorithm: twenty hand-tuned WeaponGenome
 * individuals, ten ranged followed by ten melee. CreateSeeds is a lazy iterator, so no genome is
 * built until the caller enumerates it, and each enumeration constructs new objects, so two passes
 * never share instances. Every seed assigns every gene, including the ones its WeaponType ignores.
 * That gives crossover and mutation defined spread and melee values for any individual.
 */
using System.Collections.Generic;

namespace WeaponGA
{
    // 初始 20 个种子个体:
    //   - 10 个远程
    //   - 10 个近战
    public static class PopulationBootstrap
    {
        /// <summary>
        /// Yields the seeds in a fixed order, ranged first, so a consumer that takes only the first
        /// N items gets a skewed mix; taking 10 returns only ranged genomes. Ranged seeds span
        /// Range 8 to 18 while melee seeds stay between 2.4 and 3.6, which keeps the two families
        /// clearly apart at the start.
        /// </summary>
        public static IEnumerable<WeaponGenome> CreateSeeds()
        {
            // ----- A. 10: 远程 -----
            yield return new WeaponGenome { WeaponType = WeaponType.Ranged, Element = WeaponElement.None, Spread = ProjectileSpread.Straight, Spread_Shotgun_PelletCount = 3, Spread_Shotgun_ConeAngle = 8f, Spread_Sinusoidal_Amplitude = 0f, Spread_Sinusoidal_Frequency = 1f, Spread_LShape_CornerAngle = 90f, Spread_LShape_LegLengthRatio = 1f, Spread_LShape_TurnSmoothness = 0f, Spread_LShape_TurnDirection = TurnDirection.Right, MeleePattern = MeleePattern.Arc, Melee_Arc_ArcDegrees = 90f, Melee_Thrust_LungeDistance = 0.3f, Damage = 3, Cooldown = 0.9f, Range = 18f, Knockback = 0.8f };   // 默认附近
            // Sinusoidal poison seed with a moderate wave (amplitude 1.6, frequency 2.2). Its
            // shotgun, L-shape and Thrust genes are set but dormant for this spread and family,
            // and they stay available if mutation changes Spread or WeaponType.
            yield return new WeaponGenome { WeaponType = WeaponType.Ranged, Element = WeaponElement.Poison, Spread = ProjectileSpread.Sinusoidal, Spread_Shotgun_PelletCount = 5, Spread_Shotgun_ConeAngle = 12f, Spread_Sinusoidal_Amplitude = 1.6f, Spread_Sinusoidal_Frequency = 2.2f, Spread_LShape_CornerAngle = 90f, Spread_LShape_LegLengthRatio = 1f, Spread_LShape_TurnSmoothness = 0f, Spread_LShape_TurnDirection = TurnDirection.Right, MeleePattern = MeleePattern.Thrust, Melee_Arc_ArcDegrees = 75f, Melee_Thrust_LungeDistance = 0.1f, Damage = 6.5f, Cooldown = 0.8f, Range = 16f, Knockback = 1f };   // 默认附近+
            // One of two shotgun seeds, both trading reach for crowd control: Range 8 and
            // Knockback 6 here, against 18 and 0.8 for the straight seed above. Damage 3 at
            // Cooldown 0.2 gives a Damage/Cooldown ratio of 15, close to the 14 of the fire
            // L-shape seed below.
            yield return new WeaponGenome { WeaponType = WeaponType.Ranged, Element = WeaponElement.Ice, Spread = ProjectileSpread.Shotgun, Spread_Shotgun_PelletCount = 6, Spread_Shotgun_ConeAngle = 24f, Spread_Sinusoidal_Amplitude = 0f, Spread_Sinusoidal_Frequency = 1f, Spread_LShape_CornerAngle = 90f, Spread_LShape_LegLengthRatio = 1f, Spread_LShape_TurnSmoothness = 0f, Spread_LShape_TurnDirection = TurnDirection.Right, MeleePattern = MeleePattern.Arc, Melee_Arc_ArcDegrees = 80f, Melee_Thrust_LungeDistance = 0.45f, Damage = 3, Cooldown = 0.2f, Range = 8f, Knockback = 6f };   // 默认附近+
            // Same poison sinusoidal family as the earlier seed, but with a tighter, faster wave
            // (amplitude 2, frequency 3.2) paid for with a lower Damage of 2.5.
            yield return new WeaponGenome { WeaponType = WeaponType.Ranged, Element = WeaponElement.Poison, Spread = ProjectileSpread.Sinusoidal, Spread_Shotgun_PelletCount = 3, Spread_Shotgun_ConeAngle = 8f, Spread_Sinusoidal_Amplitude = 2f, Spread_Sinusoidal_Frequency = 3.2f, Spread_LShape_CornerAngle = 90f, Spread_LShape_LegLengthRatio = 1f, Spread_LShape_TurnSmoothness = 0f, Spread_LShape_TurnDirection = TurnDirection.Right, MeleePattern = MeleePattern.Thrust, Melee_Arc_ArcDegrees = 70f, Melee_Thrust_LungeDistance = 0.75f, Damage = 2.5f, Cooldown = 0.9f, Range = 15f, Knockback = 0.8f };   // 默认附近
            // Fire L-shape seed with a 120 degree corner, leg ratio 1.2, smoothness 0.7 and a left
            // turn. Its Damage of 14 is the highest among the ranged seeds.
            yield return new WeaponGenome { WeaponType = WeaponType.Ranged, Element = WeaponElement.Fire, Spread = ProjectileSpread.LShape, Spread_Shotgun_PelletCount = 3, Spread_Shotgun_ConeAngle = 8f, Spread_Sinusoidal_Amplitude = 1.2f, Spread_Sinusoidal_Frequency = 1.8f, Spread_LShape_CornerAngle = 120f, Spread_LShape_LegLengthRatio = 1.2f, Spread_LShape_TurnSmoothness = 0.7f, Spread_LShape_TurnDirection = TurnDirection.Left, MeleePattern = MeleePattern.Arc, Melee_Arc_ArcDegrees = 85f, Melee_Thrust_LungeDistance = 0.75f, Damage = 14, Cooldown = 1f, Range = 13f, Knockback = 2f };   // 默认附近
            // Widest shotgun seed, 8 pellets over a 28 degree cone, with Knockback 10, the largest
            // of all twenty seeds.
            yield return new WeaponGenome { WeaponType = WeaponType.Ranged, Element = WeaponElement.Ice, Spread = ProjectileSpread.Shotgun, Spread_Shotgun_PelletCount = 8, Spread_Shotgun_ConeAngle = 28f, Spread_Sinusoidal_Amplitude = 0f, Spread_Sinusoidal_Frequency = 1f, Spread_LShape_CornerAngle = 95f, Spread_LShape_LegLengthRatio = 1f, Spread_LShape_TurnSmoothness = 0.1f, Spread_LShape_TurnDirection = TurnDirection.Left, MeleePattern = MeleePattern.Arc, Melee_Arc_ArcDegrees = 85f, Melee_Thrust_LungeDistance = 0.35f, Damage = 3.2f, Cooldown = 0.4f, Range = 8.5f, Knockback = 10f };   // 默认附近+
            // Seed with no element and a gentle wave (amplitude 1.1, frequency 1.6) at a middling
            // Cooldown of 0.5.
            yield return new WeaponGenome { WeaponType = WeaponType.Ranged, Element = WeaponElement.None, Spread = ProjectileSpread.Sinusoidal, Spread_Shotgun_PelletCount = 3, Spread_Shotgun_ConeAngle = 8f, Spread_Sinusoidal_Amplitude = 1.1f, Spread_Sinusoidal_Frequency = 1.6f, Spread_LShape_CornerAngle = 90f, Spread_LShape_LegLengthRatio = 1f, Spread_LShape_TurnSmoothness = 0f, Spread_LShape_TurnDirection = TurnDirection.Right, MeleePattern = MeleePattern.Thrust, Melee_Arc_ArcDegrees = 75f, Melee_Thrust_LungeDistance = 0.65f, Damage = 5.5f, Cooldown = 0.5f, Range = 15f, Knockback = 1.2f };   // 默认附近
            // Fast poison sinusoidal seed: its Cooldown of 0.2 ties for the shortest in the set,
            // offset by a Damage of only 2.8.
            yield return new WeaponGenome { WeaponType = WeaponType.Ranged, Element = WeaponElement.Poison, Spread = ProjectileSpread.Sinusoidal, Spread_Shotgun_PelletCount = 3, Spread_Shotgun_ConeAngle = 8f, Spread_Sinusoidal_Amplitude = 1.8f, Spread_Sinusoidal_Frequency = 2.8f, Spread_LShape_CornerAngle = 85f, Spread_LShape_LegLengthRatio = 1f, Spread_LShape_TurnSmoothness = 0.15f, Spread_LShape_TurnDirection = TurnDirection.Right, MeleePattern = MeleePattern.Thrust, Melee_Arc_ArcDegrees = 70f, Melee_Thrust_LungeDistance = 0.6f, Damage = 2.8f, Cooldown = 0.2f, Range = 15.5f, Knockback = 0.9f };   // 默认附近+
            // Ice L-shape seed with the sharpest and shortest turn of the set: a 60 degree corner
            // and a leg ratio of 0.6, turning right.
            yield return new WeaponGenome { WeaponType = WeaponType.Ranged, Element = WeaponElement.Ice, Spread = ProjectileSpread.LShape, Spread_Shotgun_PelletCount = 3, Spread_Shotgun_ConeAngle = 8f, Spread_Sinusoidal_Amplitude = 0.8f, Spread_Sinusoidal_Frequency = 1.2f, Spread_LShape_CornerAngle = 60f, Spread_LShape_LegLengthRatio = 0.6f, Spread_LShape_TurnSmoothness = 0.2f, Spread_LShape_TurnDirection = TurnDirection.Right, MeleePattern = MeleePattern.Arc, Melee_Arc_ArcDegrees = 88f, Melee_Thrust_LungeDistance = 0.5f, Damage = 6.5f, Cooldown = 0.5f, Range = 11f, Knockback = 1.4f };   // 默认附近
            // Close to the fire L-shape seed in geometry (120 degrees, ratio 1.3, smoothness 0.6,
            // left turn) but poison with Damage 9, so the two differ mainly in element and damage.
            yield return new WeaponGenome { WeaponType = WeaponType.Ranged, Element = WeaponElement.Poison, Spread = ProjectileSpread.LShape, Spread_Shotgun_PelletCount = 4, Spread_Shotgun_ConeAngle = 10f, Spread_Sinusoidal_Amplitude = 1.2f, Spread_Sinusoidal_Frequency = 1.8f, Spread_LShape_CornerAngle = 120f, Spread_LShape_LegLengthRatio = 1.3f, Spread_LShape_TurnSmoothness = 0.6f, Spread_LShape_TurnDirection = TurnDirection.Left, MeleePattern = MeleePattern.Arc, Melee_Arc_ArcDegrees = 85f, Melee_Thrust_LungeDistance = 0.45f, Damage = 9, Cooldown = 1f, Range = 13.5f, Knockback = 2f };   // 默认附近

            // ----- B. 10: 近战 -----
            yield return new WeaponGenome { WeaponType = WeaponType.Melee, Element = WeaponElement.None, Spread = ProjectileSpread.Straight, Spread_Shotgun_PelletCount = 3, Spread_Shotgun_ConeAngle = 8f, Spread_Sinusoidal_Amplitude = 0f, Spread_Sinusoidal_Frequency = 1f, Spread_LShape_CornerAngle = 90f, Spread_LShape_LegLengthRatio = 1f, Spread_LShape_TurnSmoothness = 0f, Spread_LShape_TurnDirection = TurnDirection.Right, MeleePattern = MeleePattern.Arc, Melee_Arc_ArcDegrees = 100f, Melee_Thrust_LungeDistance = 0.3f, Damage = 9, Cooldown = 0.7f, Range = 2.8f, Knockback = 1.8f };   // melee无
            // Ice arc seed with a 110 degree sweep, a fast Cooldown of 0.3 and Damage 5. Its
            // L-shape genes differ from the defaults but stay dormant while the genome is melee
            // with Spread set to Straight.
            yield return new WeaponGenome { WeaponType = WeaponType.Melee, Element = WeaponElement.Ice, Spread = ProjectileSpread.Straight, Spread_Shotgun_PelletCount = 3, Spread_Shotgun_ConeAngle = 8f, Spread_Sinusoidal_Amplitude = 0f, Spread_Sinusoidal_Frequency = 1f, Spread_LShape_CornerAngle = 80f, Spread_LShape_LegLengthRatio = 0.9f, Spread_LShape_TurnSmoothness = 0.1f, Spread_LShape_TurnDirection = TurnDirection.Right, MeleePattern = MeleePattern.Arc, Melee_Arc_ArcDegrees = 110f, Melee_Thrust_LungeDistance = 0.15f, Damage = 5, Cooldown = 0.3f, Range = 2.4f, Knockback = 1.2f };   // melee寒
            // Poison thrust seed with a lunge of 0.55 and Range 3. The Arc_ArcDegrees value of 70
            // belongs to the Arc pattern and is only carried along for recombination.
            yield return new WeaponGenome { WeaponType = WeaponType.Melee, Element = WeaponElement.Poison, Spread = ProjectileSpread.Straight, Spread_Shotgun_PelletCount = 3, Spread_Shotgun_ConeAngle = 8f, Spread_Sinusoidal_Amplitude = 0f, Spread_Sinusoidal_Frequency = 1f, Spread_LShape_CornerAngle = 90f, Spread_LShape_LegLengthRatio = 1f, Spread_LShape_TurnSmoothness = 0f, Spread_LShape_TurnDirection = TurnDirection.Right, MeleePattern = MeleePattern.Thrust, Melee_Arc_ArcDegrees = 70f, Melee_Thrust_LungeDistance = 0.55f, Damage = 8, Cooldown = 0.3f, Range = 3f, Knockback = 1.5f };   // melee毒
            // Heavy thrust: Damage 16 is the highest of all seeds, with the longest melee Range
            // (3.6) and lunge (0.65), balanced by a Cooldown of 1.3.
            yield return new WeaponGenome { WeaponType = WeaponType.Melee, Element = WeaponElement.None, Spread = ProjectileSpread.Straight, Spread_Shotgun_PelletCount = 3, Spread_Shotgun_ConeAngle = 8f, Spread_Sinusoidal_Amplitude = 0f, Spread_Sinusoidal_Frequency = 1f, Spread_LShape_CornerAngle = 95f, Spread_LShape_LegLengthRatio = 1.1f, Spread_LShape_TurnSmoothness = 0.2f, Spread_LShape_TurnDirection = TurnDirection.Left, MeleePattern = MeleePattern.Thrust, Melee_Arc_ArcDegrees = 65f, Melee_Thrust_LungeDistance = 0.65f, Damage = 16, Cooldown = 1.3f, Range = 3.6f, Knockback = 3.5f };   // melee无+
            // Fire thrust with a Cooldown of 2, the longest of all seeds, and only 3 Damage.
            yield return new WeaponGenome { WeaponType = WeaponType.Melee, Element = WeaponElement.Fire, Spread = ProjectileSpread.Straight, Spread_Shotgun_PelletCount = 3, Spread_Shotgun_ConeAngle = 8f, Spread_Sinusoidal_Amplitude = 0f, Spread_Sinusoidal_Frequency = 1f, Spread_LShape_CornerAngle = 85f, Spread_LShape_LegLengthRatio = 0.9f, Spread_LShape_TurnSmoothness = 0.1f, Spread_LShape_TurnDirection = TurnDirection.Right, MeleePattern = MeleePattern.Thrust, Melee_Arc_ArcDegrees = 70f, Melee_Thrust_LungeDistance = 0.5f, Damage = 3, Cooldown = 2f, Range = 2.9f, Knockback = 1f };   // melee火
            // This seed and the next are near twins: both are 95 degree arcs with no element at
            // Range 2.6, differing in Damage (7 vs 6), Cooldown (0.7 vs 0.9) and Knockback (1.6 vs
            // 1.4).
            yield return new WeaponGenome { WeaponType = WeaponType.Melee, Element = WeaponElement.None, Spread = ProjectileSpread.Straight, Spread_Shotgun_PelletCount = 3, Spread_Shotgun_ConeAngle = 8f, Spread_Sinusoidal_Amplitude = 0f, Spread_Sinusoidal_Frequency = 1f, Spread_LShape_CornerAngle = 90f, Spread_LShape_LegLengthRatio = 1f, Spread_LShape_TurnSmoothness = 0f, Spread_LShape_TurnDirection = TurnDirection.Right, MeleePattern = MeleePattern.Arc, Melee_Arc_ArcDegrees = 95f, Melee_Thrust_LungeDistance = 0.4f, Damage = 7, Cooldown = 0.7f, Range = 2.6f, Knockback = 1.6f };   // melee无
            yield return new WeaponGenome { WeaponType = WeaponType.Melee, Element = WeaponElement.None, Spread = ProjectileSpread.Straight, Spread_Shotgun_PelletCount = 3, Spread_Shotgun_ConeAngle = 8f, Spread_Sinusoidal_Amplitude = 0f, Spread_Sinusoidal_Frequency = 1f, Spread_LShape_CornerAngle = 90f, Spread_LShape_LegLengthRatio = 1f, Spread_LShape_TurnSmoothness = 0f, Spread_LShape_TurnDirection = TurnDirection.Right, MeleePattern = MeleePattern.Arc, Melee_Arc_ArcDegrees = 95f, Melee_Thrust_LungeDistance = 0.3f, Damage = 6, Cooldown = 0.9f, Range = 2.6f, Knockback = 1.4f };   // melee无
            // Fire arc with a narrow 80 degree sweep, Damage 14 and a Cooldown of 1.5: a slow,
            // heavy swing.
            yield return new WeaponGenome { WeaponType = WeaponType.Melee, Element = WeaponElement.Fire, Spread = ProjectileSpread.Straight, Spread_Shotgun_PelletCount = 3, Spread_Shotgun_ConeAngle = 8f, Spread_Sinusoidal_Amplitude = 0f, Spread_Sinusoidal_Frequency = 1f, Spread_LShape_CornerAngle = 100f, Spread_LShape_LegLengthRatio = 1f, Spread_LShape_TurnSmoothness = 0f, Spread_LShape_TurnDirection = TurnDirection.Left, MeleePattern = MeleePattern.Arc, Melee_Arc_ArcDegrees = 80f, Melee_Thrust_LungeDistance = 0.2f, Damage = 14, Cooldown = 1.5f, Range = 2.7f, Knockback = 3.8f };   // melee火
            // Ice thrust with a short lunge of 0.25 but a Range of 3.4, Damage 12 and Cooldown
            // 1.6.
            yield return new WeaponGenome { WeaponType = WeaponType.Melee, Element = WeaponElement.Ice, Spread = ProjectileSpread.Straight, Spread_Shotgun_PelletCount = 3, Spread_Shotgun_ConeAngle = 8f, Spread_Sinusoidal_Amplitude = 0f, Spread_Sinusoidal_Frequency = 1f, Spread_LShape_CornerAngle = 95f, Spread_LShape_LegLengthRatio = 1.1f, Spread_LShape_TurnSmoothness = 0.2f, Spread_LShape_TurnDirection = TurnDirection.Left, MeleePattern = MeleePattern.Thrust, Melee_Arc_ArcDegrees = 65f, Melee_Thrust_LungeDistance = 0.25f, Damage = 12, Cooldown = 1.6f, Range = 3.4f, Knockback = 2.6f };   // melee寒
            // Widest arc in the set at 120 degrees, paired with Cooldown 0.2, Knockback 7.2 (the
            // largest among the melee seeds) and a low Damage of 3.8.
            yield return new WeaponGenome { WeaponType = WeaponType.Melee, Element = WeaponElement.None, Spread = ProjectileSpread.Straight, Spread_Shotgun_PelletCount = 3, Spread_Shotgun_ConeAngle = 8f, Spread_Sinusoidal_Amplitude = 0f, Spread_Sinusoidal_Frequency = 1f, Spread_LShape_CornerAngle = 100f, Spread_LShape_LegLengthRatio = 1f, Spread_LShape_TurnSmoothness = 0f, Spread_LShape_TurnDirection = TurnDirection.Right, MeleePattern = MeleePattern.Arc, Melee_Arc_ArcDegrees = 120f, Melee_Thrust_LungeDistance = 0.35f, Damage = 3.8f, Cooldown = 0.2f, Range = 2.4f, Knockback = 7.2f };   // melee无
        }
    }
}
