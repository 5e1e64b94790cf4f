using UnityEngine;

/// Smooth seek + obstacle steering (2D). Attach to enemy root.
/// Requires Rigidbody2D and a 2D Collider (trigger OK).
[RequireComponent(typeof(Rigidbody2D), typeof(Collider2D))]
public class EnemyMovement : MonoBehaviour
{
    [Header("Targeting")]
    public Transform Target;
    public float stopRadius = 0.5f;

    [Header("Kinematics")]
    public float moveSpeed = 5f;           // desired cruise speed in world units/sec
    public float maxSteeringForce = 20f;   // caps accel for smooth turning
    public float lookAhead = 1.8f;         // how far ahead we "feel"
    public float sideAngleDeg = 35f;       // angle for left/right probes
    public float sideOffset = 0.6f;        // start probes slightly off-center
    public float avoidStrength = 1.1f;     // how strongly avoidance outweighs seek
    public float separationRadius = 0.9f;  // discourage bunching
    public float separationStrength = 0.8f;

    [Header("Obstacle Avoidance")]
    public LayerMask obstacleMask;         // walls, etc.
    public float bodyRadiusPadding = 0.05f;// small padding added to CircleCast radius

    [Header("Separation (Enemy-Enemy)")]
    public LayerMask enemyMask;            // layer your other enemies are on

    [Header("Stability")]
    public float stickyAvoidSeconds = 0.45f; // keep committed in same steer direction
    /// <summary>
    /// Below this speed the heading falls back to the target direction, because a near-zero
    /// velocity has no usable direction.
    /// </summary>
    public float minTurnSpeed = 0.05f;     // avoid zero-length divisions

    [Header("Visuals")]
    public SpriteRenderer sprite;
    /// <summary>True if the sprite graphic faces +X when flipX is false.</summary>
    [SerializeField] private bool facesRightByDefault = true;

    private Rigidbody2D rb;
    private int lastAvoidSign;     // -1 or +1, 0 none
    private float avoidLockUntil;  // time to hold lastAvoidSign

    // Collider "radius" used for casting (fallback if collider type doesn't support radius)
    private float bodyRadius = 0.25f;

    // ================================
    // Speed multiplier API
    // ================================
    private float _speedMultiplier = 1f;
    /// <summary>
    /// Scales seek, avoidance and separation together without changing moveSpeed. At 0 the desired
    /// velocity caps to zero and the enemy eases to a stop at the steering rate.
    /// </summary>
    public void SetSpeedMultiplier(float m) => _speedMultiplier = m;
    public float GetSpeedMultiplier() => _speedMultiplier;

    // -------------------------
    // Lifecycle
    // -------------------------
    void Awake()
    {
        rb = GetComponent<Rigidbody2D>();
        // Contacts cannot spin the body. Steering reads heading from velocity, not rotation.
        rb.freezeRotation = true;

        var col = GetComponent<Collider2D>();

        // Derive a conservative radius from the collider shape
        if (col is CircleCollider2D c2d)
        {
            // Takes the larger scale axis so non-uniform scaling never gives a cast smaller than
            // the widest side.
            bodyRadius = c2d.radius * Mathf.Max(transform.lossyScale.x, transform.lossyScale.y);
        }
        else if (col is CapsuleCollider2D cap)
        {
            // Averages width and height, then halves. For example, size (1, 2) at scale 1 gives
            // 0.75.
            bodyRadius = (cap.size.x + cap.size.y) * 0.25f * Mathf.Max(transform.lossyScale.x, transform.lossyScale.y);
        }
        else if (col is BoxCollider2D box)
        {
            // Half the longer side. For example, a 1 x 2 box at scale 1 gives 1.0.
            bodyRadius = 0.5f * Mathf.Max(box.size.x, box.size.y) * Mathf.Max(transform.lossyScale.x, transform.lossyScale.y);
        }
    }

    void Start()
    {
        // Only fills Target when it was not set in the Inspector. Without a GameManager player it
        // stays null and FixedUpdate does nothing.
        if (!Target && GameManager.Instance && GameManager.Instance.Player)
            Target = GameManager.Instance.Player.transform;

        if (!sprite)
            sprite = GetComponentInChildren<SpriteRenderer>();
    }

    void FixedUpdate()
    {
        if (!Target) return;

        // Apply multiplier here so speed can be scaled without touching moveSpeed
        float effectiveSpeed = moveSpeed * _speedMultiplier;

        Vector2 pos = rb.position;
        Vector2 toTarget = (Vector2)Target.position - pos;
        float dist = toTarget.magnitude;

        // Stop when close
        if (dist <= stopRadius)
        {
            rb.linearVelocity = Vector2.zero;
            return;
        }

        // Current heading (if moving)
        Vector2 currentHeading = (rb.linearVelocity.magnitude > minTurnSpeed)
            ? rb.linearVelocity.normalized
            : toTarget.normalized;

        // 1) Seek direction
        Vector2 seek = toTarget.normalized * effectiveSpeed;

        // 2) Obstacle avoidance (ahead + angled probes, with sticky side choice)
        Vector2 avoid = ComputeAvoidance(pos, currentHeading);

        // 3) Enemy-enemy separation (keeps formation loose so they don't clump)
        Vector2 separation = ComputeSeparation(pos);

        // Combine: seek + avoid + separation
        Vector2 desired = seek
                        + avoid * (effectiveSpeed * 0.7f)
                        + separation * (effectiveSpeed * 0.5f);

        // Cap desired speed
        if (desired.sqrMagnitude > effectiveSpeed * effectiveSpeed)
            desired = desired.normalized * effectiveSpeed;

        // Steering acceleration (smooth turning)
        // Limits the velocity change per physics step to maxSteeringForce * dt. For example, 20 *
        // 0.02 s = 0.4 units/sec per step.
        Vector2 steer = Vector2.MoveTowards(rb.linearVelocity, desired, maxSteeringForce * Time.fixedDeltaTime);

        // Writes velocity directly, so any other force on the body is overwritten each step.
        rb.linearVelocity = steer;

        // Visuals
        if (sprite && Target)
        {
            float faceSign = Target.position.x - transform.position.x;
            // The dead zone stops the sprite flipping back and forth when the target is almost
            // straight above or below.
            if (Mathf.Abs(faceSign) > 0.01f)
            {
                sprite.flipX = facesRightByDefault
                    ? faceSign < 0f   // target to the LEFT
                    : faceSign > 0f;  // target to the RIGHT
            }
        }
    }

    // -------------------------
    // Obstacle avoidance
    // -------------------------
    private Vector2 ComputeAvoidance(Vector2 origin, Vector2 forward)
    {
        // Every probe sweeps the padded body width, so a gap narrower than the body counts as
        // blocked.
        float castR = bodyRadius + bodyRadiusPadding;

        // 1) direct ahead
        bool blockedAhead = Physics2D.CircleCast(origin, castR, forward, lookAhead, obstacleMask);

        // 2) angled probes (left & right)
        Vector2 left = Rotate(forward, +sideAngleDeg).normalized;
        Vector2 right = Rotate(forward, -sideAngleDeg).normalized;

        // side probes start slightly off-center
        Vector2 leftOrigin = origin + Perp(forward) * (sideOffset * 0.6f);
        Vector2 rightOrigin = origin - Perp(forward) * (sideOffset * 0.6f);

        RaycastHit2D hitAhead = Physics2D.CircleCast(origin, castR, forward, lookAhead, obstacleMask);
        RaycastHit2D hitLeft = Physics2D.CircleCast(leftOrigin, castR, left, lookAhead * 0.9f, obstacleMask);
        RaycastHit2D hitRight = Physics2D.CircleCast(rightOrigin, castR, right, lookAhead * 0.9f, obstacleMask);

        // The side sign only changes while the lock is off and something is directly ahead. A
        // committed side keeps steering until avoidLockUntil, even after the path clears.
        int avoidSign = 0;

        // Keep committed within a sticky window
        if (Time.time < avoidLockUntil && lastAvoidSign != 0)
        {
            avoidSign = lastAvoidSign;
        }
        else
        {
            // Decide by which side offers more clearance (further hit = less obstruction)
            float leftClear = hitLeft ? hitLeft.distance : lookAhead * 0.9f + 1f;
            float rightClear = hitRight ? hitRight.distance : lookAhead * 0.9f + 1f;

            if (blockedAhead)
            {
                // Clearances within 0.05 count as a tie. The tie goes to the side the body is
                // already sliding toward, which keeps the choice stable.
                if (Mathf.Abs(leftClear - rightClear) < 0.05f)
                {
                    // Tie-breaker: based on the side we are currently drifting toward
                    avoidSign = Vector2.Dot(rb.linearVelocity, Perp(forward)) >= 0 ? -1 : +1;
                }
                else
                {
                    avoidSign = (leftClear > rightClear) ? -1 : +1; // choose by clearance
                }

                lastAvoidSign = avoidSign;
                avoidLockUntil = Time.time + stickyAvoidSeconds;
            }
        }

        // Avoidance is off only when nothing is ahead and no side is committed.
        if (!blockedAhead && avoidSign == 0)
            return Vector2.zero;

        // Compute avoidance direction
        Vector2 dir;
        if (blockedAhead && hitAhead)
        {
            // The perpendicular of the hit normal runs along the wall. It is flipped so it never
            // points back against the current heading.
            dir = Perp(hitAhead.normal);                 // hugging along the surface (wall slide)
            if (Vector2.Dot(dir, forward) < 0) dir = -dir; // keep forward momentum
        }
        else
        {
            // Angled probes: use the committed side
            dir = (-avoidSign) * Perp(forward);
            if (Vector2.Dot(dir, forward) < 0) dir = -dir;
        }

        // Closer hits are more urgent. For example, a hit at 0.9 with lookAhead 1.8 gives 0.5.
        // With no hit ahead the urgency is 0.8.
        float urgency = hitAhead ? (1f - Mathf.Clamp01(hitAhead.distance / lookAhead)) : 0.8f;
        // The floor of 0.5 keeps avoidance at least half the cruise speed. FixedUpdate scales this
        // again by effectiveSpeed * 0.7, so at speed 5 and urgency 0.5 it adds 8.75 against a seek
        // of 5 before the cap.
        return _speedMultiplier * Mathf.Max(0.5f, urgency) * moveSpeed * dir.normalized;
    }

    // -------------------------
    // Enemy-enemy separation
    // -------------------------
    private Vector2 ComputeSeparation(Vector2 pos)
    {
        var hits = Physics2D.OverlapCircleAll(pos, separationRadius, enemyMask);
        if (hits == null || hits.Length == 0) return Vector2.zero;

        Vector2 sep = Vector2.zero;
        int count = 0;

        foreach (var h in hits)
        {
            if (!h) continue;
            // The body's own collider may sit on enemyMask, so it is skipped.
            if (h.attachedRigidbody == rb) continue; // ignore self

            // d / dist² has length 1 / dist. For example, a neighbour 0.5 away pushes with 2, and
            // one 0.9 away with about 1.1.
            Vector2 d = pos - (Vector2)h.transform.position;
            float dist = d.magnitude;
            // Coincident positions have no direction, and they would divide by zero below.
            if (dist < 0.001f) continue;

            // push away inversely by distance (stronger when very close)
            sep += d / (dist * dist);
            count++;
        }

        // Averaging keeps the push from growing with crowd size. It is then scaled to speed like
        // the other terms.
        if (count == 0) return Vector2.zero;
        // average & scale into a steering factor
        return sep / count * _speedMultiplier * moveSpeed;
    }

    // -------------------------
    // Math helpers
    // -------------------------
    private static Vector2 Perp(Vector2 v) => new Vector2(-v.y, v.x);

    private static Vector2 Rotate(Vector2 v, float degrees)
    {
        float rad = degrees * Mathf.Deg2Rad;
        float cos = Mathf.Cos(rad), sin = Mathf.Sin(rad);
        return new Vector2(v.x * cos - v.y * sin, v.x * sin + v.y * cos);
    }

    private void OnDrawGizmosSelected()
    {
        // Gizmos are drawn only in Play mode.
        if (!Application.isPlaying) return;
        Gizmos.color = Color.cyan;
        Gizmos.DrawWireSphere(transform.position, stopRadius);
        Gizmos.color = Color.yellow;
        Gizmos.DrawWireSphere(transform.position, separationRadius);
    }
}
