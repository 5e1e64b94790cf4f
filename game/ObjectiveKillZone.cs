// ObjectiveKillZone.cs
using System.Collections.Generic;
using UnityEngine;

[RequireComponent(typeof(Collider2D))]
public class ObjectiveKillZone : MonoBehaviour, IObjectiveInfo
{
    [Header("Kill Objective Settings")]
    [Tooltip("Minimum enemies to kill to complete the objective.")]
    public int minKills = 3;
    [Tooltip("Maximum enemies to kill to complete the objective.")]
    public int maxKills = 8;

    /// <summary>
    /// Set in Start, so it reads 0 until then.
    /// </summary>
    [HideInInspector] public int requiredKills = 0;

    [Header("Zone Ring Visual")]
    [Tooltip("Number of line segments in the circular ring.")]
    public int ringSegments = 64;
    [Tooltip("Width of the circular ring line.")]
    public float ringLineWidth = 0.05f;
    [Tooltip("Color of the ring line.")]
    public Color ringColor = new Color(1f, 1f, 1f, 0.4f);

    /// <summary>
    /// Enemies currently inside the trigger: added on enter, removed on exit or when their death is
    /// handled.
    /// </summary>
    private readonly HashSet<EnemyHealth> trackedEnemies = new HashSet<EnemyHealth>();
    private int currentKills = 0;
    private bool objectiveCompleted = false;

    private Collider2D zoneCollider;
    private LineRenderer ringRenderer;

    [SerializeField] private ParticleSystem killParticle;
    void Awake()
    {

        if (!killParticle)
        {
            Debug.LogError("missing killParticle!!!");
        }

        zoneCollider = GetComponent<Collider2D>();
        if (zoneCollider == null)
        {
            Debug.LogError("ObjectiveKillZone: Missing Collider2D!");
            return;
        }
        // As a trigger the zone lets enemies pass through while still reporting enter and exit.
        zoneCollider.isTrigger = true;
    }

    void Start()
    {
        // Unity's integer Random.Range excludes its upper bound, hence the +1; the defaults 3 and
        // 8 give 3 to 8 kills.
        requiredKills = Random.Range(minKills, maxKills + 1);
        Debug.Log($"ObjectiveKillZone initialized: must kill {requiredKills} enemies.");

        CreateRingVisual();
    }

    void OnEnable()
    {
        // The event is static, so OnDisable removes the handler to stop a disabled or destroyed
        // zone from counting kills.
        EnemyHealth.OnAnyEnemyDied += OnEnemyDied;
    }

    void OnDisable()
    {
        EnemyHealth.OnAnyEnemyDied -= OnEnemyDied;
    }

    void CreateRingVisual()
    {
        GameObject ringObj = new GameObject("ZoneRing");
        ringObj.transform.SetParent(this.transform);
        ringObj.transform.localPosition = Vector3.zero;
        ringObj.transform.localRotation = Quaternion.identity;

        ringRenderer = ringObj.AddComponent<LineRenderer>();
        ringRenderer.useWorldSpace = false;
        ringRenderer.loop = true;
        ringRenderer.startWidth = ringLineWidth;
        ringRenderer.endWidth = ringLineWidth;
        ringRenderer.material = new Material(Shader.Find("Sprites/Default"));
        ringRenderer.startColor = ringColor;
        ringRenderer.endColor = ringColor;

        // Circles use their own radius and boxes half their longer side, so a 4 × 2 box gets
        // radius 2.
        float radius = 1f;
        // The ring is a child drawn in local space, so it already takes the zone's scale; any
        // other collider shape gets a ring of radius 1.
        if (zoneCollider is CircleCollider2D circle)
            radius = circle.radius;
        else if (zoneCollider is BoxCollider2D box)
            radius = Mathf.Max(box.size.x, box.size.y) * 0.5f;

        DrawCircle(radius, ringSegments);
    }

    void DrawCircle(float radius, int segments)
    {
        if (ringRenderer == null) return;

        // One extra point repeats the start at angle 2π; with 64 segments that is 65 points about
        // 0.098 radians apart.
        ringRenderer.positionCount = segments + 1;
        float angleStep = (2f * Mathf.PI) / segments;

        for (int i = 0; i <= segments; i++)
        {
            float angle = i * angleStep;
            float x = Mathf.Cos(angle) * radius;
            float y = Mathf.Sin(angle) * radius;
            ringRenderer.SetPosition(i, new Vector3(x, y, 0f));
        }
    }

    void OnTriggerEnter2D(Collider2D other)
    {
        if (other.TryGetComponent(out EnemyHealth enemy))
            trackedEnemies.Add(enemy);
    }

    void OnTriggerExit2D(Collider2D other)
    {
        if (other.TryGetComponent(out EnemyHealth enemy))
            trackedEnemies.Remove(enemy);
    }

    void OnEnemyDied(EnemyHealth deadEnemy)
    {
        if (objectiveCompleted || deadEnemy == null) return;

        bool wasTracked = trackedEnemies.Contains(deadEnemy);
        // A death counts if the enemy was tracked or its position lies inside the collider at that
        // moment, so a kill still registers when no enter event was recorded.
        bool isInsideZone = zoneCollider != null && zoneCollider.OverlapPoint(deadEnemy.transform.position);

        // Dropped from the set whether or not the death counts, so dead enemies are not kept.
        trackedEnemies.Remove(deadEnemy);

        if (wasTracked || isInsideZone)
        {
            currentKills++;
            killParticle.Play();
            Debug.Log($"☠️ Enemy killed in zone ({currentKills}/{requiredKills})");

            // With 5 required, the fifth counted kill grants the KillEnemies objective XP and
            // plays the completion sound; later deaths are ignored.
            if (currentKills >= requiredKills)
                CompleteObjective();
        }
    }

    void CompleteObjective()
    {
        // Keeps the XP grant and sound to a single time even if this is called again.
        if (objectiveCompleted)
            return;

        objectiveCompleted = true;
        Debug.Log($"Kill objective complete! Player killed {requiredKills} enemies in the zone.");

        GameManager.Instance.ObjectiveManager.GrantObjectiveXP(ObjectiveNames.KillEnemies);

        AudioManager.Instance.PlayGlobalSFX(GlobalSound.CompleteObjective);

    }

    public ObjectiveNames Name()
    {
        return ObjectiveNames.KillEnemies;
    }

    public string StatusText()
    {
        // Reads the live counters, for example 2/5 kills.
        return $"KillZone Progress: {currentKills}/{requiredKills} kills";
    }
    public Transform Transform()
    {
        return this.transform;
    }

}
