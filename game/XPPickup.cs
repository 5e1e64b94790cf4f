/*
 * Awards xpAmount XP to a Player-tagged collider that enters its trigger, then destroys itself.
 */
using UnityEngine;

[RequireComponent(typeof(Collider2D))]
public class XPPickup : MonoBehaviour
{
    public int xpAmount = 10;

    private void OnTriggerEnter2D(Collider2D other)
    {
        if (!other.CompareTag("Player"))
            return;

        if (other.TryGetComponent<PlayerXP>(out var xp))
            xp.AddXP(xpAmount);

        // Runs even without a PlayerXP component, so the pickup never lingers.
        Destroy(gameObject);
    }
}
