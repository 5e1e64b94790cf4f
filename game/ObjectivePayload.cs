/*
 * Moves a payload through a list of waypoints along paths from a sibling pathfinder component, and
 * it advances only on frames when the player is within escort range. Update adds up travel time
 * and escort time, drives the animator from each frame's actual displacement and checks arrival at
 * the final waypoint. MoveAlongPath steps through the path points and asks for a new path when the
 * next point overlaps an obstacle or a waypoint is reached. Completion is latched, so XP and the
 * sound fire once.
 */
using UnityEngine;
using System.Collections.Generic;

[RequireComponent(typeof(Collider2D))]
[RequireComponent(typeof(PayloadPathfinder))]
public class ObjectivePayload : MonoBehaviour, IObjectiveInfo
{
  [Header("Payload Settings")]
  public Transform[] waypoints;        // A → B (patrol or destination)
  public float moveSpeed = 2f;
  public float escortRadius = 4f;      // Player must stay within this distance
  public float stopDistance = 0.1f;    // How close to waypoint before moving on
  public LayerMask obstacleMask;       // Layers considered "walls"

  [Header("Objective State")]
  public bool objectiveCompleted;
  /// <summary>
  /// Index into waypoints; it passes the last index only when the final path ends, which triggers
  /// completion.
  /// </summary>
  private int currentWaypoint = 0;

  private Transform player;
  private Collider2D payloadCollider;
  private PayloadPathfinder pathfinder;
  private List<Vector3> path = new();
  /// <summary>
  /// Index of the next point in path; ComputeNewPath resets it to 0 for each new path.
  /// </summary>
  private int pathIndex = 0;
  private float totalEscortTime = 0f;
  private float totalTravelTime = 0f;

  private Animator animator;
  private SpriteRenderer spriteRenderer;
  /// <summary>
  /// Keeps the previous frame's position so the animation follows real movement rather than
  /// intended movement.
  /// </summary>
  private Vector3 lastPosition;

  void Start()
  {
    player = GameManager.Instance.Player.transform;
    payloadCollider = GetComponent<Collider2D>();
    pathfinder = GetComponent<PayloadPathfinder>();
    animator = GetComponent<Animator>();
    spriteRenderer = GetComponent<SpriteRenderer>();
    // As a trigger, the collider reports overlaps without a physical collision response.
    payloadCollider.isTrigger = true;
    lastPosition = transform.position;
    // Initialize path to the first waypoint
    if (waypoints != null && waypoints.Length > 0)
    {
      ComputeNewPath(waypoints[currentWaypoint].position);
    }
  }

  void Update()
  {
    if (objectiveCompleted || waypoints == null || waypoints.Length == 0)
      return;

    float dt = Time.deltaTime;
    totalTravelTime += dt;

    // Check player proximity to escort
    float distToPlayer = Vector3.Distance(player.position, transform.position);
    // The check is inclusive; when the player is out of range the payload holds still while
    // totalTravelTime keeps growing.
    bool playerNearby = distToPlayer <= escortRadius;

    // Count time escort is successful
    if (playerNearby)
    {
      totalEscortTime += dt;
      MoveAlongPath(dt);
    }

    // Handle animation based on actual movement
    Vector3 movement = transform.position - lastPosition;
    UpdateAnimation(movement);
    lastPosition = transform.position;

    // If the payload arrives at final waypoint
    if (AtDestination())
    {
      // If escort requirement met
      if ((totalEscortTime / totalTravelTime) >= 0.8f)
        CompleteObjective();
    }
  }

  private void MoveAlongPath(float dt)
  {
    if (path == null || path.Count == 0 || pathIndex >= path.Count)
      return;

    Vector3 target = path[pathIndex];

    // Check for walls or unexpected obstacles at the next path point
    if (Physics2D.OverlapCircle(target, 0.3f, obstacleMask))
    {
      Debug.Log("🔄 Payload path blocked — recalculating...");
      // Plans again from the current position to the same waypoint, and returning skips movement
      // for this frame.
      ComputeNewPath(waypoints[currentWaypoint].position);
      return;
    }

    // Move smoothly along path
    transform.position = Vector3.MoveTowards(transform.position, target, moveSpeed * dt);

    // MoveTowards never overshoots, and stopDistance lets the payload advance once it is close
    // enough.
    if (Vector3.Distance(transform.position, target) <= stopDistance)
    {
      pathIndex++;

      // End of current path → load next waypoint
      if (pathIndex >= path.Count)
      {
        currentWaypoint++;

        if (currentWaypoint < waypoints.Length)
        {
          ComputeNewPath(waypoints[currentWaypoint].position);
        }
        else
        {
          CompleteObjective();
        }
      }
    }
  }

  private void ComputeNewPath(Vector3 destination)
  {
    if (pathfinder == null)
    {
      Debug.LogError("ObjectivePayload: Pathfinder missing!");
      return;
    }

    // Replaces the whole path, so progress restarts at the first point of the new segment.
    path = pathfinder.FindPath(transform.position, destination);
    pathIndex = 0;

    if (path == null || path.Count == 0)
    {
      Debug.LogWarning("⚠️ Payload: No path found to next waypoint.");
    }
  }

  /// <summary>
  /// Update completes only when the escort ratio is at least 0.8 here; for example, 10 s of travel
  /// with 8 s nearby gives exactly 0.8 and passes.
  /// </summary>
  private bool AtDestination()
  {
    if (waypoints.Length == 0)
      return false;

    Vector3 final = waypoints[waypoints.Length - 1].position;
    return Vector3.Distance(transform.position, final) <= stopDistance;
  }

  private void CompleteObjective()
  {
    // Guards against granting XP twice, since both Update and MoveAlongPath can call this.
    if (objectiveCompleted)
      return;

    objectiveCompleted = true;

    // animation back to non-moving
    if (animator != null)
      animator.SetBool("IsMoving", false);

    // Grant XP
    GameManager.Instance.ObjectiveManager.GrantObjectiveXP(ObjectiveNames.Payload);
    AudioManager.Instance.PlayGlobalSFX(GlobalSound.CompleteObjective);
        
    Debug.Log("Payload objective completed! Escorted successfully to destination.");
  }

  private void UpdateAnimation(Vector3 movement)
  {
    if (animator == null)
      return;

    // Ignores tiny drift below 0.001 units per frame.
    bool isMoving = movement.magnitude > 0.001f;
    animator.SetBool("IsMoving", isMoving);

    if (!isMoving)
      return;

    float x = movement.x;
    float y = movement.y;

    animator.SetFloat("MoveX", x);
    animator.SetFloat("MoveY", y);
    if (spriteRenderer != null)
    {
      // Needs x beyond 5% of the step length; a near-vertical step such as (0.01, 1) keeps the
      // previous facing.
      if (x > 0.05f * movement.magnitude)
      {
        spriteRenderer.flipX = false;  // face right
        return;
      }
      else if (x < -0.05f * movement.magnitude)
      {
        spriteRenderer.flipX = true;   // face left
        return;
      }
    }
  }

 public ObjectiveNames Name() {
   return ObjectiveNames.Payload;
  }

  public string StatusText()
  {
    if (path == null || path.Count == 0)
      return $"Payload Progress: {0f:F2}/1";

    // Progress covers only the current segment; for example, 3 of 12 points gives 0.25, and it
    // resets at each waypoint.
    return $"Payload Progress: {Mathf.Min(1, (float) pathIndex / path.Count):F2}/1";
  }

  public Transform Transform() {
    return transform;
  }
}
