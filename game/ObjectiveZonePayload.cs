/*
 * Runs a two-phase objective. In the capture phase, captureProgress counts seconds while the
 * player is within captureRadius and drains at half rate while they are outside. Capture starts a
 * coroutine that, one second later, spawns the payload, gives it an escort ring and hides the
 * zone. In the escort phase, the payload is placed on the line from its spawn point to the
 * destination by a clamped 0–1 progress, which rises while the player stays near it and drains
 * otherwise. Arrival grants XP once. Each frame, the position change of this object, or of the
 * payload once it exists, drives the Animator.
 */
using System.Collections;
using UnityEngine;

public class ObjectiveZonePayload : MonoBehaviour, IObjectiveInfo
{
    [Header("Linked Components")]
    public Collider2D captureZone;
    public GameObject payloadPrefab;
    public Transform payloadSpawnPoint;
    public Transform payloadDestination;
    public LayerMask playerLayer;

    [Header("Capture Settings")]
    public float captureTime = 5f;
    public float captureRadius = 4f;

    [Header("Escort Settings")]
    public float escortSpeed = 2f;
    public float fallbackSpeed = 1f;
    public float escortRadius = 6f;
    public float arrivalThreshold = 1f;

    [Header("Visual Settings")]
    public float ringWidth = 0.1f;

    [Header("Capture Ring Colors")]
    public Color captureRingIdle = new Color(1f, 1f, 0f, 0.5f);      // yellow idle
    public Color captureRingProgress = new Color(0f, 1f, 0.5f, 0.7f); // green fill
    public Color captureRingComplete = new Color(0f, 0.8f, 1f, 0.6f); // teal complete

    [Header("Escort Ring Colors")]
    public Color escortRingColorInside = new Color(0f, 1f, 0.5f, 0.6f);  // safe
    public Color escortRingColorOutside = new Color(1f, 0.2f, 0.2f, 0.6f); // unsafe
    /// <summary>
    /// This is how many seconds the player may stay beyond escortRadius before the escort counts as
    /// lost; the timer restarts whenever the player comes back.
    /// </summary>
    private float escortLossDelay = 1f; // grace time before full stop


    private float captureProgress = 0f;
    private bool zoneCaptured = false;
    private bool payloadActive = false;
    private bool payloadSpawning = false;
    private bool objectiveComplete = false;

    private GameObject payloadInstance;
    private Transform player;
    /// <summary>
    /// Escort progress is a 0–1 fraction of the way from startPos to destPos, unlike
    /// captureProgress, which counts seconds.
    /// </summary>
    private float currentProgress;
    private Vector3 startPos, destPos;

    // Ring renderers
    private LineRenderer captureRing, escortRing;

    // Others
    private SpriteRenderer[] zoneSprites;
    private bool playerInsideEscort = false;
    private float escortLossTimer = 0f;
    
    //animation stuff
    private Animator animator;
    private SpriteRenderer spriteRenderer;
    private Vector3 lastPosition; // store last frame to compute movement


    void Start()
    {
        // With no destination assigned, the first object found whose lowercased name contains
        // either room name is used; the search order isn't defined, so with several matches the
        // pick can vary.
        if (payloadDestination == null)
        {
            foreach (var go in FindObjectsOfType<GameObject>())
            {
                string nameLower = go.name.ToLower();
                if (nameLower.Contains("spawnroom1") || nameLower.Contains("spawnroom2"))
                {
                    payloadDestination = go.transform;
                    break;
                }
            }
        }

        // This child trigger is sized to captureRadius, but capture is judged by distance; this
        // collider is only disabled when the zone hides.
        if (captureZone == null)
        {
            GameObject czObj = new GameObject("CaptureZone");
            czObj.transform.SetParent(transform);
            czObj.transform.localPosition = Vector3.zero;
            CircleCollider2D col = czObj.AddComponent<CircleCollider2D>();
            col.isTrigger = true;
            col.radius = captureRadius;
            captureZone = col;
        }

        // The sprites are collected before the payload exists, so hiding the zone later fades only
        // this object and its children.
        zoneSprites = GetComponentsInChildren<SpriteRenderer>();
        player = GameObject.FindGameObjectWithTag("Player")?.transform;

        // Capture zone ring
        captureRing = GetComponent<LineRenderer>();
        if (captureRing == null)
            captureRing = gameObject.AddComponent<LineRenderer>();

        captureRing.loop = true;
        captureRing.useWorldSpace = false;
        captureRing.widthMultiplier = ringWidth;
        captureRing.material = new Material(Shader.Find("Sprites/Default"));
        captureRing.startColor = captureRingIdle;
        captureRing.endColor = captureRingIdle;
        captureRing.positionCount = 64;
        DrawRing(captureRing, captureRadius);
        
        //animations
        animator = GetComponent<Animator>();
        spriteRenderer = GetComponent<SpriteRenderer>();
        // Starting from the current position keeps the first frame's movement at zero.
        lastPosition = transform.position;
    }

    void Update()
    {
        if (objectiveComplete)
            return;

        // During the one-second spawn delay neither branch moves anything, because payloadActive
        // is still false.
        if (!zoneCaptured)
            HandleZoneCapture();
        else if (payloadActive)
            HandlePayloadMovement();

        UpdateRings();
        // Once spawned, the movement is measured on the payload, whose animator it drives.
        Vector3 position = payloadInstance != null ? payloadInstance.transform.position : transform.position;
        Vector3 movement = position - lastPosition;
        UpdateAnimation(movement);
        lastPosition = position;

    }

    void HandleZoneCapture()
    {
        if (player == null)
            return;

        if (Vector2.Distance(player.position, transform.position) <= captureRadius)
        {
            captureProgress += Time.deltaTime;
            float pct = Mathf.Clamp01(captureProgress / captureTime);
            captureRing.startColor = Color.Lerp(captureRingIdle, captureRingProgress, pct);
            captureRing.endColor = captureRing.startColor;

            // The payloadSpawning check keeps the coroutine from starting twice, and zoneCaptured
            // stops this method from running again.
            if (captureProgress >= captureTime && !payloadSpawning)
            {
                zoneCaptured = true;
                payloadSpawning = true;
                StartCoroutine(SpawnPayloadDelayed());
                Debug.Log("✅ Zone captured! Escort phase starting...");
            }
        }
        else
        {
            // Example: with 3 s built up, 2 s outside leaves 2 s, since it drains at half the rate
            // it fills.
            captureProgress = Mathf.Max(0f, captureProgress - Time.deltaTime * 0.5f);
            captureRing.startColor = captureRingIdle;
            captureRing.endColor = captureRingIdle;
        }
    }

    IEnumerator SpawnPayloadDelayed()
    {
        yield return new WaitForSeconds(1f);

        if (payloadPrefab == null)
        {
            Debug.LogError("🚫 Payload prefab not assigned!");
            yield break;
        }

        // This second guard keeps a repeated run from creating another payload.
        if (payloadActive || payloadInstance != null)
        {
            Debug.LogWarning("⚠ Payload already active — skipping spawn.");
            yield break;
        }

        Vector3 spawnPos = (payloadSpawnPoint != null) ? payloadSpawnPoint.position : transform.position;

        // Spawn payload — prefab already has its own animator, preserved
        payloadInstance = Instantiate(payloadPrefab, spawnPos, Quaternion.identity);
        // Detaching keeps the payload's position independent of this object's transform.
        payloadInstance.transform.SetParent(null);
        // From here on, UpdateAnimation drives the payload's Animator and SpriteRenderer instead
        // of this object's.
        animator = payloadInstance.GetComponent<Animator>();
        spriteRenderer = payloadInstance.GetComponent<SpriteRenderer>();
        // Setting lastPosition to the spawn point keeps the first movement delta from spanning the
        // jump from this object to the payload.
        lastPosition = spawnPos;

        payloadActive = true;
        startPos = spawnPos;
        // Without a destination, the target falls back to 10 units above the spawn point.
        destPos = (payloadDestination != null) ? payloadDestination.position : spawnPos + Vector3.up * 10f;
        currentProgress = 0f;

        // Escort ring setup
        escortRing = payloadInstance.GetComponent<LineRenderer>();
        if (escortRing == null)
            escortRing = payloadInstance.AddComponent<LineRenderer>();

        escortRing.loop = true;
        escortRing.useWorldSpace = false;
        escortRing.widthMultiplier = ringWidth;
        escortRing.material = new Material(Shader.Find("Sprites/Default"));
        // The ring starts in the outside color because playerInsideEscort stays false until
        // HandlePayloadMovement first measures the distance.
        escortRing.startColor = escortRingColorOutside;
        escortRing.endColor = escortRingColorOutside;
        escortRing.positionCount = 64;
        DrawRing(escortRing, escortRadius);

        Debug.Log($"🚀 Payload spawned successfully at {spawnPos}");

        // Hide zone immediately
        HideZoneInstantly();
    }



    /// <summary>
    /// Disables the capture collider and sets the alpha of every collected sprite and of the
    /// capture ring to zero, keeping their RGB values.
    /// </summary>
    void HideZoneInstantly()
    {
        if (captureZone != null)
            captureZone.enabled = false;

        foreach (var sr in zoneSprites)
        {
            if (sr != null)
            {
                var col = sr.color;
                sr.color = new Color(col.r, col.g, col.b, 0f);
            }
        }

        if (captureRing != null)
        {
            captureRing.startColor = new Color(
                captureRing.startColor.r,
                captureRing.startColor.g,
                captureRing.startColor.b,
                0f
            );
            captureRing.endColor = captureRing.startColor;
        }
    }

    void HandlePayloadMovement()
{
    if (!payloadActive || payloadInstance == null || player == null)
        return;

    float distPlayerToPayload = Vector2.Distance(payloadInstance.transform.position, player.position);

    // 🔄 Update safe/unsafe zone
    if (distPlayerToPayload <= escortRadius)
    {
        // Player inside escort zone → fully safe
        playerInsideEscort = true;
        escortLossTimer = 0f; // reset loss timer
    }
    else
    {
        // Player is outside, start delay timer
        escortLossTimer += Time.deltaTime;

        // Example: stepping out for 0.8 s and coming back changes nothing, but after more than 1 s
        // outside, progress starts to drain.
        if (escortLossTimer > escortLossDelay)
        {
            // After the grace period expires, lose progress
            playerInsideEscort = false;
        }
    }

    float totalDist = Vector3.Distance(startPos, destPos);
    // A start and destination less than 0.1 units apart leave the payload where it is and skip the
    // arrival check.
    if (totalDist < 0.1f)
        return;

    // ⚙ Progress logic
    if (playerInsideEscort)
    {
        // Inside escort zone → progress normally
        currentProgress += (escortSpeed / totalDist) * Time.deltaTime;
    }
    else
    {
        // After the delay, progress slowly drains if player stays outside
        currentProgress -= (fallbackSpeed / totalDist) * Time.deltaTime * 0.5f;
    }

    // Clamp progress
    currentProgress = Mathf.Clamp01(currentProgress);

    // 🚚 Move payload along path
    var ptrans = payloadInstance.transform;
    ptrans.position = Vector3.Lerp(startPos, destPos, currentProgress);

    // 🎯 Check arrival
    if (Vector3.Distance(ptrans.position, destPos) <= arrivalThreshold)
        CompleteObjective();
}


    void UpdateRings()
    {
        if (escortRing && payloadActive)
        {
            escortRing.startColor = playerInsideEscort ? escortRingColorInside : escortRingColorOutside;
            escortRing.endColor = escortRing.startColor;
        }
    }

    void CompleteObjective()
{
    // The flag also makes Update return early, so no later frame moves the payload or changes its
    // animation.
    if (objectiveComplete)
        return;

    objectiveComplete = true;
    Debug.Log("🎯 Payload reached the destination! Objective complete.");
    AudioManager.Instance.PlayGlobalSFX(GlobalSound.CompleteObjective);

    FindObjectOfType<ObjectiveManager>()?.GrantObjectiveXP(ObjectiveNames.ZonePayload);

    StartCoroutine(CleanupObjective());
}

    IEnumerator CleanupObjective()
    {
        yield return new WaitForSeconds(0.5f);
    }

    void DrawRing(LineRenderer line, float radius)
    {
        int segments = line.positionCount;
        // The 64 points are spaced 2π/63 apart, so the last point lands on the first; local space
        // lets each ring follow the object it is attached to.
        float angleStep = 2 * Mathf.PI / (segments - 1);
        float angle = 0f;
        for (int i = 0; i < segments; i++)
        {
            float x = Mathf.Cos(angle) * radius;
            float y = Mathf.Sin(angle) * radius;
            line.SetPosition(i, new Vector3(x, y, 0));
            angle += angleStep;
        }
    }

    // 🎬 Handles flipping, idle, and movement animations for the payload
    private void UpdateAnimation(Vector3 movement)
    {
        // On the frame the objective completes, Update still reaches this call, so IsMoving is set
        // false then and keeps that value because later Updates return early.
        if (animator == null)
            return;

        // Movement threshold to avoid jitter drift
        const float movementEpsilon = 0.001f;
        // A completed payload has stopped, whatever its last step was.
        bool isMoving = !objectiveComplete && movement.magnitude > movementEpsilon;

        // Set IsMoving parameter
        animator.SetBool("IsMoving", isMoving);

        // No movement → idle direction (preserve last x,y)
        if (!isMoving)
            return;

        // Compute movement direction
        float moveX = movement.x;
        float moveY = movement.y;

        // Update blend tree floats
        animator.SetFloat("MoveX", moveX);
        animator.SetFloat("MoveY", moveY);

        // Flip sprite horizontally
        if (spriteRenderer != null)
        {
            // The sprite flips only when the horizontal share is above 5% of the step, so
            // near-vertical movement keeps the last facing.
            if (moveX > 0.05f * movement.magnitude)
                spriteRenderer.flipX = false;  // facing right
            else if (moveX < -0.05f * movement.magnitude)
                spriteRenderer.flipX = true;   // facing left
        }
    }

    public ObjectiveNames Name()
    {
        return ObjectiveNames.ZonePayload;
    }

    public string StatusText()
    {
        // This reports capture progress in seconds in both phases; escort progress isn't included.
        return $"Zone Payload: {captureProgress:F2}/{captureTime:F2} seconds";
    }

    public Transform Transform()
    {
        return transform;
    }
}
