using System;

namespace WeaponGA
{
    /// <summary>
    /// Decodes a <see cref="WeaponGenome"/> into a <see cref="WeaponConfig"/>. Copies identity
    /// and shared scalars, rounds damage and shotgun pellet count to integers, and copies all
    /// spread mode / melee pattern parameters.
    /// </summary>
    public static class Decoder
    {
        /// <summary>
        /// Damage and pellet count are rounded with Math.Round's default banker's rounding, so 2.5
        /// becomes 2 and 3.5 becomes 4. All spread and melee parameters are copied whatever type or
        /// pattern is chosen.
        /// </summary>
        public static WeaponConfig Decode(WeaponGenome g)
        {
            return new WeaponConfig
            {
                WeaponType = g.WeaponType,
                Element = g.Element,
                Spread = g.Spread,
                MeleePattern = g.MeleePattern,

                Damage = (int)Math.Round(g.Damage),
                Cooldown = g.Cooldown,
                Range = g.Range,
                Knockback = g.Knockback,

                Shotgun_PelletCount = (int)Math.Round(g.Spread_Shotgun_PelletCount),
                Shotgun_ConeAngle = g.Spread_Shotgun_ConeAngle,
                Sin_Amplitude = g.Spread_Sinusoidal_Amplitude,
                Sin_Frequency = g.Spread_Sinusoidal_Frequency,
                LShape_CornerAngle = g.Spread_LShape_CornerAngle,
                LShape_LegLengthRatio = g.Spread_LShape_LegLengthRatio,
                LShape_TurnSmoothness = g.Spread_LShape_TurnSmoothness,
                LShape_TurnDirection = g.Spread_LShape_TurnDirection,

                Arc_ArcDegrees = g.Melee_Arc_ArcDegrees,
                Thrust_LungeDistance = g.Melee_Thrust_LungeDistance
            };
        }
    }
}
