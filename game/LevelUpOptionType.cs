/// <summary>
/// Lists the kinds of level-up choice: new weapon, upgrade, or no option.
/// </summary>
public enum LevelUpOptionType
{
    NewWeapon,
    Upgrade,
    NoOption
}
