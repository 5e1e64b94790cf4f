/*
 * Flies in a straight line and damages the player. Init sets a constant velocity along the
 * normalized direction, turns the object to face it and schedules its destruction; contact with a
 * Player-tagged collider deals damage and destroys it, and other colliders are ignored.
 */
using UnityEngine;

[RequireComponent(typeof(Collider2D), typeof(Rigidbody2D))]
public class RangedProjectile : MonoBehaviour
{
    private Rigidbody2D rb;
    private Vector2 direction;
    private float speed;
    private float lifetime;
    private int damage;

    public void Init(Vector2 dir, float spd, float life, int dmg)
    {
        direction = dir.normalized;
        speed = spd;
        lifetime = life;
        damage = dmg;

        rb = GetComponent<Rigidbody2D>();
        rb.linearVelocity = direction * speed;

        // A non-positive lifetime falls back to 2 seconds.
        if (lifetime <= 0)
            lifetime = 2f;

        Destroy(gameObject, lifetime);

        // Rotate to face direction of travel
        float angle = Mathf.Atan2(direction.y, direction.x) * Mathf.Rad2Deg;
        transform.rotation = Quaternion.AngleAxis(angle, Vector3.forward);
    }

    private void OnTriggerEnter2D(Collider2D col)
    {
        if (!col.CompareTag("Player")) return;

        if (col.TryGetComponent(out IDamageable direct))
        {
            direct.TakeDamage(damage);
        }
        else
        {
            // When the collider has no IDamageable, its root's is used; the projectile is
            // destroyed either way.
            var parentDmg = col.transform.root.GetComponent<IDamageable>();
            if (parentDmg != null)
            {
                parentDmg.TakeDamage(damage);
            }
        }
        Destroy(gameObject);
    }
}
