using UnityEngine;
using WeaponGA;

/// <summary>
/// The player's health. Reaching 0 ends the game once, through GameManager's game-over screen.
/// </summary>
public class PlayerStats : MonoBehaviour, IDamageable
{
    public int Health = 100;

    private bool _isDead;

    public void TakeDamage(int damage)
    {
        if (_isDead) return;

        Health = Mathf.Max(0, Health - damage);
        AudioManager.Instance.PlayGlobalSFX(GlobalSound.PlayerHurt);

        if (Health == 0)
        {
            _isDead = true;
            AudioManager.Instance.PlayGlobalSFX(GlobalSound.PlayerDie);
            GameManager.Instance.EndGame();
        }
    }

    /// <summary>
    /// The player takes no knockback; only the damage counts.
    /// </summary>
    public void TakeHit(int damage, Vector2 knockbackDir, float knockbackForce, WeaponElement element)
    {
        TakeDamage(damage);
    }
}
