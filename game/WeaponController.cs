using UnityEngine;
using WeaponGA;

/// <summary>
/// Fires its weapon automatically on a timer, using the ranged behavior if present, else the melee
/// one.
/// </summary>
public class WeaponController : MonoBehaviour
{
    public WeaponConfig CurrentConfig;

    [SerializeField]
    private WeaponType _overrideType = WeaponType.Melee; // used when no config assigned

    [Header("Visuals")]
    [SerializeField] private SpriteRenderer _spriteRenderer;   // set this in inspector

    private RangedWeaponBehavior _ranged;
    private MeleeWeaponBehavior _melee;

    private float _fireTimer;
    private bool _isPaused;

    public SpriteRenderer SpriteRenderer => _spriteRenderer;

    void Awake()
    {
        // Cache whichever behavior exists on this GameObject
        _ranged = GetComponent<RangedWeaponBehavior>();
        _melee = GetComponent<MeleeWeaponBehavior>();
    }

    void Start()
    {
        _fireTimer = 0f;
    }

    void Update()
    {
        if (_isPaused) return;

        // Tick down cooldown
        _fireTimer -= Time.deltaTime;
        // The timer starts at zero, so the first fire happens on the first unpaused frame.
        if (_fireTimer > 0f) return;

        // Fire once
        FireOnce();

        // Reset timer based on cooldown
        _fireTimer = GetCurrentCooldown();
    }

    void FireOnce()
    {
        // If both behaviors exist, only the ranged one ever fires.
        if (_ranged != null)
        {
            _ranged.Fire();
            return;
        }

        if (_melee != null)
        {
            _melee.Attack();
            return;
        }

        Debug.LogWarning("[WeaponController] No weapon behavior found on this object.");
    }

    float GetCurrentCooldown()
    {
        // The weapon fires at its behavior's configured cooldown.
        if (_ranged != null) return _ranged.CooldownSeconds;
        if (_melee != null) return _melee.CooldownSeconds;
        // Used only when the object has neither behavior.
        return 0.5f; // fallback
    }

    /// <summary>
    /// Returns the weapon type, using an assigned config if available,
    /// otherwise falling back to the manual override field.
    /// </summary>
    public WeaponType GetWeaponType()
    {
        if (CurrentConfig != null)
            return CurrentConfig.WeaponType;

        return _overrideType;
    }

    /// <summary>
    /// Stores the config and takes over its weapon type.
    /// Call this when spawning / picking up the weapon.
    /// </summary>
    public void ApplyConfig(WeaponConfig config)
    {
        CurrentConfig = config;
        // Keeps the type even if CurrentConfig is cleared later.
        _overrideType = config.WeaponType;
    }

    public void PauseFiring() => _isPaused = true;
    public void ResumeFiring() => _isPaused = false;

    public void CacheSpriteFromActiveSkin(Transform visualParent)
    {
        // Takes the first child with activeSelf set, matching the single skin left on by
        // SetActiveSkinByName.
        if (visualParent == null) return;

        Transform activeChild = null;
        for (int i = 0; i < visualParent.childCount; i++)
        {
            var child = visualParent.GetChild(i);
            if (child.gameObject.activeSelf)
            {
                activeChild = child;
                break;
            }
        }

        if (activeChild == null) return;

        // Passing true also finds renderers on inactive descendants.
        var spriteRenderer = activeChild.GetComponentInChildren<SpriteRenderer>(true);
        if (spriteRenderer != null)
        {
            _spriteRenderer = spriteRenderer;
        }
        else
        {
            Debug.LogWarning("[WeaponController] No SpriteRenderer found under active skin.");
            _spriteRenderer = null;
        }
    }

}
