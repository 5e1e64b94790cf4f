/*
 * Turns a weapon config into a live weapon object. It instantiates a base prefab from the library,
 * copies the config's stats onto its behavior, picks a skin and finally hands the config to its
 * controller. Ranged configs get spread-specific settings and melee configs get pattern-specific
 * ones. Skins are filtered by spread or pattern and by a fast or slow tier taken from cooldown,
 * then one match is picked at random, with the first visual child as fallback; the sprite is
 * rebaked from the active skin and may be overridden by the skin definition.
 */
using UnityEngine;
using System;
using System.Collections.Generic;
using Random = UnityEngine.Random;

public sealed class WeaponAssembler : MonoBehaviour
{
    [Serializable]
    public struct SkinSelection
    {
        public int skinIndex;
        public Sprite sprite;
    }

    [Header("Asset refs")]
    public WeaponPrefabLibrary PrefabLibrary;

    // Used by LevelUpMenu, etc. – build a weapon instance from config
    public GameObject BuildWeaponInstance(WeaponGA.WeaponConfig cfg, Transform parent = null)
    {
        if (cfg.WeaponType == WeaponGA.WeaponType.Ranged)
            return BuildRanged(cfg, parent);
        else
            return BuildMelee(cfg, parent);
    }

    /// <summary>
    /// The weapon is instantiated under the given parent, so a null parent places it at the scene
    /// root.
    /// </summary>
    GameObject BuildRanged(WeaponGA.WeaponConfig cfg, Transform parent)
    {
        var go = Instantiate(
            PrefabLibrary.RangedWeaponBasePrefab,
            parent
        );

        var rangedWeapon = go.GetComponent<RangedWeaponBehavior>();
        var controller = go.GetComponent<WeaponController>();

        // Without the behavior, the raw prefab instance is returned with no stats, skin or config
        // applied.
        if (rangedWeapon == null)
        {
            Debug.LogError("RangedWeaponBasePrefab is missing RangedWeaponBehavior.");
            return go;
        }

        // Base stats
        rangedWeapon.Damage = cfg.Damage;
        rangedWeapon.CooldownSeconds = cfg.Cooldown;
        rangedWeapon.Range = cfg.Range;
        rangedWeapon.Knockback = cfg.Knockback;
        rangedWeapon.Element = cfg.Element;

        // Key spread shape
        rangedWeapon.SpreadMode = cfg.Spread;

        switch (cfg.Spread)
        {
            case WeaponGA.ProjectileSpread.Shotgun:
                // Splits the total damage over the pellets and truncates the result.
                // Example: 30 damage with 4 pellets gives 7 each.
                rangedWeapon.Damage = cfg.Damage / cfg.Shotgun_PelletCount;
                // A shotgun's cooldown is one and a half times the config's; for example, 0.4
                // seconds becomes 0.6.
                rangedWeapon.CooldownSeconds = cfg.Cooldown * 1.5f;
                rangedWeapon.PelletCount = cfg.Shotgun_PelletCount;
                rangedWeapon.ConeAngleDeg = cfg.Shotgun_ConeAngle;
                break;

            case WeaponGA.ProjectileSpread.Sinusoidal:
                rangedWeapon.SinAmplitude = cfg.Sin_Amplitude;
                rangedWeapon.SinFrequency = cfg.Sin_Frequency;
                break;

            case WeaponGA.ProjectileSpread.LShape:
                rangedWeapon.LCornerAngleDeg = cfg.LShape_CornerAngle;
                rangedWeapon.LLegLengthRatio = cfg.LShape_LegLengthRatio;
                rangedWeapon.LTurnSmoothness = cfg.LShape_TurnSmoothness;
                rangedWeapon.LTurnDirection = cfg.LShape_TurnDirection;
                break;

            case WeaponGA.ProjectileSpread.Straight:
            default:
                // no extra config
                break;
        }

        // SKIN: choose by skin name and update sprite
        var skin = ChooseRangedSkin(cfg);
        // The tier comes from the config's cooldown, not the adjusted one: a shotgun with cooldown
        // 0.25 fires every 0.375 seconds but still gets a Fast skin.
        if (skin != null)
        {
            // 1) Enable the matching child
            rangedWeapon.SetActiveSkinByName(skin.SkinChildName);

            // The skin is activated even without a controller, but then no sprite is rebaked or
            // overridden.
            if (controller != null)
            {
                // 2) Rebake runtime sprite from the newly active skin
                controller.CacheSpriteFromActiveSkin(rangedWeapon.VisualParent);

                // 3) Honor skin.SpriteToUse as an inspector override
                if (controller.SpriteRenderer != null && skin.SpriteToUse != null)
                {
                    controller.SpriteRenderer.sprite = skin.SpriteToUse;
                }
            }
        }
        else
        {
            // Fallback: first visual child, then bake from it
            if (rangedWeapon.VisualParent != null && rangedWeapon.VisualParent.childCount > 0)
            {
                // The fallback still logs a warning, and when the visual parent is missing or
                // empty, the prefab's skin state is left as it is.
                string childName = rangedWeapon.VisualParent.GetChild(0).name;
                rangedWeapon.SetActiveSkinByName(childName);

                if (controller != null)
                {
                    controller.CacheSpriteFromActiveSkin(rangedWeapon.VisualParent);
                }
            }

            Debug.LogWarning("No matching ranged skin found for this config.");
        }
        
        // ApplyConfig runs last, after the stats and the skin are in place.
        if (controller != null)
        {
            // Tell the controller what config this weapon is using
            controller.ApplyConfig(cfg);
        }

        return go;
    }

    GameObject BuildMelee(WeaponGA.WeaponConfig cfg, Transform parent)
    {
        // Mirrors BuildRanged step for step, with melee pattern stats in place of spread settings.
        var go = Instantiate(
            PrefabLibrary.MeleeWeaponBasePrefab,
            parent
        );

        var meleeWeapon = go.GetComponent<MeleeWeaponBehavior>();
        var controller = go.GetComponent<WeaponController>();

        if (meleeWeapon == null)
        {
            Debug.LogError("MeleeWeaponBasePrefab is missing MeleeWeaponBehavior.");
            return go;
        }

        // Base stats
        meleeWeapon.Damage = cfg.Damage;
        meleeWeapon.CooldownSeconds = cfg.Cooldown;
        meleeWeapon.Range = cfg.Range;
        meleeWeapon.Knockback = cfg.Knockback;
        meleeWeapon.Element = cfg.Element;
        meleeWeapon.Pattern = cfg.MeleePattern;

        // Per-pattern stats
        switch (cfg.MeleePattern)
        {
            // Patterns other than Arc and Thrust keep the prefab's pattern values.
            case WeaponGA.MeleePattern.Arc:
                meleeWeapon.ArcDegrees = cfg.Arc_ArcDegrees;
                break;

            case WeaponGA.MeleePattern.Thrust:
                meleeWeapon.ThrustDistance = cfg.Thrust_LungeDistance;
                break;
        }

        // SKIN: choose by skin name and update sprite
        var skin = ChooseMeleeSkin(cfg);
        if (skin != null)
        {
            // 1) Enable the matching child
            meleeWeapon.SetActiveSkinByName(skin.SkinChildName);

            if (controller != null)
            {
                // 2) Rebake runtime sprite from the newly active skin
                controller.CacheSpriteFromActiveSkin(meleeWeapon.VisualParent);

                // 3) Honor skin.SpriteToUse as an inspector override
                if (controller.SpriteRenderer != null && skin.SpriteToUse != null)
                {
                    controller.SpriteRenderer.sprite = skin.SpriteToUse;
                }
            }
        }
        else
        {
            // Fallback: first visual child, then bake from it
            if (meleeWeapon.VisualParent != null && meleeWeapon.VisualParent.childCount > 0)
            {
                string childName = meleeWeapon.VisualParent.GetChild(0).name;
                meleeWeapon.SetActiveSkinByName(childName);

                if (controller != null)
                {
                    controller.CacheSpriteFromActiveSkin(meleeWeapon.VisualParent);
                }
            }

            Debug.LogWarning("No matching melee skin found for this config.");
        }

        if (controller != null)
        {
            // Tell the controller what config this weapon is using
            controller.ApplyConfig(cfg);
        }

        return go;
    }
    // --------- Picking skins based on stats ---------

    WeaponSkinDefinition ChooseRangedSkin(WeaponGA.WeaponConfig cfg)
    {
        // Determine tier from cooldown
        string tier = cfg.Cooldown < 0.30f ? "Fast" : "Slow";

        // Filter to options that match spread + tier
        var candidates = new List<WeaponSkinDefinition>();
        // Only ranged skins with the same spread mode and a case-insensitive tier match are kept;
        // a cooldown of exactly 0.30 counts as Slow.
        foreach (var skin in PrefabLibrary.RangedSkins)
        {
            if (skin == null) continue;

            if (!skin.IsRanged)
                continue;

            if (skin.SpreadMode != cfg.Spread)
                continue;

            if (!string.Equals(skin.FireRateTier, tier, StringComparison.OrdinalIgnoreCase))
                continue;

            candidates.Add(skin);
        }

        // Null tells the caller to fall back to the first visual child.
        if (candidates.Count == 0)
        {
            return null;
        }

        // Integer Random.Range excludes its upper bound, so every candidate is equally likely and
        // the index stays in range.
        int randIndex = Random.Range(0, candidates.Count);
        return candidates[randIndex];
    }

    WeaponSkinDefinition ChooseMeleeSkin(WeaponGA.WeaponConfig cfg)
    {
        // Determine tier from cooldown (same rule)
        string tier = cfg.Cooldown < 0.30f ? "Fast" : "Slow";

        var candidates = new List<WeaponSkinDefinition>();
        // Melee skins must match both pattern and tier, and any skin flagged as ranged is skipped
        // even when it is listed here.
        foreach (var skin in PrefabLibrary.MeleeSkins)
        {
            if (skin == null) continue;

            if (skin.IsRanged)
                continue;

            if (skin.MeleePattern != cfg.MeleePattern)
                continue;

            if (!string.Equals(skin.FireRateTier, tier, StringComparison.OrdinalIgnoreCase))
                continue;

            candidates.Add(skin);
        }

        if (candidates.Count == 0)
        {
            return null;
        }

        int randIndex = Random.Range(0, candidates.Count);
        return candidates[randIndex];
    }
}
