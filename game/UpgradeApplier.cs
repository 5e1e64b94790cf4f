/*
 * Applies a chosen level-up offer by writing new values straight onto the weapon's attached ranged
 * or melee behaviour. Numeric offers become a multiplicative factor on the live stat, and flips
 * assign the new element, spread mode or melee pattern. The new value is recomputed from the
 * current stat and PercentDelta, so it can differ from the offer's ProposedNewValue if the stat
 * changed after the offer was built.
 */
using UnityEngine;

public static class UpgradeApplier
{
    /// <summary>
    /// Mutates the live behaviour in place. A null offer or a destroyed target is ignored. If both
    /// behaviours exist, numeric changes touch only the ranged one, while element flips touch both.
    /// </summary>
    public static void Apply(UpgradeOffer offer)
    {
        if (offer == null || offer.Target == null) return;

        // BEHAVIOR-LEVEL ONLY: grab whichever mode is attached to this weapon.
        var ranged = offer.Target.GetComponent<RangedWeaponBehavior>();
        // Both lookups run up front because the numeric branch prefers ranged while element flips
        // write to both behaviours.
        var melee  = offer.Target.GetComponent<MeleeWeaponBehavior>();

        switch (offer.Type)
        {
            // PercentDelta is an int, so dividing by 100f keeps the math in floating point: -20
            // gives a factor of 0.8 and +35 gives 1.35.
            case UpgradeType.PercentNumeric:
            {
                // % change -> multiplicative factor
                float factor = 1f + (offer.PercentDelta / 100f);

                // The ranged branch wins when both behaviours exist, so a stat with no ranged
                // case, such as ArcDegrees, leaves the weapon unchanged rather than falling
                // through to melee.
                if (ranged != null)
                {
                    switch (offer.Stat)
                    {
                        case UpgradeStat.Damage:
                            // Damage is rounded, so small weapons can round back to their old
                            // value. For example, 2 × 1.2 = 2.4 rounds to 2.
                            ranged.Damage = Mathf.RoundToInt(ranged.Damage * factor);
                            break;
                        case UpgradeStat.Cooldown:
                            // The floor of 0.01 s keeps repeated cooldown cuts from reaching zero.
                            ranged.CooldownSeconds = Mathf.Max(0.01f, ranged.CooldownSeconds * factor);
                            break;
                        // These multiplies are not clamped, so picks compound: two +20% range
                        // upgrades take 10 to 14.4, and the caps used when the offer was built are
                        // not applied again.
                        case UpgradeStat.Range:
                            ranged.Range *= factor;
                            break;
                        case UpgradeStat.Knockback:
                            ranged.Knockback *= factor;
                            break;
                        case UpgradeStat.Shotgun_PelletCount:
                            // Always keeps at least one pellet.
                            ranged.PelletCount = Mathf.Max(1, Mathf.RoundToInt(ranged.PelletCount * factor));
                            break;
                        // Cone angle can be rolled either way, and the floor at zero keeps a
                        // shrinking angle from turning negative.
                        case UpgradeStat.Shotgun_ConeAngleDeg:
                            ranged.ConeAngleDeg = Mathf.Max(0f, ranged.ConeAngleDeg * factor);
                            break;
                        // Offers from the composer roll at most 50 percent, so the factor stays
                        // between 0.5 and 1.5 and these values keep their sign.
                        case UpgradeStat.Sin_Amplitude:
                            ranged.SinAmplitude *= factor;
                            break;
                        case UpgradeStat.Sin_Frequency:
                            ranged.SinFrequency *= factor;
                            break;
                        case UpgradeStat.L_CornerAngleDeg:
                            ranged.LCornerAngleDeg *= factor;
                            break;
                        case UpgradeStat.L_LegLengthRatio:
                            ranged.LLegLengthRatio *= factor;
                            break;
                        case UpgradeStat.L_TurnSmoothness:
                            ranged.LTurnSmoothness *= factor;
                            break;
                    }
                }
                else if (melee != null)
                {
                    // Melee has cases only for the four shared stats and its two pattern stats, so
                    // any spread stat sent here is ignored.
                    switch (offer.Stat)
                    {
                        case UpgradeStat.Damage:
                            melee.Damage = Mathf.RoundToInt(melee.Damage * factor);
                            break;
                        case UpgradeStat.Cooldown:
                            melee.CooldownSeconds = Mathf.Max(0.01f, melee.CooldownSeconds * factor);
                            break;
                        case UpgradeStat.Range:
                            melee.Range *= factor;
                            break;
                        case UpgradeStat.Knockback:
                            melee.Knockback *= factor;
                            break;
                        case UpgradeStat.ArcDegrees:
                            melee.ArcDegrees *= factor;
                            break;
                        case UpgradeStat.ThrustDistance:
                            melee.ThrustDistance *= factor;
                            break;
                    }
                }
                break;
            }

            case UpgradeType.EnumFlip:
            {
                switch (offer.Category)
                {
                    case EnumCategory.Element:
                        if (ranged != null) ranged.Element = offer.NewElement;
                        if (melee  != null) melee.Element  = offer.NewElement;
                        break;

                    // Only the mode is replaced. Pellet, sine and L-shape parameters keep whatever
                    // values are stored.
                    case EnumCategory.Spread:
                        if (ranged != null) ranged.SpreadMode = offer.NewSpread;
                        break;

                    // A pattern flip on a weapon that has only a ranged behaviour is dropped
                    // without effect.
                    case EnumCategory.Pattern:
                        if (melee != null) melee.Pattern = offer.NewPattern;
                        break;
                }
                break;
            }
        }
    }
}
