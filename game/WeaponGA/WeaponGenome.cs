/*
 * Holds one weapon's full set of traits as public mutable fields: a kind and element, a projectile
 * spread choice with its tuning values, a melee pattern with its tuning values, and four core
 * stats. Clone copies every field into a new instance, so a copy can be changed without touching
 * the source. Equals, GetHashCode and ToString each walk the same field set: equality compares the
 * floats within a small tolerance, hashing adds each field's exact value, and ToString prints a
 * fixed-precision summary.
 */
namespace WeaponGA
{
    using System;

    /// <summary>
    /// Represents the complete, self-contained blueprint for a single weapon type variant,
    /// combining both primary and secondary properties.
    /// </summary>
    public class WeaponGenome : IEquatable<WeaponGenome>
    {
        public WeaponType WeaponType;
        
        public WeaponElement Element;

        /// <summary>
        /// Equals, GetHashCode and ToString use this value together with every Spread_ field below,
        /// whatever the chosen spread is.
        /// </summary>
        public ProjectileSpread Spread; // Primary

        /// <summary>
        /// All spread tuning values are floats, including the pellet count, so Equals compares them
        /// within its tolerance rather than exactly.
        /// </summary>
        public float Spread_Shotgun_PelletCount;
        public float Spread_Shotgun_ConeAngle;
        public float Spread_Sinusoidal_Amplitude;
        public float Spread_Sinusoidal_Frequency;
        public float Spread_LShape_CornerAngle;
        public float Spread_LShape_LegLengthRatio;
        public float Spread_LShape_TurnSmoothness;
        /// <summary>
        /// Unlike the other spread tuning values, this one is compared with == in Equals, not
        /// within a tolerance.
        /// </summary>
        public TurnDirection Spread_LShape_TurnDirection;

        /// <summary>
        /// As with Spread, both Melee_ tuning fields below are compared, hashed and printed
        /// whatever pattern is chosen.
        /// </summary>
        public MeleePattern MeleePattern; // Primary

        public float Melee_Arc_ArcDegrees;
        public float Melee_Thrust_LungeDistance;
        
        /// <summary>
        /// The four core stats are listed first in Equals, GetHashCode and ToString, ahead of the
        /// spread and melee tuning values.
        /// </summary>
        public float Damage;
        public float Cooldown;
        public float Range;
        public float Knockback;

        // --- Methods ---

        /// <summary>
        /// Creates a deep copy of the genome.
        /// </summary>
        public WeaponGenome Clone()
        {
            // Using a property initializer block for cleaner cloning
            return new WeaponGenome
            {
                WeaponType = this.WeaponType,
                Element = this.Element,
                Spread = this.Spread,
                MeleePattern = this.MeleePattern,
                Damage = Damage,
                Cooldown = Cooldown,
                Range = Range,
                Knockback = Knockback,
                // Spread Props
                Spread_Shotgun_PelletCount = this.Spread_Shotgun_PelletCount,
                Spread_Shotgun_ConeAngle = this.Spread_Shotgun_ConeAngle,
                Spread_Sinusoidal_Amplitude = this.Spread_Sinusoidal_Amplitude,
                Spread_Sinusoidal_Frequency = this.Spread_Sinusoidal_Frequency,
                Spread_LShape_CornerAngle = this.Spread_LShape_CornerAngle,
                Spread_LShape_LegLengthRatio = this.Spread_LShape_LegLengthRatio,
                Spread_LShape_TurnSmoothness = this.Spread_LShape_TurnSmoothness,
                Spread_LShape_TurnDirection = this.Spread_LShape_TurnDirection,
                // Melee Props
                Melee_Arc_ArcDegrees = this.Melee_Arc_ArcDegrees,
                Melee_Thrust_LungeDistance = this.Melee_Thrust_LungeDistance,
            };
        }

        /// <summary>
        /// Efficiently compares two genomes by checking their primary and secondary properties.
        /// </summary>
        public bool Equals(WeaponGenome other)
        {
            // The class declares no == operator, so this is a reference check; a null argument is
            // simply unequal.
            if (other == null) return false;
            // Two floats count as equal when they differ by less than this, e.g. Damage 0.5 and
            // 0.5000005 differ by about 5e-7 and match, while 0.5 and 0.501 differ by 0.001 and do
            // not; the non-float fields are compared with == and must match exactly.
            const float tolerance = 1e-6f;

            // Compare all key properties (within tolerance)
            return WeaponType == other.WeaponType &&
                   Element == other.Element &&
                   Spread == other.Spread &&
                   MeleePattern == other.MeleePattern &&
                   Math.Abs(Damage - other.Damage) < tolerance &&
                   Math.Abs(Cooldown - other.Cooldown) < tolerance &&
                   Math.Abs(Range - other.Range) < tolerance &&
                   Math.Abs(Knockback - other.Knockback) < tolerance &&
                   // Secondary Properties
                   Math.Abs(Spread_Shotgun_PelletCount - other.Spread_Shotgun_PelletCount) < tolerance &&
                   Math.Abs(Spread_Shotgun_ConeAngle - other.Spread_Shotgun_ConeAngle) < tolerance &&
                   Math.Abs(Spread_Sinusoidal_Amplitude - other.Spread_Sinusoidal_Amplitude) < tolerance &&
                   Math.Abs(Spread_Sinusoidal_Frequency - other.Spread_Sinusoidal_Frequency) < tolerance &&
                   Math.Abs(Melee_Arc_ArcDegrees - other.Melee_Arc_ArcDegrees) < tolerance &&
                   Math.Abs(Melee_Thrust_LungeDistance - other.Melee_Thrust_LungeDistance) < tolerance &&
                   // L-Shape Spread Properties
                   Math.Abs(Spread_LShape_CornerAngle - other.Spread_LShape_CornerAngle) < tolerance &&
                   Math.Abs(Spread_LShape_LegLengthRatio - other.Spread_LShape_LegLengthRatio) < tolerance &&
                   Math.Abs(Spread_LShape_TurnSmoothness - other.Spread_LShape_TurnSmoothness) < tolerance &&
                   Spread_LShape_TurnDirection == other.Spread_LShape_TurnDirection;
        }

        /// <summary>
        /// Overrides the default Equals method.
        /// </summary>
        public override bool Equals(object obj)
        {
            // The as cast yields null for a null argument or any object that is not a
            // WeaponGenome, and the typed Equals then returns false.
            return Equals(obj as WeaponGenome);
        }

        public override int GetHashCode()
        {
            // System.HashCode mixes each added value into its state and is seeded per process, so
            // the resulting number can differ between runs and should not be saved.
            HashCode hash = new HashCode();
            hash.Add(WeaponType);
            hash.Add(Element);
            
            hash.Add(Spread);
            hash.Add(MeleePattern);
            
            hash.Add(Damage);
            hash.Add(Cooldown);
            hash.Add(Range);
            hash.Add(Knockback);
            
            // Each float is added with its exact value, not rounded to the tolerance used in
            // Equals.
            hash.Add(Spread_Shotgun_PelletCount);
            hash.Add(Spread_Shotgun_ConeAngle);
            hash.Add(Spread_Sinusoidal_Amplitude);
            hash.Add(Spread_Sinusoidal_Frequency);
            
            hash.Add(Spread_LShape_CornerAngle);
            hash.Add(Spread_LShape_LegLengthRatio);
            hash.Add(Spread_LShape_TurnSmoothness);
            hash.Add(Spread_LShape_TurnDirection);
            
            hash.Add(Melee_Arc_ArcDegrees);
            hash.Add(Melee_Thrust_LungeDistance);
            
            // ToHashCode finishes the combination; this HashCode instance is local and used only
            // for this call.
            return hash.ToHashCode();
        }
        
        /// <summary>
        /// The format specifiers fix the printed precision, e.g. Damage 12.5 prints as D:12.50 with
        /// F2, and a corner angle of 89.6 prints as LCorner:90 with F0, so the text can hide
        /// differences that Equals would still detect.
        /// </summary>
        public override string ToString()
        {
            // Build a comprehensive string to see all properties
            return 
                $"Type:{WeaponType}, " +
                $"Elem:{Element}, " +
                $"Spread:{Spread}, " +
                $"Melee:{MeleePattern}, " +
                $"D:{Damage:F2}, CD:{Cooldown:F2}, R:{Range:F2}, KB:{Knockback:F2}, Spread:{Spread}, " +
                $"ShotPel:{Spread_Shotgun_PelletCount:F1}, ShotAng:{Spread_Shotgun_ConeAngle:F1}, " +
                $"SinA:{Spread_Sinusoidal_Amplitude:F2}, SinF:{Spread_Sinusoidal_Frequency:F2}, " +
                $"LCorner:{Spread_LShape_CornerAngle:F0}, LRatio:{Spread_LShape_LegLengthRatio:F2}, LSmooth:{Spread_LShape_TurnSmoothness:F2}, LDir:{Spread_LShape_TurnDirection}, " +
                $"Melee:{MeleePattern}, " +
                $"ArcDeg:{Melee_Arc_ArcDegrees:F0}, Lunge:{Melee_Thrust_LungeDistance:F1}";
        }
    }
}
