/*
 * Launches an orb from a shrine to a destination, then makes it collectable after a delay. When
 * the player touches it, the orb follows the player. Once that player comes within 2 units of the
 * shrine, the orb flies back to the shrine, notifies its ObjectiveShrine and destroys itself. Init
 * must be called to start the sequence, and the collected, returning and canBeCollected flags gate
 * each phase.
 */
using System.Collections;
using UnityEngine;

public class ShrineOrb : MonoBehaviour
{
    [Header("Pickup Settings")]
    public float pickupDelay = 2f; 

    private Vector3 targetPos;
    private Transform shrine;
    private float launchSpeed;
    private bool collected = false;
    private Transform player;
    private OrbFollower follower;

    private bool returning = false;
    private bool canBeCollected = false;

    public void Init(Vector3 destination, Transform shrineRef, float speed)
    {
        targetPos = destination;
        shrine = shrineRef;
        launchSpeed = speed;

        StartCoroutine(LaunchRoutine());
    }

    private IEnumerator LaunchRoutine()
    {
        canBeCollected = false;

        // Move to target
        while (Vector3.Distance(transform.position, targetPos) > 0.1f)
        {
            // MoveTowards never overshoots, so the loop ends within 0.1 units; with a speed of
            // zero the orb never arrives and never becomes collectable.
            transform.position = Vector3.MoveTowards(transform.position, targetPos, launchSpeed * Time.deltaTime);
            yield return null;
        }

        // Wait on the zone floor
        yield return new WaitForSeconds(Mathf.Max(0.5f, pickupDelay - 1f));
        // Reached after waiting max(0.5, pickupDelay - 1) seconds: the default 2 gives 1 second,
        // and any delay of 1.5 or less gives 0.5.
        canBeCollected = true;

        Debug.Log($"Orb ready for pickup at {transform.position}");
    }

    private void OnTriggerEnter2D(Collider2D other)
    {
        // Ignores touches before the orb is ready and after pickup, so only one follower is ever
        // added.
        if (collected || !canBeCollected) return;

        if (other.CompareTag("Player"))
        {
            player = other.transform;
            collected = true;

            // Start following player
            follower = gameObject.AddComponent<OrbFollower>();
            follower.SetFollowTarget(player);

            Debug.Log("Orb collected!");
        }

        // Returned to shrine
        if (returning && shrine != null && other.transform == shrine)
        {
            shrine.GetComponent<ObjectiveShrine>()?.OnOrbReturned();
            Destroy(gameObject);
        }
    }

    private void Update()
    {
        // Auto-return if player is close to shrine
        if (collected && player != null && shrine != null && Vector3.Distance(player.position, shrine.position) <= 2f && !returning)
        {
            // The returning check stops a new coroutine from starting every frame while the player
            // stays near the shrine.
            StartCoroutine(ReturnToShrine());
        }
    }

    private IEnumerator ReturnToShrine()
    {
        // Set first so that Update starts no second return during the flight.
        returning = true;

        // Stop following
        if (follower)
            Destroy(follower);

        Debug.Log("Returning orb to shrine...");

        while (Vector3.Distance(transform.position, shrine.position) > 0.1f)
        {
            transform.position = Vector3.MoveTowards(transform.position, shrine.position, launchSpeed * Time.deltaTime);
            yield return null;
        }

        // Notify shrine and destroy
        shrine.GetComponent<ObjectiveShrine>()?.OnOrbReturned();
        Destroy(gameObject);
    }
}
