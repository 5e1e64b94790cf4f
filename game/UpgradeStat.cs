/// <summary>
/// Lists the stats an upgrade can target, some with name prefixes, and two upgrade kinds: a numeric
/// percent change or an enum flip.
/// </summary>
public enum UpgradeStat
{
    Damage,
    Cooldown,
    Range,
    Knockback,
    Shotgun_PelletCount,
    Shotgun_ConeAngleDeg,
    Sin_Amplitude,
    Sin_Frequency,
    L_CornerAngleDeg,
    L_LegLengthRatio,
    L_TurnSmoothness,
    ArcDegrees,
    ThrustDistance
}

public enum UpgradeType
{
    PercentNumeric,
    EnumFlip
}
