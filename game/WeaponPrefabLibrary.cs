/*
 * Asset holding the base weapon prefabs, the projectile prefabs and the skin lists; the weapon
 * assembler instantiates the base prefabs and picks skins from the two lists.
 */
using System.Collections.Generic;
using UnityEngine;

[CreateAssetMenu(fileName = "WeaponPrefabLibrary", menuName = "WeaponGA/WeaponPrefabLibrary")]
public class WeaponPrefabLibrary : ScriptableObject
{
    [Header("Base Prefabs")]
    public GameObject RangedWeaponBasePrefab;
    public GameObject MeleeWeaponBasePrefab;

    [Header("Projectile Prefabs")]
    public GameObject StraightProjectilePrefab;
    public GameObject SinusoidalProjectilePrefab;
    public GameObject LShapeProjectilePrefab;

    /// <summary>
    /// Entries are checked again on their ranged flag when chosen, so list membership alone does
    /// not select a skin.
    /// </summary>
    [Header("Ranged Skins")]
    public List<WeaponSkinDefinition> RangedSkins = new List<WeaponSkinDefinition>();

    [Header("Melee Skins")]
    public List<WeaponSkinDefinition> MeleeSkins = new List<WeaponSkinDefinition>();
}
