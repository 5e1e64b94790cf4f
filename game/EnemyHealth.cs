using System;
using UnityEngine;
using WeaponGA;

/// <summary>
/// An enemy's health. At 0 the death is announced, an XP pickup is left behind and the enemy is
/// removed.
/// </summary>
public class EnemyHealth : MonoBehaviour, IDamageable
{
    public int maxHealth = 20;
    [SerializeField] private XPPickup _xpPickupPrefab;

    public static event Action<EnemyHealth> OnAnyEnemyDied;

    private int _health;
    private bool _isDead;
    private Rigidbody2D _rb;

    private void Awake()
    {
        _health = maxHealth;
        _rb = GetComponent<Rigidbody2D>();
    }

    public void TakeDamage(int damage)
    {
        if (_isDead) return;

        _health -= damage;
        AudioManager.Instance.PlayGlobalSFX(GlobalSound.EnemyHurt);

        if (_health <= 0) Die();
    }

    public void TakeHit(int damage, Vector2 knockbackDir, float knockbackForce, WeaponElement element)
    {
        if (_isDead) return;

        if (_rb != null) _rb.AddForce(knockbackDir.normalized * knockbackForce, ForceMode2D.Impulse);
        TakeDamage(damage);
    }

    private void Die()
    {
        _isDead = true;
        OnAnyEnemyDied?.Invoke(this);

        if (_xpPickupPrefab != null)
            Instantiate(_xpPickupPrefab, transform.position, Quaternion.identity);

        Destroy(gameObject);
    }
}
