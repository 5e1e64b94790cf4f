/*
 * Turns trigger contacts on a melee hitbox into hits. A contact counts only while the owning
 * weapon is attacking, only on its enemy layer, and only once per collider per swing through the
 * owner's shared hit set; then any IDamageable is pushed away from the attack origin.
 */
using UnityEngine;

public sealed class MeleeHitboxHandler : MonoBehaviour
{
    [SerializeField]
    MeleeWeaponBehavior owner;

    void Start()
    {
        // With no owner assigned, it uses the nearest MeleeWeaponBehavior on this object or its
        // parents.
        if (owner == null)
        {
            owner = GetComponentInParent<MeleeWeaponBehavior>();
        }
    }

    void OnTriggerEnter2D(Collider2D other)
    {
        if (!owner._isAttacking)
        {
            return;
        }

        if (other.gameObject.layer != owner.LAYER_ENEMY)
        {
            return;
        }

        // Do not hit the same collider twice in one swing
        if (owner._alreadyHit.Contains(other))
        {
            return;
        }

        owner._alreadyHit.Add(other);

        if (other.TryGetComponent<IDamageable>(out var damageable))
        {
            Vector2 pushDir = (other.transform.position - owner.AttackOrigin.position).normalized;

            damageable.TakeHit(
                owner.Damage,
                pushDir,
                owner.Knockback,
                owner.Element
            );
        }
    }
}
