/*
 * Contract for taking plain damage, or a hit carrying knockback and a weapon element.
 */
using UnityEngine;
using WeaponGA;

public interface IDamageable
{
    public void TakeDamage(int damage);

    public void TakeHit(int damage, Vector2 knockbackDir,
                                     float knockbackForce, WeaponElement element);
}
