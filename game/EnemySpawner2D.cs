/*
 * Spawns enemy prefabs in a ring just outside the orthographic camera view around the player, with
 * spawn interval, batch size, alive cap and prefab mix all ramping with elapsed time. Update
 * advances ElapsedTime and tracks the player's movement direction. The SpawnLoop coroutine,
 * started in OnEnable and stopped in OnDisable, waits one interval, drops destroyed enemies from
 * the alive set, works out the cap and batch size, then calls TryFindSpawnPoint and SpawnAt once
 * per slot. Once ElapsedTime reaches rampDurationSeconds, swarm mode can take over with a fixed
 * fast interval and, optionally, no cap. The alive set only counts enemies created through
 * SpawnAt.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class EnemySpawner2D : MonoBehaviour
{
    // REFERENCES
    [Header("References")]
    private Transform _player;

    public Camera cam;

    // --- Spawn Control ---
    [Header("Spawn Control")]
    public float spawnPaddingOutsideView = 2f;
    public float minDistanceFromPlayer = 6f;
    public int attemptsPerSpawn = 10;

    [Header("Facing Bias")]
    [Range(0f, 1f)] public float forwardBias = 0.7f;
    [Range(1f, 179f)] public float forwardConeHalfAngle = 60f;

    [Header("Movement Bias")]
    public bool useMovementDirection = true;
    public float movementDirThreshold = 0.05f; // min player movement to update dir
    /// <summary>
    /// _moveDir stays zero until the player moves at least movementDirThreshold within one frame;
    /// after that it keeps the last such direction while the player stands still or creeps.
    /// </summary>
    private Vector2 _lastPlayerPos;
    private Vector2 _moveDir;

    // --- Safety Checks ---
    [Header("Obstacle Safety")]
    public LayerMask obstacleMask;
    public float overlapRadius = 0.6f;

    // --- Stages of Difficulty ---
    [Header("Run Timeline")]
    public float rampDurationSeconds = 1200f;

    /// <summary>
    /// One weighted group of prefabs for PickEnemyPrefab: it is ignored before unlockAtSeconds, and
    /// its weight grows linearly from baseWeight at progress 0 to baseWeight + bonusWeightAtEnd at
    /// progress 1.
    /// </summary>
    [System.Serializable]
    public class TierGroup
    {
        public string name = "Tier";
        public GameObject[] prefabs;
        public float baseWeight = 1f;
        public float unlockAtSeconds;
        public float bonusWeightAtEnd;
    }
    [Header("Quality Ramp (Tiers)")]
    public TierGroup[] tierGroups;

    [Header("Quantity Ramp (Alive Cap)")]
    public int maxAliveStart = 20;
    public int maxAliveEnd = 140;

    [Header("Spawn Rate Ramp")]
    public float spawnIntervalStart = 1f;
    public float spawnIntervalEnd = 0.25f;
    public int spawnsPerTickStart = 1;
    public int spawnsPerTickEnd = 3;

    [Header("Ramp Curves (Exponent < 1 = faster early)")]
    [Tooltip("Use < 1 (e.g., 0.5) to reach high max-alive earlier; 1 = linear; > 1 = slower early.")]
    [Range(0.1f, 3f)]
    public float maxAliveCurveExp = 1f; // 1 = linear

    [Header("Swarm Mode (After Cutoff)")]
    public bool enableSwarmAtCutoff = true;
    public bool ignoreAliveCapInSwarm = true;
    public float swarmSpawnInterval = 0.08f;
    public int swarmSpawnsPerTick = 6;

    // --- OTHER ---
    public float ElapsedTime = 0f;
    /// <summary>
    /// Latched once the ramp ends and only cleared again in OnEnable, so swarm mode persists for
    /// the rest of the enabled period.
    /// </summary>
    private bool _swarmActive = false;

    // bookkeeping
    [Header("Other Settings")]
    private readonly HashSet<GameObject> _alive = new HashSet<GameObject>();
    public GameObject[] enemyPrefabs;
    public Collider2D allowedArea;
    private RoomGridGenerator grid;
    public Transform enemyParent;
    // Current wait between spawn ticks
    private WaitForSeconds _waitDynamic;

    // Facing
    public enum FacingAxis { Up, Right }
    public FacingAxis facingAxis = FacingAxis.Up;
    // Direction defaults if no movement direction is set
    private Vector2 GetPlayerFacing2D()
    {
        // Fallback forward direction for the spawn cone when no movement direction has been
        // recorded yet.
        return (facingAxis == FacingAxis.Up)
            ? (Vector2)_player.up    // top-down Up face direction
            : (Vector2)_player.right; // side-view facing
    }

    void Awake()
    {
        if (cam == null) cam = Camera.main;
        TryAssignEnemyParent();
    }

    void Start()
    {
        // Start runs after the first OnEnable, so on that first enable _player is still unset and
        // _lastPlayerPos starts at zero.
        _player = GameManager.Instance.Player.transform;
        grid = FindFirstObjectByType<RoomGridGenerator>();
        if (allowedArea == null && grid != null && grid.mapBoundsCollider != null)
        {
            this.allowedArea = grid.mapBoundsCollider;
        }
    }

    void OnEnable()
    {
        ElapsedTime = 0f;
        _swarmActive = false;
        if (_player != null) _lastPlayerPos = _player.position;
        StartCoroutine(SpawnLoop());
    }

    // Keep a reliable movement direction even if Rigidbody is kinematic or zero-velocity is used
    void Update()
    {
        ElapsedTime += Time.deltaTime;

        if (_player == null) return;
        if (!useMovementDirection) return;

        Vector2 now = _player.position;
        Vector2 dp = now - _lastPlayerPos;
        // The threshold is compared squared against the per-frame displacement, so it is a
        // distance per frame, not a speed.
        if (dp.sqrMagnitude >= movementDirThreshold * movementDirThreshold)
            _moveDir = dp.normalized;
        _lastPlayerPos = now;
    }

    void OnDisable() => StopAllCoroutines();

    IEnumerator SpawnLoop()
    {
        while (true)
        {
            float t = ElapsedTime;

            // Engage swarm ONCE
            if (!_swarmActive && enableSwarmAtCutoff && t >= rampDurationSeconds)
            {
                _swarmActive = true;
            }

            // Interval shortens as we approach end (or locks in swarm)
            float interval = _swarmActive
                ? swarmSpawnInterval
                : Mathf.Lerp(spawnIntervalStart, spawnIntervalEnd, NormalizedProgress());

            // Floors the wait at 0.01 s so a zero or negative interval setting cannot make the
            // loop spin without a real delay.
            if (interval < 0.01f) interval = 0.01f;

            _waitDynamic = new WaitForSeconds(interval);
            yield return _waitDynamic;

            // housekeeping
            PurgeNulls();

            // alive cap with eased acceleration
            float easedMaxP = EasePow(NormalizedProgress(), maxAliveCurveExp);
            // With maxAliveCurveExp 0.5 at progress 0.25, EasePow gives 0.5, so the cap is
            // Lerp(20, 140, 0.5) = 80 with the default start and end values.
            int aliveCap = _swarmActive && ignoreAliveCapInSwarm
                ? int.MaxValue
                : Mathf.RoundToInt(Mathf.Lerp(maxAliveStart, maxAliveEnd, easedMaxP));

            if (_alive.Count < aliveCap)
            {
                // The batch size ramps with progress; at progress 0.5 with defaults it is
                // RoundToInt(Lerp(1, 3, 0.5)) = 2, and it never drops below 1.
                int perTick = _swarmActive
                    ? Mathf.Max(1, swarmSpawnsPerTick)
                    : Mathf.Max(1, Mathf.RoundToInt(Mathf.Lerp(spawnsPerTickStart, spawnsPerTickEnd, NormalizedProgress())));

                // Outside uncapped swarm mode the batch is clipped to the remaining room, e.g. cap
                // 80 with 79 alive turns a batch of 2 into 1.
                if (!_swarmActive || !ignoreAliveCapInSwarm)
                    perTick = Mathf.Min(perTick, Mathf.Max(0, aliveCap - _alive.Count));

                for (int i = 0; i < perTick; i++)
                {
                    // A failed search simply skips that slot, so a tick can spawn fewer enemies
                    // than perTick.
                    if (TryFindSpawnPoint(out var pos))
                    {
                        SpawnAt(pos);
                    }
                }
            }
        }
    }

    /// <summary>
    /// Returns 1 when the ramp duration is zero or negative, which puts every ramp at its end value
    /// immediately.
    /// </summary>
    float NormalizedProgress()
    {
        if (rampDurationSeconds <= 0f) return 1f;
        return Mathf.Clamp01(ElapsedTime / rampDurationSeconds);
    }

    float EasePow(float p, float exp)
    {
        p = Mathf.Clamp01(p);
        return Mathf.Pow(p, exp); // exp<1: faster; exp=1: linear; exp>1: slower
    }

    // ---------- spawning helpers ----------
    bool TryFindSpawnPoint(out Vector2 result)
    {
        result = Vector2.zero;
        if (_player == null || cam == null) return false;

        // Radius of the visible area from the orthographic half extents
        float verticalHalf = cam.orthographicSize;
        float horizontalHalf = verticalHalf * cam.aspect;
        // The half-diagonal of the view plus padding gives a circle that encloses the whole view,
        // e.g. size 5 at 16:9 gives about 10.2 + 2 = 12.2, so candidates land between 12.2 and
        // 20.2 from the player.
        float visibleRadius = Mathf.Sqrt(horizontalHalf * horizontalHalf + verticalHalf * verticalHalf) + spawnPaddingOutsideView;
        float maxRingOutsideView = visibleRadius + 8f; // donut width (outside view)

        Vector2 playerPos = _player.position;
        // Prefers the recorded movement direction and falls back to the transform's facing axis
        // only while no movement has been recorded.
        Vector2 forwardDir = _moveDir != Vector2.zero && useMovementDirection ? _moveDir : GetPlayerFacing2D();

        for (int i = 0; i < attemptsPerSpawn; i++)
        {
            // forwardBias is the chance of sampling inside the forward cone; the rest of the
            // attempts pick a uniformly random direction.
            Vector2 dir = Random.value < forwardBias
                ? DirectionInCone(forwardDir, forwardConeHalfAngle)
                : Random.insideUnitCircle.normalized;

            Vector2 candidate = playerPos + dir * Random.Range(visibleRadius, maxRingOutsideView);

            Vector3 vp = cam.WorldToViewportPoint(candidate);
            bool outsideView = (vp.x < 0f || vp.x > 1f || vp.y < 0f || vp.y > 1f);
            // Viewport coordinates outside 0..1 mean the point is off-screen; a rotated or offset
            // camera can still leave ring points inside the view.
            if (!outsideView) continue;

            // inside allowed area or inside the grid (with inner padding)
            bool insideArea = (allowedArea != null && allowedArea.OverlapPoint(candidate))
                           || (grid != null && grid.ContainsPoint(candidate, grid.boundsInnerPadding));
            if (!insideArea) continue;

            // not too close to player
            if (Vector2.Distance(candidate, playerPos) < minDistanceFromPlayer) continue;

            // must be clear of obstacles
            if (Physics2D.OverlapCircle(candidate, overlapRadius, obstacleMask) != null) continue;

            result = candidate;
            return true;
        }

        return false;
    }

    public void SpawnAt(Vector2 pos, GameObject prefab = null)
    {
        // SpawnAt is public, so it repeats the area and obstacle checks and silently ignores
        // positions passed in by other callers that fail them.
        if (allowedArea != null && !allowedArea.OverlapPoint(pos)) return;
        if (Physics2D.OverlapCircle(pos, overlapRadius, obstacleMask) != null) return;

        // If prefab wasn't given, pick one with weighting/unlocking logic
        if (prefab == null)
        {
            prefab = PickEnemyPrefab();
            if (prefab == null)
            {
                Debug.Log("Couldn't load an enemy prefab to use!");
                return;
            }
        }

        // Each instance is tracked in _alive so it counts toward the cap until it is destroyed and
        // purged.
        var go = (enemyParent != null)
        ? Instantiate(prefab, pos, Quaternion.identity, enemyParent)
        : Instantiate(prefab, pos, Quaternion.identity);
        _alive.Add(go);
    }

    GameObject PickEnemyPrefab()
    {
        // Without tier groups, or when no group is unlocked or weighted, a uniformly random entry
        // of enemyPrefabs is used, and null is returned if that is empty too.
        if (tierGroups == null || tierGroups.Length == 0)
        {
            return enemyPrefabs != null && enemyPrefabs.Length > 0
                ? enemyPrefabs[Random.Range(0, enemyPrefabs.Length)]
                : null;
        }

        float t = ElapsedTime;
        float p = NormalizedProgress();

        var pool = new List<(GameObject go, float w)>();
        float totalW = 0f;

        foreach (var g in tierGroups)
        {
            if (g == null || g.prefabs == null || g.prefabs.Length == 0) continue;
            if (t < g.unlockAtSeconds) continue;

            // A group's weight is shared equally by its prefabs, e.g. base 1 with bonus 3 at
            // progress 0.5 gives 2.5, so two prefabs get 1.25 each.
            float w = Mathf.Max(0f, g.baseWeight + g.bonusWeightAtEnd * p);
            if (w <= 0f) continue;

            float each = w / g.prefabs.Length;
            foreach (var prefab in g.prefabs)
            {
                if (prefab == null) continue;
                pool.Add((prefab, each));
                totalW += each;
            }
        }

        if (pool.Count == 0)
        {
            return enemyPrefabs != null && enemyPrefabs.Length > 0
                ? enemyPrefabs[Random.Range(0, enemyPrefabs.Length)]
                : null;
        }

        // Walks the pool subtracting weights until the roll is used up; the final return covers a
        // roll still slightly above zero from float rounding.
        float roll = Random.value * totalW;
        foreach (var entry in pool)
        {
            roll -= entry.w;
            if (roll <= 0f) return entry.go;
        }

        return pool[pool.Count - 1].go;
    }

    /// <summary>
    /// Scene lookup by object name: an "Enemies" child under "Enemy Manager", else that root, else
    /// a root-level "Enemies"; if none exist, enemies are spawned unparented.
    /// </summary>
    void TryAssignEnemyParent()
    {
        if (enemyParent != null) return;

        // Prefer "Enemy Manager" root
        var root = GameObject.Find("Enemy Manager");
        if (root != null)
        {
            // Default to a child "Enemies" if it exists, otherwise the root
            var child = root.transform.Find("Enemies");
            enemyParent = child != null ? child : root.transform;
            return;
        }

        // Fallback to "Enemies" if some other script made it at scene root
        var enemies = GameObject.Find("Enemies");
        if (enemies != null)
        {
            enemyParent = enemies.transform;
        }
    }

    // ---------- utils ----------
    static Vector2 DirectionInCone(Vector2 forward, float halfAngleDeg)
    {
        // Converts forward to an angle and adds a uniform offset, e.g. forward (0,1) with a 60°
        // half angle gives directions from 30° to 150°.
        float baseDeg = Mathf.Atan2(forward.y, forward.x) * Mathf.Rad2Deg;
        float delta = Random.Range(-halfAngleDeg, halfAngleDeg);
        float rad = (baseDeg + delta) * Mathf.Deg2Rad;
        return new Vector2(Mathf.Cos(rad), Mathf.Sin(rad)).normalized;
    }

    void PurgeNulls()
    {
        // Destroyed Unity objects compare equal to null, so this drops enemies that died since the
        // last tick.
        _alive.RemoveWhere(go => go == null);
    }

}
