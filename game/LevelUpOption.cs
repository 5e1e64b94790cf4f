/// <summary>
/// One level-up card of three kinds: NewWeapon carries a GA config, Upgrade carries an offer,
/// NoOption carries neither. Setters are private, so only the factory methods set its kind and
/// payload.
/// </summary>
public sealed class LevelUpOption
{
    public LevelUpOptionType Type { get; private set; }
    public WeaponGA.WeaponConfig NewWeaponConfig { get; private set; }   // <-- GA config
    public UpgradeOffer UpgradeOffer { get; private set; }

    public static LevelUpOption NoOption() => new LevelUpOption { Type = LevelUpOptionType.NoOption };
    public static LevelUpOption NewWeapon(WeaponGA.WeaponConfig cfg) =>
        new LevelUpOption
        {
            Type = LevelUpOptionType.NewWeapon,
            NewWeaponConfig = cfg
        };
    public static LevelUpOption Upgrade(UpgradeOffer offer) =>
        new LevelUpOption { Type = LevelUpOptionType.Upgrade, UpgradeOffer = offer };
}
