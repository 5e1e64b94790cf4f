/*
 * Holds up to MaxWeapons weapon controllers. Each added weapon is mounted under a shared rotating
 * parent, and OnWeaponsUpdate is then raised so listeners can refresh.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using WeaponGA;

public class WeaponInventory : MonoBehaviour
{
    [SerializeField] 
    private Transform _rotatingParent;

    public IReadOnlyList<WeaponController> Weapons => _weapons;
    [field: SerializeField]
    public int MaxWeapons { get; private set; } = 6;

    public event Action OnWeaponsUpdate;

    List<WeaponController> _weapons = new List<WeaponController>();

    /// <summary>
    /// Lets callers check capacity before AddWeapon, which logs an error and refuses when the
    /// inventory is full.
    /// </summary>
    public bool CanAddWeapon => _weapons.Count < MaxWeapons;

    public void AddWeapon(WeaponController weapon)
    {
        if (weapon == null) return;
        if (_weapons.Count >= MaxWeapons)
        {
            Debug.LogError("You already have max weapons!");
            return;
        }

        var type = weapon.GetWeaponType();
        var weaponTransform = weapon.transform;
        // SetParent keeps the world position by default; the lines below then overwrite the local
        // pose.
        weaponTransform.SetParent(_rotatingParent);

        Vector3 localPos;
        // The mount offset depends on weapon type: ranged sits furthest out at x 3, melee at 0.8,
        // and any other type at 0.7.
        switch (type)
        {
            case WeaponType.Ranged:
                localPos = new Vector3(3f, .25f, 0.0f);
                break;
            case WeaponType.Melee:
                localPos = new Vector3(.8f, .1f, 0.0f);
                break;
            default:
                localPos = new Vector3(.7f, -.1f, 0.0f);
                break;
        }

        weaponTransform.localPosition = localPos;

        weaponTransform.localRotation = Quaternion.identity;

        _weapons.Add(weapon);
        OnWeaponsUpdate?.Invoke();
    }
}
