/*
 * Moves a payload toward its target only while the cached player stands within escortRadius of it.
 * Once the payload gets within stopDistance of the target, the payload objective is completed a
 * single time: it grants XP and plays a global sound.
 */
using UnityEngine;

[RequireComponent(typeof(Collider2D))]
public class ZonePayloadMover : MonoBehaviour
{
    [Header("Movement Settings")]
    public Transform target;
    public float moveSpeed = 2f;
    public float stopDistance = 0.1f;
    public float escortRadius = 6f; // player must be close to move payload

    [Header("State")]
    public bool objectiveCompleted = false;

    private Transform player;
    private bool moving = false;

    private void Start()
    {
        player = GameManager.Instance.Player.transform; // cache player
        GetComponent<Collider2D>().isTrigger = true;
    }

    private void Update()
    {
        // After completion, or without a target, the payload stays where it is.
        if (objectiveCompleted || target == null) return;

        // Only move if player is escorting
        if (Vector3.Distance(player.position, transform.position) <= escortRadius)
            moving = true;
        else
            moving = false;

        // With the default radius of 6, a player 6.5 units away leaves the payload standing still.
        if (moving)
            MoveTowardTarget();

        // Check if reached center
        if (Vector3.Distance(transform.position, target.position) <= stopDistance)
            CompleteObjective();
    }

    private void MoveTowardTarget()
    {
        // At the default speed of 2 and 60 frames per second, each step is about 0.033 units.
        transform.position = Vector3.MoveTowards(transform.position, target.position, moveSpeed * Time.deltaTime);
    }

    private void CompleteObjective()
    {
        // Guard so the XP and sound are granted only once.
        if (objectiveCompleted) return;
        objectiveCompleted = true;
        GameManager.Instance.ObjectiveManager.GrantObjectiveXP(ObjectiveNames.Payload);

        Debug.Log("🏁 ZonePayloadMover: Payload reached center room!");
        AudioManager.Instance.PlayGlobalSFX(GlobalSound.CompleteObjective);
    }
}
