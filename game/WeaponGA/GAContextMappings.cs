using UnityEngine;

/// <summary>
/// Game-side mappings that translate enum selections (current level, character) into
/// <see cref="WeaponGA.WeaponElement"/> values and <see cref="WeaponGA.ICharacterAffinity"/> instances.
/// </summary>
public static class GAContextMappings
{
    /// <summary>
    /// Levels without an entry map to None, so only None-element weapons earn the theme bonus
    /// there.
    /// </summary>
    public static WeaponGA.WeaponElement GetPlanetElementForLevel(WeaponGA.LevelName level)
    {
        switch (level)
        {
            case WeaponGA.LevelName.Mars: return WeaponGA.WeaponElement.Fire;
            case WeaponGA.LevelName.Neptune: return WeaponGA.WeaponElement.Ice;
            case WeaponGA.LevelName.Terra: return WeaponGA.WeaponElement.Poison;
            default: return WeaponGA.WeaponElement.None;
        }
    }

    /// <summary>Factory: maps CharacterName -> ICharacterAffinity using its paired tendency.</summary>
    public static WeaponGA.ICharacterAffinity CreateAffinityForCharacter(WeaponGA.CharacterName character)
    {
        switch (character)
        {
            case WeaponGA.CharacterName.Astronaut:
                return new WeaponGA.LowCooldownAffinity();
            case WeaponGA.CharacterName.Ghost:
                return new WeaponGA.LowDamageLowCooldownMeleeAffinity();
            case WeaponGA.CharacterName.Knight:
                return new WeaponGA.HighDamageHighCooldownAffinity();
            // Characters without a profile get null, which the fitness evaluator treats as zero
            // preference.
            default:
                return null;
        }
    }
}
