/*
 * Shared core for player projectiles. A spawner calls Init to place the projectile and set its
 * direction, speed and hit stats. Subclasses move it in their Update overrides and then call
 * base.Update to run the range check. Hits are sorted by the other collider's layer, and the layer
 * numbers are resolved by name in Start.
 */
using UnityEngine;
using WeaponGA;

public abstract class ProjectileBase : MonoBehaviour
{
    protected Vector2 _direction;
    protected float _speed;
    public int Damage;
    public float Knockback;
    public float MaxRange;
    Vector2 _spawnPosition;
    public WeaponElement Element;
    protected int LAYER_ENEMY;
    protected int LAYER_ENEMY_PROJECTILES;
    protected int LAYER_OBSTACLES;

    protected virtual void Start()
    {
        LAYER_ENEMY = LayerMask.NameToLayer("Enemy");
        LAYER_ENEMY_PROJECTILES = LayerMask.NameToLayer("EnemyProjectiles");
        LAYER_OBSTACLES = LayerMask.NameToLayer("Obstacles");
    }

    public virtual void Init(Vector2 startPos, Vector2 direction, float speed, int damage, float knockback, float maxRange, WeaponElement element)
    {
        _spawnPosition = startPos;
        transform.position = startPos;
        // Direction is stored at unit length so subclasses can scale it straight by speed; a zero
        // direction stays zero.
        _direction = direction.normalized;
        _speed = speed;
        Damage = damage;
        Knockback = knockback;
        MaxRange = maxRange;
        Element = element;
    }

    protected virtual void Update()
    {
        CheckLifetime();
    }

    protected void CheckLifetime()
    {
        // Range is the straight-line distance from the spawn point, not the distance travelled
        // along a curved path.
        if (Vector2.Distance(_spawnPosition, transform.position) >= MaxRange)
            Destroy(gameObject);
    }

    protected virtual void OnTriggerEnter2D(Collider2D other)
    {
        // Triggers on any layer other than the three below are ignored, and the projectile keeps
        // flying.
        int layer = other.gameObject.layer;

        // 1) Hit enemy body → damage + despawn
        if (layer == LAYER_ENEMY)
        {
            if (other.TryGetComponent<IDamageable>(out var dmg))
            {
                // Knockback follows the flight direction; when that is near zero, it uses the line
                // from the projectile to the enemy instead.
                Vector2 dir = _direction.sqrMagnitude > 0.0001f ? _direction : (Vector2)(other.transform.position - transform.position).normalized;
                dmg.TakeHit(Damage, dir, Knockback, Element);
            }
            Destroy(gameObject);
            return;
        }

        // 2) Hit an enemy projectile → destroy both, no damage
        if (layer == LAYER_ENEMY_PROJECTILES)
        {
            Destroy(other.gameObject); // destroy enemy projectile
            Destroy(gameObject);       // destroy ours
            return;
        }

        // 3) Hit an obstacle → despawn
        if (layer == LAYER_OBSTACLES)
        {
            Destroy(gameObject);
            return;
        }
    }
}
