using UnityEngine;
using WeaponGA;

[CreateAssetMenu(fileName = "WeaponSkin", menuName = "Weapon/WeaponSkin")]
public class WeaponSkinDefinition : ScriptableObject
{
    [Header("Classification")]
    public bool IsRanged = true;
    /// <summary>
    /// SpreadMode and MeleePattern are read only for the matching IsRanged case.
    /// </summary>
    public ProjectileSpread SpreadMode;           // only used if IsRanged == true
    public MeleePattern MeleePattern;             // only used if IsRanged == false
    public string FireRateTier;

    [Header("Visual hookup")]
    public string SkinChildName;   // child GameObject name under VisualParent
    public Sprite SpriteToUse;     // UI sprite for inventory icon (optional but nice)
}
