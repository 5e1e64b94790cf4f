/*
 * Tracks how long the player has stood inside this trigger and completes the objective once that
 * time reaches a randomly chosen whole-second target. Progress is kept on exit. After decayDelay
 * seconds outside, it drains at decayRate per second down to zero, so short trips out cost
 * nothing.
 */
using UnityEngine;

public class ObjectiveZone : MonoBehaviour, IObjectiveInfo
{
    [Header("Objective Settings")]
    [Tooltip("Minimum whole seconds the player must stay inside to complete the objective.")]
    public int minRequiredTime = 8;
    [Tooltip("Maximum whole seconds the player must stay inside to complete the objective.")]
    public int maxRequiredTime = 15;
    
    [HideInInspector]
    public int requiredTime; // whole seconds required

    [Header("Decay Settings")]
    [Tooltip("Seconds before decay begins after leaving the zone.")]
    public float decayDelay = 5f;
    [Tooltip("Speed at which capture progress decays per second once decay begins.")]
    public float decayRate = 1f;

    float timeInside = 0f;
    bool objectiveCompleted = false;
    bool playerInside = false;
    float timeSinceExit = 0f;

    void Start()
    {
        // The int Random.Range excludes its maximum, so the +1 makes 8 to 15 inclusive with the
        // defaults.
        requiredTime = Random.Range(minRequiredTime, maxRequiredTime + 1);
        Debug.Log($"ObjectiveZone initialized: player must stay inside for {requiredTime} seconds.");
    }
    
    void Update()
    {
        if (objectiveCompleted)
            return;

        if (playerInside)
        {
            timeSinceExit = 0f; // reset exit timer
            timeInside += Time.deltaTime;
            if (timeInside >= requiredTime)
            {
                CompleteObjective();
            }
        }
        else
        {
            timeSinceExit += Time.deltaTime;

            // Example: 6 s of progress, then 8 s outside with the defaults. Decay runs only for
            // the last 3 s at 1 per second, leaving 3 s.
            if (timeSinceExit > decayDelay && timeInside > 0f)
            {
                timeInside -= decayRate * Time.deltaTime;
                if (timeInside < 0f)
                    timeInside = 0f;
            }
        }
    }

    private void OnTriggerEnter2D(Collider2D collision)
    {
        // Trigger events are ignored once complete, and CompleteObjective clears playerInside, so
        // Update's early return freezes progress.
        if (objectiveCompleted)
            return;

        if (collision.CompareTag("Player"))
        {
            playerInside = true;
            Debug.Log("Player entered objective zone.");
        }
    }

    private void OnTriggerExit2D(Collider2D collision)
    {
        if (objectiveCompleted)
            return;

        if (collision.CompareTag("Player"))
        {
            playerInside = false;
            Debug.Log($"Player left objective zone. Progress saved: {timeInside:F1}s (decay in {decayDelay}s)");
        }
    }

    void CompleteObjective()
    {
        objectiveCompleted = true;
        playerInside = false;
        GameManager.Instance.ObjectiveManager.GrantObjectiveXP(ObjectiveNames.Zone);
        AudioManager.Instance.PlayGlobalSFX(GlobalSound.CompleteObjective);
        Debug.Log($"✅ Objective Complete! Player stayed inside for {requiredTime} seconds.");
    }

    public ObjectiveNames Name() => ObjectiveNames.Zone;
    
    /// <summary>
    /// Progress shows one decimal, so 4.26 out of 10 reads 4.3/10.
    /// </summary>
    public string StatusText() => $"Zone Progress: {timeInside:F1}/{requiredTime} seconds";

    public Transform Transform() => transform;
}
