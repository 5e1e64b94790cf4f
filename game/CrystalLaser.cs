/*
 * Damages an object tagged Player that carries PlayerStats for as long as it stays inside this
 * trigger. It deals one hit on entry and another every tickRate seconds until the object leaves.
 */
using System.Collections;
using UnityEngine;

[RequireComponent(typeof(Collider2D))]
public class CrystalLaser : MonoBehaviour
{
    public float damage = 5f;
    public float tickRate = 0.5f; // Time between damage ticks

    private bool playerInside = false;
    private PlayerStats currentTarget;
    private Coroutine damageLoop;

    private void OnTriggerEnter2D(Collider2D other)
    {
        if (!other.CompareTag("Player")) return;

        if (other.TryGetComponent<PlayerStats>(out var player))
        {
            currentTarget = player;
            playerInside = true;

            // The guard keeps a single damage loop, so a second enter event while it runs only
            // refreshes the target.
            if (damageLoop == null)
                damageLoop = StartCoroutine(DamageOverTime());
        }
    }

    private void OnTriggerExit2D(Collider2D other)
    {
        if (!other.CompareTag("Player")) return;
        playerInside = false;
        currentTarget = null;

        if (damageLoop != null)
        {
            StopCoroutine(damageLoop);
            damageLoop = null;
        }
    }

    private IEnumerator DamageOverTime()
    {
        while (playerInside && currentTarget != null)
        {
            // The float damage is rounded on each tick, so 5.4 deals 5.
            currentTarget.TakeDamage(Mathf.RoundToInt(damage));
            yield return new WaitForSeconds(tickRate);
        }
        damageLoop = null;
    }
}
