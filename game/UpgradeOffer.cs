using UnityEngine;

public sealed class UpgradeOffer
{
    /// <summary>
    /// Type decides which payload groups below are meaningful; readers should gate on it (or the
    /// Is*Flip accessors) before trusting them.
    /// </summary>
    public UpgradeType  Type;
    public WeaponController Target;
    /// <summary>
    /// Instance id of the targeted weapon, kept alongside the Target reference.
    /// </summary>
    public int TargetInstanceId;

    // What the player will see on the panel
    public Sprite DisplaySprite;    // weapon icon OR stat-type icon
    public string DisplayText;

    // Stat-upgrade payload.
    public UpgradeStat Stat;
    public int         PercentDelta;       // Whole-percent delta this offer applies
    public float       ProposedNewValue;   // Preview of the resulting value

    // Enum-flip payload (populated only when Type == EnumFlip).
    public EnumCategory                   Category;
    /// <summary>
    /// Each Old/New pair records the value before and after the flip; only the pair matching
    /// Category is meaningful.
    /// </summary>
    public WeaponGA.WeaponElement         OldElement;
    public WeaponGA.WeaponElement         NewElement;
    public WeaponGA.ProjectileSpread      OldSpread;
    public WeaponGA.ProjectileSpread      NewSpread;
    public WeaponGA.MeleePattern          OldPattern;
    public WeaponGA.MeleePattern          NewPattern;

    // Convenience accessors so callers don't have to gate on Type AND Category.
    public bool IsElementFlip => Type == UpgradeType.EnumFlip && Category == EnumCategory.Element;
    public bool IsSpreadFlip  => Type == UpgradeType.EnumFlip && Category == EnumCategory.Spread;
    public bool IsPatternFlip => Type == UpgradeType.EnumFlip && Category == EnumCategory.Pattern;
}
