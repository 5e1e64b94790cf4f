/*
 * Builds the four cards shown on level-up, each either a new weapon drawn from a list of
 * GA-generated configs or an upgrade to a weapon already in the inventory. Compose rolls each card
 * on its own, leaning toward upgrades as the inventory fills, and falls back to the other kind or
 * to an empty card. Upgrades come from TryMakeAnyUpgrade, which walks the owned weapons in random
 * order and tries percentage changes to numeric stats before flipping an element, spread or melee
 * pattern. Two sets of used keys, shared across the four rolls, stop the same weapon and stat, or
 * the same flip, from appearing twice.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

public sealed class LevelUpOfferComposer
{
    /// <summary>
    /// Single random source for every roll in this class: card kind, weapon order, stat order,
    /// percentages and sidegrade signs.
    /// </summary>
    private readonly System.Random _rng;
    /// <summary>
    /// Supplies the hard per-stat min/max caps that every proposed numeric value is clamped to.
    /// </summary>
    private readonly WeaponGA.GASettings _ga;
    private readonly WeaponInventory _inventory;

    /// <summary>
    /// Compose adds exactly one entry per iteration, so its result always has this many entries,
    /// padded with NoOption cards when nothing fits.
    /// </summary>
    private const int NumOptions = 4;

    // --- Config for each stat:
    //   - HigherIsBetter: direction of buff (true: bigger is better, false: smaller is better)
    //   - MinBuffPercent / MaxBuffPercent: random % magnitude the upgrade can roll
    //   - MinAbsoluteDelta: avoid pointless micro-changes even if % math is too small
    //   - IsSidegrade: the change may go either way (random sign)
    private struct UpgradeStatConfig
    {
        public bool HigherIsBetter;
        public int  MinBuffPercent;
        public int  MaxBuffPercent;
        /// <summary>
        /// Measured in the stat's own units against the absolute gap between the clamped proposal
        /// and the current value.
        /// </summary>
        public float MinAbsoluteDelta;
        public bool IsSidegrade;

        /// <summary>
        /// isSidegrade defaults to false, so only entries that pass it explicitly get a random
        /// sign.
        /// </summary>
        public UpgradeStatConfig(bool higherIsBetter, int minBuffPercent, int maxBuffPercent, float minAbsoluteDelta, bool isSidegrade = false)
        {
            HigherIsBetter   = higherIsBetter;
            MinBuffPercent   = minBuffPercent;
            MaxBuffPercent   = maxBuffPercent;
            MinAbsoluteDelta = minAbsoluteDelta;
            IsSidegrade      = isSidegrade;
        }
    }

    /// <summary>
    /// Read both when sampling a percentage and when judging the result, so one entry governs both
    /// the roll range and the acceptance test. Stats without a case get 10–25% and a 0.1 floor.
    /// </summary>
    private static UpgradeStatConfig GetUpgradeConfig(UpgradeStat stat)
    {
        switch (stat)
        {
            // The 1-point floor with at most 35% means a weapon with damage below about 2.86 can
            // never receive a damage offer: 2 × 0.35 = 0.7, which is under 1.
            case UpgradeStat.Damage:
                return new UpgradeStatConfig(
                    higherIsBetter:   true,
                    minBuffPercent:   5,
                    maxBuffPercent:   35,
                    minAbsoluteDelta: 1f
                );

            case UpgradeStat.Range:
                return new UpgradeStatConfig(
                    higherIsBetter:   true,
                    minBuffPercent:   10,
                    maxBuffPercent:   30,
                    minAbsoluteDelta: 0.2f
                );

            case UpgradeStat.Knockback:
                return new UpgradeStatConfig(
                    higherIsBetter:   true,
                    minBuffPercent:   10,
                    maxBuffPercent:   30,
                    minAbsoluteDelta: 0.01f
                );

            case UpgradeStat.Shotgun_PelletCount:
                // Positional form of the same fields: 10–30% with a floor of one pellet, so a
                // pellet count needs to be at least about 3.34 before any roll clears the floor.
                return new UpgradeStatConfig(true, 10, 30, 1f, isSidegrade: false);

            case UpgradeStat.ArcDegrees:
                return new UpgradeStatConfig(
                    higherIsBetter:   true,
                    minBuffPercent:   10,
                    maxBuffPercent:   50,
                    minAbsoluteDelta: 5f
                );

            case UpgradeStat.ThrustDistance:
                return new UpgradeStatConfig(
                    higherIsBetter:   true,
                    minBuffPercent:   10,
                    maxBuffPercent:   50,
                    minAbsoluteDelta: 0.2f
                );

            case UpgradeStat.Cooldown:
                // lower is better: -5% to -50%
                return new UpgradeStatConfig(
                    higherIsBetter:   false,
                    minBuffPercent:   5,    // magnitude
                    maxBuffPercent:   50,   // magnitude
                    minAbsoluteDelta: 0.01f
                );

            // Either direction at 15–50%; a 20-degree cone changes by only 3 degrees at 15%, below
            // the 5-degree floor, so only rolls of 25% or more can pass.
            case UpgradeStat.Shotgun_ConeAngleDeg:
                return new UpgradeStatConfig(
                    true, 15, 50, 5f, isSidegrade: true
                );

            case UpgradeStat.Sin_Amplitude:
                return new UpgradeStatConfig(
                    true, 15, 50, 0.5f, isSidegrade: true
                );

            case UpgradeStat.Sin_Frequency:
                return new UpgradeStatConfig(
                    true, 15, 50, 0.5f, isSidegrade: true
                );

            case UpgradeStat.L_CornerAngleDeg:
                return new UpgradeStatConfig(
                    true, 15, 50, 10f, isSidegrade: true
                );

            case UpgradeStat.L_LegLengthRatio:
                return new UpgradeStatConfig(
                    true, 15, 50, 0.1f, isSidegrade: true
                );

            case UpgradeStat.L_TurnSmoothness:
                return new UpgradeStatConfig(
                    true, 15, 50, 0.1f, isSidegrade: true
                );


            default:
                return new UpgradeStatConfig(
                    higherIsBetter:   true,
                    minBuffPercent:   10,
                    maxBuffPercent:   25,
                    minAbsoluteDelta: 0.1f
                );
        }
    }

    /// <summary>
    /// All three dependencies are required; a null one throws ArgumentNullException.
    /// </summary>
    public LevelUpOfferComposer(System.Random rng, WeaponGA.GASettings gaSettings, WeaponInventory inventory)
    {
        _rng       = rng ?? throw new ArgumentNullException(nameof(rng));
        _ga        = gaSettings ?? throw new ArgumentNullException(nameof(gaSettings));
        _inventory = inventory ?? throw new ArgumentNullException(nameof(inventory));
    }

    /// <summary>
    /// A null offer list is treated as empty; the caller's list is copied and never modified.
    /// </summary>
    public List<LevelUpOption> Compose(IReadOnlyList<WeaponGA.WeaponConfig> gaNewWeaponOffers)
    {
        var options = new List<LevelUpOption>(NumOptions);

        // Read once, so cap and fill stay fixed for all four slots.
        int owned      = _inventory.Weapons.Count;
        int maxWeapons = _inventory.MaxWeapons;

        // How full the inventory is: the fuller, the more likely a slot tries an upgrade first
        float fill = maxWeapons <= 0 ? 0f : Mathf.Clamp01((float)owned / maxWeapons);

        // Hard rule: if at cap, a slot never offers a new weapon.
        bool atCap     = owned >= maxWeapons;
        // Used together with atCap to pick each card's preferred kind.
        bool noWeapons = owned == 0;

        // --- Local snapshot so we can mutate it safely across 4 slots
        List<WeaponGA.WeaponConfig> newPool =
            gaNewWeaponOffers != null
                ? new List<WeaponGA.WeaponConfig>(gaNewWeaponOffers)
                : new List<WeaponGA.WeaponConfig>();

        // Removing the drawn config from the local pool keeps two cards from offering the same
        // entry; returns null once the pool is drained.
        WeaponGA.WeaponConfig TakeRandomConfig()
        {
            if (newPool.Count == 0) return null;
            int idx = _rng.Next(0, newPool.Count);
            var cfg = newPool[idx];
            newPool.RemoveAt(idx);
            return cfg;
        }

        // Shared by every slot's upgrade attempts and keyed by the weapon's Unity instance ID;
        // entries are added only when an offer is actually returned.
        var usedNumeric = new HashSet<(int, UpgradeStat)>();
        var usedEnum    = new HashSet<(int, EnumCategory, int)>();

        // --- Slot-by-slot rolling: each card can independently be New Weapon or Smart Upgrade
        for (int i = 0; i < NumOptions; i++)
        {
            // With 3 of 4 weapons owned, fill is 0.75, so each card tries an upgrade first 75% of
            // the time; at cap it always does.
            bool tryUpgradeFirst = atCap || (!noWeapons && _rng.NextDouble() < fill);
            // With no weapons there is nothing to upgrade, so a card below cap always tries a new
            // weapon first. If MaxWeapons is zero or less, owning none already counts as at cap,
            // the card stays upgrade-first, and it ends as NoOption.
            if (!atCap && noWeapons) tryUpgradeFirst = false;

            if (!tryUpgradeFirst)
            {
                // 1) Try to give a GA new weapon for this slot
                var cfg = TakeRandomConfig();
                if (cfg != null)
                {
                    options.Add(LevelUpOption.NewWeapon(cfg));
                    continue;
                }

                // 2) Fallback: if no new weapon available, try an upgrade for this slot
                var upgFallback = TryMakeAnyUpgrade(usedNumeric, usedEnum);
                // Reached when the pool is drained; the upgrade may still fail, giving an empty
                // card.
                options.Add(upgFallback != null
                    ? LevelUpOption.Upgrade(upgFallback)
                    : LevelUpOption.NoOption());
                continue;
            }

            // --- This slot tries upgrade first

            // 1) Try to build an upgrade (numeric or enum flip) from existing weapons
            var up = TryMakeAnyUpgrade(usedNumeric, usedEnum);
            if (up != null)
            {
                options.Add(LevelUpOption.Upgrade(up));
                continue;
            }

            // 2) Fallback: if we can't upgrade anything, try a new weapon for this slot (never at cap)
            var cfg2 = atCap ? null : TakeRandomConfig();
            options.Add(cfg2 != null ? LevelUpOption.NewWeapon(cfg2) : LevelUpOption.NoOption());
        }

        return options;
    }






    // ---------- Upgrade path (existing weapon) ----------

    private UpgradeOffer TryMakeAnyUpgrade(
        HashSet<(int, UpgradeStat)> usedNumeric,
        HashSet<(int, EnumCategory, int)> usedEnum)
    {
        var weapons = _inventory.Weapons;
        // A null or empty weapon list yields no upgrade, which Compose turns into a new weapon or
        // a NoOption card.
        if (weapons is null || weapons.Count == 0) return null;

        // Shuffle order to vary which weapons we "fish" first
        var shuffled = weapons.OrderBy(_ => _rng.Next()).ToList();

        // The first weapon in shuffled order with any usable offer wins; its enum flips are tried
        // only after all its numeric stats are used or rejected, and the next weapon only after
        // both of its lists are exhausted.
        foreach (var wc in shuffled)
        {
            // Build numeric candidate list for this weapon
            var numericStats = GetEligibleNumericStats(wc);

            // Build enum flip candidate list for this weapon
            var enumFlips = GetEligibleEnumFlips(wc);

            // Try a few numeric upgrades first with variety
            foreach (var s in numericStats.OrderBy(_ => _rng.Next()))
            {
                var key = (wc.GetInstanceID(), s);
                if (usedNumeric.Contains(key)) continue;

                // A rejected stat is not marked used, so a later card can roll it again with fresh
                // percentages.
                var offer = MakeNumericOffer(wc, s);
                if (offer != null)
                {
                    usedNumeric.Add(key);
                    return offer;
                }
            }

            // Then try enum flips with variety
            foreach (var flip in enumFlips.OrderBy(_ => _rng.Next()))
            {
                // Flips are keyed by the value they switch to, so two cards can't offer the same
                // weapon the same new element, spread or pattern, while different new values in
                // one category remain allowed. Unknown categories share the key -1.
                int catVal;

                // Use the new value as the variety key
                switch (flip.Category)
                {
                    case EnumCategory.Element:
                        catVal = (int)flip.NewElement;
                        break;
                    case EnumCategory.Spread:
                        catVal = (int)flip.NewSpread;
                        break;
                    case EnumCategory.Pattern:
                        catVal = (int)flip.NewPattern;
                        break;
                    default:
                        catVal = -1;
                        break;
                }

                var key = (wc.GetInstanceID(), flip.Category, catVal);
                if (usedEnum.Contains(key)) continue;

                var sprite = (wc.SpriteRenderer != null) ? wc.SpriteRenderer.sprite : null;

                // Candidate flips carry only category and old/new values; target, ID, sprite and
                // text are attached here, only to the one being returned.
                flip.Target           = wc;
                flip.TargetInstanceId = wc.GetInstanceID();
                flip.DisplaySprite    = sprite;
                flip.DisplayText      = BuildFlipText(flip);

                usedEnum.Add(key);
                return flip;
            }
        }

        return null;
    }

    // UI-friendly text for enum flips
    private static string BuildFlipText(UpgradeOffer flip)
    {
        // Checks the offer's flip flags in the order element, spread, pattern, and falls back to a
        // generic label when none is set.
        if (flip.IsElementFlip)  return $"Element: {flip.OldElement} -> {flip.NewElement}";
        if (flip.IsSpreadFlip)   return $"Spread Pattern: {flip.OldSpread} -> {flip.NewSpread}";
        if (flip.IsPatternFlip)  return $"Melee Pattern: {flip.OldPattern} -> {flip.NewPattern}";
        return "Upgrade";
    }

    /// <summary>
    /// Example: Damage 10 with a 20% roll gives 10 × 1.2 = 12, clamped to the GA damage range; the
    /// offer stores the percent, the clamped value and text such as "+20% Damage".
    /// </summary>
    private UpgradeOffer MakeNumericOffer(WeaponController wc, UpgradeStat stat)
    {
        var cfg           = GetUpgradeConfig(stat);
        int percentChange = SamplePercentFor(stat);

        float current     = ReadCurrentValue(wc, stat);
        // ReadCurrentValue returns NaN when the weapon lacks the behaviour that owns this stat.
        if (float.IsNaN(current)) return null; // not applicable

        var (minVal, maxVal) = GetMinMaxFor(stat);

        // compute proposed value, clamp to global min/max
        float proposed = Mathf.Clamp(current * (1f + percentChange / 100f), minVal, maxVal);

        // --- Guard clause: keep resampling percentChange while the result isn't an actual buff,
        //     or is basically no-change after clamping.
        //     We cap attempts to avoid infinite loops (e.g. weird values).
        const int MaxAttempts = 5;
        // At most five resamples follow the first roll, six evaluations in all. A stat already at
        // its cap in the buff direction clamps back to its current value every time and is
        // dropped.
        int attempts = 0;

        while (attempts < MaxAttempts && !IsBuffAndImpactful(current, proposed, percentChange, cfg))
        {
            attempts++;
            percentChange = SamplePercentFor(stat);
            proposed      = Mathf.Clamp(current * (1f + percentChange / 100f), minVal, maxVal);
        }

        // If after several tries we still can't get a meaningful buff, drop this numeric upgrade.
        if (!IsBuffAndImpactful(current, proposed, percentChange, cfg))
        {
            return null;
        }

        var sprite = (wc.SpriteRenderer != null) ? wc.SpriteRenderer.sprite : null;

        // Cooldown rolls are negative, so their text reads like "-20% Cooldown"; only positive
        // values get an explicit plus sign.
        return new UpgradeOffer
        {
            Type            = UpgradeType.PercentNumeric,
            Target          = wc,
            TargetInstanceId= wc.GetInstanceID(),
            Stat            = stat,
            PercentDelta    = percentChange,
            ProposedNewValue= proposed,
            DisplayText     = $"{(percentChange > 0 ? "+" : "")}{percentChange}% {PrettyName(stat)}",
            DisplaySprite   = sprite
        };
    }

    //Checks
    private static bool IsBuffAndImpactful(
    float current,
    float proposed,
    int percentChange,
    UpgradeStatConfig cfg)
    {
        // NaN from an unreadable stat or a NaN cap fails the check outright.
        if (float.IsNaN(current) || float.IsNaN(proposed)) return false;

        // No change / clamped away => not an offer
        if (Mathf.Approximately(proposed, current) || percentChange == 0) return false;

        // Ignore tiny changes (avoid “+0.1 when it shows +0”)
        if (Mathf.Abs(proposed - current) < cfg.MinAbsoluteDelta) return false;

        // Sidegrades: ANY meaningful change is allowed (e.g. ± angles, ratios, etc.)
        if (cfg.IsSidegrade)
            return true;

        // Normal stats: must be a true buff for that stat
        if (cfg.HigherIsBetter)
        {
            // Clamping can reverse the direction: a value already above its cap with a positive
            // roll is pulled down to the cap, which this rejects for a higher-is-better stat.
            if (!(proposed > current)) return false;   // e.g. Damage, Range
        }
        else
        {
            if (!(proposed < current)) return false;   // e.g. Cooldown
        }

        return true;
    }



    // Random percentage change based on stat config.
    // Can be positive (+%) or negative (−%) depending on HigherIsBetter.
    private int SamplePercentFor(UpgradeStat stat)
    {
        // Reads the same config MakeNumericOffer later validates against.
        var cfg = GetUpgradeConfig(stat);

        // Base magnitude (10–50 etc.)
        int minMag = cfg.MinBuffPercent;
        int maxMag = cfg.MaxBuffPercent;

        // A misordered range is swapped rather than rejected.
        if (maxMag < minMag)
        {
            int tmp = minMag;
            minMag = maxMag;
            maxMag = tmp;
        }

        // Roll an inclusive magnitude in [minMag, maxMag]
        int magnitude = _rng.Next(minMag, maxMag + 1);

        // Only a config with a zero or negative lower bound can reach this; raising it to 1 keeps
        // the sign meaningful.
        if (magnitude <= 0)
            magnitude = 1; // avoid +0 pointless changes

        // If this stat is a “sidegrade” type, randomize the sign.
        if (cfg.IsSidegrade)
        {
            // Sidegrades ignore HigherIsBetter entirely; IsBuffAndImpactful then accepts either
            // direction.
            bool flip = _rng.Next(0, 2) != 0; // 50%
            return flip ? -magnitude : magnitude;
        }

        // Normal stats keep the old semantics
        return cfg.HigherIsBetter
            ?  magnitude
            : -magnitude;
    }


    // Human-ish label fallback
    private static string PrettyName(UpgradeStat stat) => stat switch
    {
        UpgradeStat.Shotgun_PelletCount => "Pellet Count",
        UpgradeStat.Shotgun_ConeAngleDeg=> "Cone Angle",
        UpgradeStat.Sin_Amplitude       => "Amplitude",
        UpgradeStat.Sin_Frequency       => "Frequency",
        UpgradeStat.L_CornerAngleDeg    => "Corner Angle",
        UpgradeStat.L_LegLengthRatio    => "Leg Length Ratio",
        UpgradeStat.L_TurnSmoothness    => "Turn Smoothness",
        UpgradeStat.ArcDegrees          => "Arc Degrees",
        UpgradeStat.ThrustDistance      => "Lunge Distance",
        UpgradeStat.Cooldown            => "Cooldown",
        _                               => stat.ToString()
    };

    // Global min/max lookups (hard caps per stat)
    private (float min, float max) GetMinMaxFor(UpgradeStat stat) => stat switch
    {
        // Shared core stats
        UpgradeStat.Damage => (_ga.MinDamage, _ga.MaxDamage),
        UpgradeStat.Cooldown => (_ga.MinCooldown, _ga.MaxCooldown),
        UpgradeStat.Range => (_ga.MinRange, _ga.MaxRange),
        UpgradeStat.Knockback => (_ga.MinKnockback, _ga.MaxKnockback),

        // Shotgun / spread params
        UpgradeStat.Shotgun_PelletCount => (_ga.MinShotgunPelletCount, _ga.MaxShotgunPelletCount),
        UpgradeStat.Shotgun_ConeAngleDeg => (_ga.MinShotgunConeAngle, _ga.MaxShotgunConeAngle),

        // Ranged style params
        UpgradeStat.Sin_Amplitude => (_ga.MinSinAmplitude, _ga.MaxSinAmplitude),
        UpgradeStat.Sin_Frequency => (_ga.MinSinFrequency, _ga.MaxSinFrequency),
        UpgradeStat.L_CornerAngleDeg => (_ga.MinLShapeCornerAngle, _ga.MaxLShapeCornerAngle),
        UpgradeStat.L_LegLengthRatio => (_ga.MinLShapeLegLengthRatio, _ga.MaxLShapeLegLengthRatio),
        UpgradeStat.L_TurnSmoothness => (_ga.MinLShapeTurnSmoothness, _ga.MaxLShapeTurnSmoothness),

        // Melee style params
        UpgradeStat.ArcDegrees => (_ga.MinArcDegrees, _ga.MaxArcDegrees),
        UpgradeStat.ThrustDistance => (_ga.MinLungeDistance, _ga.MaxLungeDistance),

        _ => (0f, 0f)
    };


    // Read current numeric values from behaviors
    private static float ReadCurrentValue(WeaponController wc, UpgradeStat stat)
    {
        // When a weapon has both behaviours, the ranged one supplies the shared stats; a missing
        // component converts to false, which leads to NaN.
        var ranged = wc.GetComponent<RangedWeaponBehavior>();
        var melee  = wc.GetComponent<MeleeWeaponBehavior>();

        switch (stat)
        {
            case UpgradeStat.Damage:
                return ranged ? ranged.Damage : (melee ? melee.Damage : float.NaN);
            case UpgradeStat.Cooldown:
                return ranged ? ranged.CooldownSeconds : (melee ? melee.CooldownSeconds : float.NaN);
            case UpgradeStat.Range:
                return ranged ? ranged.Range : (melee ? melee.Range : float.NaN);
            case UpgradeStat.Knockback:
                return ranged ? ranged.Knockback : (melee ? melee.Knockback : float.NaN);
            case UpgradeStat.Shotgun_PelletCount:
                return ranged ? ranged.PelletCount : float.NaN;
            case UpgradeStat.Shotgun_ConeAngleDeg:
                return ranged ? ranged.ConeAngleDeg : float.NaN;
            case UpgradeStat.Sin_Amplitude:
                return ranged ? ranged.SinAmplitude : float.NaN;
            case UpgradeStat.Sin_Frequency:
                return ranged ? ranged.SinFrequency : float.NaN;
            case UpgradeStat.L_CornerAngleDeg:
                return ranged ? ranged.LCornerAngleDeg : float.NaN;
            case UpgradeStat.L_LegLengthRatio:
                return ranged ? ranged.LLegLengthRatio : float.NaN;
            case UpgradeStat.L_TurnSmoothness:
                return ranged ? ranged.LTurnSmoothness : float.NaN;
            case UpgradeStat.ArcDegrees:
                return melee ? melee.ArcDegrees : float.NaN;
            case UpgradeStat.ThrustDistance:
                return melee ? melee.ThrustDistance : float.NaN;
            default:
                return float.NaN;
        }
    }

    /// <summary>
    /// Lists only stats ReadCurrentValue can read for this weapon: the four shared core stats plus
    /// those of its current spread mode or melee pattern.
    /// </summary>
    private static List<UpgradeStat> GetEligibleNumericStats(WeaponController wc)
    {
        var ranged = wc.GetComponent<RangedWeaponBehavior>();
        var melee  = wc.GetComponent<MeleeWeaponBehavior>();
        var list   = new List<UpgradeStat>();

        // The else-if treats a weapon with both behaviours as ranged only; one with neither gets
        // an empty list.
        if (ranged)
        {
            list.AddRange(new[] { UpgradeStat.Damage, UpgradeStat.Cooldown, UpgradeStat.Range, UpgradeStat.Knockback });

            switch (ranged.SpreadMode)
            {
                // Straight projectiles have no extra shape stats.
                case WeaponGA.ProjectileSpread.Straight:
                    break;
                case WeaponGA.ProjectileSpread.Shotgun:
                    list.Add(UpgradeStat.Shotgun_PelletCount);
                    list.Add(UpgradeStat.Shotgun_ConeAngleDeg);
                    break;
                case WeaponGA.ProjectileSpread.Sinusoidal:
                    list.Add(UpgradeStat.Sin_Amplitude);
                    list.Add(UpgradeStat.Sin_Frequency);
                    break;
                case WeaponGA.ProjectileSpread.LShape:
                    list.Add(UpgradeStat.L_CornerAngleDeg);
                    list.Add(UpgradeStat.L_LegLengthRatio);
                    list.Add(UpgradeStat.L_TurnSmoothness);
                    break;
            }
        }
        else if (melee)
        {
            list.AddRange(new[] { UpgradeStat.Damage, UpgradeStat.Cooldown, UpgradeStat.Range, UpgradeStat.Knockback });

            // Patterns other than Arc and Thrust add no extra stats.
            switch (melee.Pattern)
            {
                case WeaponGA.MeleePattern.Arc:
                    list.Add(UpgradeStat.ArcDegrees);
                    break;
                case WeaponGA.MeleePattern.Thrust:
                    list.Add(UpgradeStat.ThrustDistance);
                    break;
            }
        }

        return list;
    }

    /// <summary>
    /// Builds one candidate per enum value other than the current one, leaving target, sprite and
    /// text empty for TryMakeAnyUpgrade to fill.
    /// </summary>
    private static List<UpgradeOffer> GetEligibleEnumFlips(WeaponController wc)
    {
        var ranged = wc.GetComponent<RangedWeaponBehavior>();
        var melee  = wc.GetComponent<MeleeWeaponBehavior>();
        var list   = new List<UpgradeOffer>();

        // Element flips (both ranged & melee)
        var curElem = ranged ? ranged.Element : (melee ? melee.Element : default);
        // A weapon with neither behaviour uses the element type's default value as current, so
        // every other element is listed.
        foreach (WeaponGA.WeaponElement ele in (WeaponGA.WeaponElement[])Enum.GetValues(typeof(WeaponGA.WeaponElement)))
        {
            if (ele == curElem) continue;
            list.Add(new UpgradeOffer
            {
                Type = UpgradeType.EnumFlip,
                Category = EnumCategory.Element,
                OldElement = curElem,
                NewElement = ele
            });
        }

        // Spread flips (ranged only)
        if (ranged)
        {
            // Unlike the numeric list, the spread and pattern checks are independent, so a weapon
            // with both behaviours gets both kinds of flip.
            var curSpread = ranged.SpreadMode;
            foreach (WeaponGA.ProjectileSpread sp in (WeaponGA.ProjectileSpread[])Enum.GetValues(typeof(WeaponGA.ProjectileSpread)))
            {
                if (sp == curSpread) continue;
                list.Add(new UpgradeOffer
                {
                    Type = UpgradeType.EnumFlip,
                    Category = EnumCategory.Spread,
                    OldSpread = curSpread,
                    NewSpread = sp
                });
            }
        }

        // Melee pattern flips (melee only)
        if (melee)
        {
            var curPat = melee.Pattern;
            foreach (WeaponGA.MeleePattern pat in (WeaponGA.MeleePattern[])Enum.GetValues(typeof(WeaponGA.MeleePattern)))
            {
                if (pat == curPat) continue;
                list.Add(new UpgradeOffer
                {
                    Type = UpgradeType.EnumFlip,
                    Category = EnumCategory.Pattern,
                    OldPattern = curPat,
                    NewPattern = pat
                });
            }
        }

        return list;
    }
}
