/*
 * Fires projectiles from the muzzle of the active child skin, in one of four patterns chosen by
 * SpreadMode. Fire checks a cooldown that Update counts down, hands off to a pattern method, and
 * restarts the cooldown even when that method spawned nothing. Each spawn instantiates a prefab at
 * the muzzle, gets the matching projectile component, calls Init with this weapon's stats, and
 * then calls any pattern-specific setter. SetActiveSkinByName must run first to bind a muzzle;
 * until then every spawn logs a warning and returns.
 */
using UnityEngine;
using WeaponGA;

public class RangedWeaponBehavior : MonoBehaviour
{
    [Header("Projectile prefabs")]
    public GameObject StraightProjectilePrefab;
    public GameObject SinusoidalProjectilePrefab;
    public GameObject LShapeProjectilePrefab;

    [Header("Firing setup")]
    [Tooltip("Parent that holds all visual skin variants. Each skin has its own MuzzlePoint.")]
    public Transform VisualParent;
    /// <summary>
    /// Set only by SetActiveSkinByName; null means no skin or no MuzzlePoint matched.
    /// </summary>
    private Transform _activeMuzzle;

    [Header("Core stats")]
    public int Damage;
    public float CooldownSeconds;
    public float ProjectileSpeed = 10f;
    public float Range;
    public float Knockback;

    [Header("Element")]
    public WeaponElement Element;

    [Header("Spread mode")]
    public ProjectileSpread SpreadMode;

    [Header("Shotgun params")]
    public int PelletCount;
    public float ConeAngleDeg;

    [Header("Sinusoidal params")]
    public float SinAmplitude;
    public float SinFrequency;

    [Header("L-Shape params")]
    public float LCornerAngleDeg;
    public float LLegLengthRatio;
    public float LTurnSmoothness;
    public TurnDirection LTurnDirection;

    private float _cooldownTimer;

    void Update()
    {
        if (_cooldownTimer > 0f)
        {
            _cooldownTimer -= Time.deltaTime;
        }
    }

    public void Fire()
    {
        if (_cooldownTimer > 0f)
        {
            return;
        }

        switch (SpreadMode)
        {
            case ProjectileSpread.Straight:
                FireStraight();
                break;
            case ProjectileSpread.Shotgun:
                FireShotgun();
                break;
            case ProjectileSpread.Sinusoidal:
                FireSinusoidal();
                break;
            case ProjectileSpread.LShape:
                FireLShape();
                break;
            // Spread values not listed above fire a single straight shot.
            default:
                FireStraight();
                break;
        }

        // Restarted even when the pattern method returned early.
        _cooldownTimer = CooldownSeconds;
    }

    void FireStraight()
    {
        Vector2 forward = GetForward2D();
        SpawnStraightProjectile(forward);
    }

    void SpawnStraightProjectile(Vector2 dir)
    {
        if (StraightProjectilePrefab == null || _activeMuzzle == null)
        {
            Debug.LogWarning("[RangedWeaponBehavior] Missing StraightProjectilePrefab or active muzzle.");
            return;
        }

        // Spawned with identity rotation, because the heading is carried by the direction passed
        // to Init, not by the transform.
        var go = Instantiate(StraightProjectilePrefab, _activeMuzzle.position, Quaternion.identity);
        if (!go.TryGetComponent<ProjectileStraight>(out var proj))
        {
            Debug.LogWarning("[RangedWeaponBehavior] ProjectileStraight component missing on prefab.");
            return;
        }

        proj.Init(_activeMuzzle.position, dir, ProjectileSpeed, Damage, Knockback, Range, Element);
    }

    void FireShotgun()
    {
        // Zero or negative pellet counts fire nothing, and a single pellet goes straight ahead,
        // which avoids dividing by zero below.
        if (PelletCount <= 0) return;

        Vector2 baseDir = GetForward2D();

        if (PelletCount == 1)
        {
            SpawnStraightProjectile(baseDir);
            return;
        }

        float halfCone = ConeAngleDeg * 0.5f;

        for (int i = 0; i < PelletCount; i++)
        {
            // Pellets spread evenly from edge to edge: 5 pellets in a 60 degree cone get offsets
            // of -30, -15, 0, 15 and 30 degrees.
            float t = (float)i / (PelletCount - 1); // 0..1
            float angleOffset = Mathf.Lerp(-halfCone, halfCone, t);
            Vector2 dir = Rotate2D(baseDir, angleOffset);

            SpawnStraightProjectile(dir);
        }
    }

    void FireSinusoidal()
    {
        if (SinusoidalProjectilePrefab == null || _activeMuzzle == null)
        {
            Debug.LogWarning("[RangedWeaponBehavior] Missing SinusoidalProjectilePrefab or active muzzle.");
            return;
        }

        Vector2 dir = GetForward2D();

        var go = Instantiate(SinusoidalProjectilePrefab, _activeMuzzle.position, Quaternion.identity);
        if (!go.TryGetComponent<ProjectileSinusoidal>(out var proj))
        {
            Debug.LogWarning("[RangedWeaponBehavior] ProjectileSinusoidal component missing on prefab.");
            return;
        }

        proj.Init(_activeMuzzle.position, dir, ProjectileSpeed, Damage, Knockback, Range, Element);
        // Called after Init, because the sinusoidal setup derives its perpendicular from the
        // direction Init stored.
        proj.SetSinusoidalParams(SinAmplitude, SinFrequency);
    }

    void FireLShape()
    {
        if (LShapeProjectilePrefab == null || _activeMuzzle == null)
        {
            Debug.LogWarning("[RangedWeaponBehavior] Missing LShapeProjectilePrefab or active muzzle.");
            return;
        }

        Vector2 dir = GetForward2D();

        var go = Instantiate(LShapeProjectilePrefab, _activeMuzzle.position, Quaternion.identity);
        if (!go.TryGetComponent<ProjectileLShape>(out var proj))
        {
            Debug.LogWarning("[RangedWeaponBehavior] ProjectileLShape component missing on prefab.");
            return;
        }

        proj.Init(_activeMuzzle.position, dir, ProjectileSpeed, Damage, Knockback, Range, Element);
        // Same order as above: the L-shape setup reads the direction and range stored by Init.
        proj.SetLShapeParams(LCornerAngleDeg, LLegLengthRatio, LTurnSmoothness, LTurnDirection);
    }

    Vector2 GetForward2D()
    {
        // Use active skin's muzzle as reference when available; otherwise use own transform.
        if (_activeMuzzle != null)
        {
            // The muzzle's local X axis is the aim, so the muzzle's rotation sets the shot
            // direction.
            return _activeMuzzle.right.normalized;
        }

        return transform.right.normalized;
    }

    /// <summary>
    /// Rotates counterclockwise for positive degrees and returns a unit vector.
    /// </summary>
    Vector2 Rotate2D(Vector2 v, float degrees)
    {
        float rad = degrees * Mathf.Deg2Rad;
        float cos = Mathf.Cos(rad);
        float sin = Mathf.Sin(rad);

        return new Vector2(
            v.x * cos - v.y * sin,
            v.x * sin + v.y * cos
        ).normalized;
    }

    /// <summary>
    /// Finds the correct child skin based on childName and sets _activeMuzzle
    /// in our script to that child's MuzzlePoint.
    /// </summary>
    public void SetActiveSkinByName(string childName)
    {
        if (VisualParent == null || string.IsNullOrEmpty(childName)) return;

        Transform activeChild = null;

        for (int i = 0; i < VisualParent.childCount; i++)
        {
            var child = VisualParent.GetChild(i);
            // Children that don't match are hidden; if names repeat, the last match wins.
            bool isActive = child.name == childName;
            child.gameObject.SetActive(isActive);
            if (isActive) activeChild = child;
        }

        if (activeChild != null)
        {
            // Find searches direct children only, so MuzzlePoint must sit right under the skin; if
            // it is absent the muzzle becomes null.
            _activeMuzzle = activeChild.Find("MuzzlePoint");
        }
        else
        {
            _activeMuzzle = null;
        }
    }

}
