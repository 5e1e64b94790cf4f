/*
 * Runs a hold-the-zone objective. Once the player comes within activationRadius, a timer counts up
 * on each frame that the player stays inside and no enemy-layer collider overlaps the circle.
 * Reaching a random whole-second duration, picked per instance, grants XP once. An enemy inside
 * resets the timer to zero, turns the ring red and loops a failure sound, while leaving the zone
 * pauses the timer and stops the sound. Start must run before Update, since it sets up the sound,
 * the duration and the ring whose color shows progress.
 */
using UnityEngine;

[RequireComponent(typeof(Collider2D))]
public class ObjectiveDefense : MonoBehaviour, IObjectiveInfo
{
    [Header("Defense Settings")]
    [Tooltip("Minimum whole seconds required to defend the zone.")]
    public int minDefenseDuration = 5;

    [Tooltip("Maximum whole seconds required to defend the zone.")]
    public int maxDefenseDuration = 12;

    [HideInInspector]
    public int defenseDuration;          // actual randomized time per activation
    public float activationRadius = 6f;
    public LayerMask enemyLayer;
    [Header("Player Tracking")]
    public LayerMask playerLayer; // 🧭 Assign in inspector (same layer as Player)
    private Transform player;
    private bool isActive;
    private bool objectiveComplete;
    private float defenseTimer;
    private bool playerInside;

    // Visuals
    private LineRenderer ringRenderer;
    public Color ringColor = new Color(0f, 1f, 1f, 0.4f);
    public Color ringProgressColor = new Color(0f, 1f, 0.5f, 0.7f);

    // Audio
    private AudioManager.SFXInstance failureSFX;

    void Start()
    {
        player = GameObject.FindGameObjectWithTag("Player")?.transform;
        // Reuse one SFX instance — no reset, no restart
        failureSFX = AudioManager.Instance.SFXInstanceFromGlobal(GlobalSound.DefenseFailure);

        // 🎲 Randomly pick a whole-second duration at startup
        defenseDuration = Random.Range(minDefenseDuration, maxDefenseDuration + 1);
        Debug.Log($"ObjectiveDefense initialized: must defend for {defenseDuration} seconds.");

        // Collider setup
        CircleCollider2D col = GetComponent<CircleCollider2D>();
        col.isTrigger = true;
        col.radius = activationRadius;

        // Draw visual ring
        ringRenderer = gameObject.AddComponent<LineRenderer>();
        ringRenderer.useWorldSpace = false;
        ringRenderer.loop = true;
        ringRenderer.widthMultiplier = 0.1f;
        ringRenderer.material = new Material(Shader.Find("Sprites/Default"));
        ringRenderer.startColor = ringColor;
        ringRenderer.endColor = ringColor;
        ringRenderer.positionCount = 64;
        DrawRing();
    }

    void Update()
    {
        // Once the objective is complete, or if no Player-tagged object was found in Start,
        // nothing further happens.
        if (objectiveComplete || player == null)
            return;

        float dist = Vector2.Distance(player.position, transform.position);

        // Activation check
        if (!isActive && dist <= activationRadius)
        {
            isActive = true;
            playerInside = true;
            Debug.Log("🛡️ Defense objective activated! Keep enemies out and stay inside!");
        }

        if (isActive)
        {
            // After activation isActive stays true, and leaving only clears playerInside, so the
            // timer keeps its value and resumes when the player returns.
            playerInside = dist <= activationRadius;
            HandleDefenseLogic();
        }
    }

    void HandleDefenseLogic()
    {
        // If player is no longer inside the activation radius, stop gameplay and hide alert
        if (!playerInside)
        {
            if (failureSFX.IsPlaying) failureSFX.Stop();
            return;
        }

        // Player is still inside…
        Collider2D[] enemies = Physics2D.OverlapCircleAll(transform.position, activationRadius, enemyLayer);
        bool enemiesInside = enemies.Length > 0;

        if (enemiesInside)
        {
            // Reset progress and keep alert playing continuously
            defenseTimer = 0f;
            ringRenderer.startColor = Color.red;
            ringRenderer.endColor   = Color.red;
            Debug.Log("⚠️ Enemy inside zone! Timer reset.");

            if (!failureSFX.IsPlaying)
                failureSFX.PlaySFX(loop: true);
        }
        else
        {
            // Player inside & no enemies — progress ticks
            defenseTimer += Time.deltaTime;
            // Example: with a duration of 8 and a timer of 4, pct is 0.5, a ring color halfway
            // between ringColor and ringProgressColor; a red ring left by an enemy returns to this
            // blend as soon as the zone is clear.
            float pct = Mathf.Clamp01(defenseTimer / defenseDuration);
            ringRenderer.startColor = Color.Lerp(ringColor, ringProgressColor, pct);
            ringRenderer.endColor   = Color.Lerp(ringColor, ringProgressColor, pct);

            if (failureSFX.IsPlaying)
                failureSFX.Stop();

            if (defenseTimer >= defenseDuration)
                CompleteObjective();
        }
    }

    void CompleteObjective()
    {
        if (failureSFX.IsPlaying) failureSFX.Stop();
        // Setting this flag makes Update return early, so XP and the completion sound happen only
        // once.
        objectiveComplete = true;
        Debug.Log($"🏆 Defense objective complete! Area held successfully for {defenseDuration} seconds.");
        FindObjectOfType<ObjectiveManager>()?.GrantObjectiveXP(ObjectiveNames.Defend);
        AudioManager.Instance.PlayGlobalSFX(GlobalSound.CompleteObjective);
    }

    void DrawRing()
    {
        int segments = ringRenderer.positionCount;
        // Dividing by segments - 1 spaces the 64 points 2π/63 apart, so the last point lands on
        // the first; the points are local, so the ring moves with the object.
        float angleStep = 2 * Mathf.PI / (segments - 1);

        float angle = 0f;
        for (int i = 0; i < segments; i++)
        {
            float x = Mathf.Cos(angle) * activationRadius;
            float y = Mathf.Sin(angle) * activationRadius;
            ringRenderer.SetPosition(i, new Vector3(x, y, 0));
            angle += angleStep;
        }
    }
    
    public ObjectiveNames Name()
    {
        return ObjectiveNames.Defend;
    }

    public string StatusText()
    {
        // defenseDuration is an int, so F2 shows it as, for example, 8.00.
        return $"Defend: {defenseTimer:F2}/{defenseDuration:F2} seconds";
    }

    public Transform Transform()
    {
        return transform;
    }

}
