/*
 * Drives a melee weapon that either sweeps a pivot through an arc or pushes its attack origin out
 * and back, enabling a hitbox collider only while the move is live. Attack checks a cooldown that
 * Update counts down and the _isAttacking flag, then starts one coroutine; each coroutine sets and
 * clears _isAttacking itself. SetActiveSkinByName changes which child skin is shown, rebinds
 * AttackOrigin, SwingPivot and HitboxCollider, and records their resting poses. Both routines
 * restore those poses at the end of a move, and Start records the same poses for whatever was
 * assigned in the inspector.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using WeaponGA;

public class MeleeWeaponBehavior : MonoBehaviour
{
    [Header("Hitbox / visuals")]
    public Transform VisualParent;
    public Transform AttackOrigin;
    public Collider2D HitboxCollider;
    public Transform SwingPivot;

    [Header("Core stats")]
    public int Damage;
    public float CooldownSeconds;
    public float Range;
    public float Knockback;
    public WeaponElement Element;

    [Header("Pattern mode")]
    public MeleePattern Pattern;

    [Header("Arc params")]
    public float ArcDegrees;

    [Header("Thrust params")]
    public float ThrustDistance;

    [Header("Timing/animation")]
    public float SwingDurationSeconds = 0.25f;
    public float ThrustDurationSeconds = 0.5f;
    [Range(0f, 1f)]
    public float ThrustHoldFraction = 0.5f;

    /// <summary>
    /// Counts down by frame time in Update, and Attack refuses while it is above zero, so it can
    /// finish slightly negative.
    /// </summary>
    private float _cooldownTimer;
    /// <summary>
    /// True from the start of a routine until its final restore; Attack also refuses while this is
    /// set, so a move longer than CooldownSeconds still blocks the next attack.
    /// </summary>
    public bool _isAttacking;

    // Default local poses from the prefab/skin
    private Vector3 _attackOriginLocalPosDefault;
    private Quaternion _attackOriginLocalRotDefault;
    private Quaternion _swingPivotLocalRotDefault;

    /// <summary>
    /// Resolved from the layer name in Start; LayerMask.NameToLayer returns -1 when no layer has
    /// that name.
    /// </summary>
    public int LAYER_ENEMY;

    /// <summary>
    /// Emptied at the start of each arc or thrust.
    /// </summary>
    public HashSet<Collider2D> _alreadyHit = new();

    void Start()
    {
        if (AttackOrigin != null)
        {
            _attackOriginLocalPosDefault = AttackOrigin.localPosition;
            _attackOriginLocalRotDefault = AttackOrigin.localRotation;
        }

        // With no pivot assigned, the origin's parent is used, so the arc swings the origin around
        // that parent instead of spinning it in place.
        if (SwingPivot == null && AttackOrigin != null)
        {
            SwingPivot = AttackOrigin.parent;
        }

        if (SwingPivot != null)
        {
            _swingPivotLocalRotDefault = SwingPivot.localRotation;
        }

        // The hitbox starts disabled, and only the routines turn it on.
        if (HitboxCollider != null)
        {
            HitboxCollider.enabled = false;
        }

        LAYER_ENEMY = LayerMask.NameToLayer("Enemy");
    }

    void Update()
    {
        if (_cooldownTimer > 0f)
        {
            _cooldownTimer -= Time.deltaTime;
        }
    }

    public void Attack()
    {
        if (_cooldownTimer > 0f || _isAttacking) return;

        switch (Pattern)
        {
            case MeleePattern.Arc:
                StartCoroutine(ArcSwingRoutine());
                break;
            case MeleePattern.Thrust:
                StartCoroutine(ThrustRoutine());
                break;
        }

        // The cooldown starts when the move starts, not when it ends; for example, CooldownSeconds
        // 0.3 with a 0.5 s thrust clears the cooldown before the thrust ends, and _isAttacking
        // then blocks the next attack.
        _cooldownTimer = CooldownSeconds;
    }

    IEnumerator ArcSwingRoutine()
    {
        if (AttackOrigin == null) yield break;
        _alreadyHit.Clear();

        _isAttacking = true;

        // Without a SwingPivot the origin itself rotates, and its current local rotation serves as
        // the rest pose, because no default is stored for that case.
        var pivot = (SwingPivot != null) ? SwingPivot : AttackOrigin;
        var pivotLocalRotDefault = (pivot == SwingPivot && SwingPivot != null)
            ? _swingPivotLocalRotDefault
            : pivot.localRotation;

        // The sweep is centred on the rest pose: ArcDegrees 90 goes from -45 to +45 degrees about
        // local Z.
        float halfArc = ArcDegrees * 0.5f;
        float startAngle = -halfArc;
        float endAngle = halfArc;

        if (HitboxCollider != null)
        {
            HitboxCollider.enabled = true;
        }

        // The floor keeps the division below finite; a zero or negative duration still runs one
        // frame at the start angle before the snap back.
        float duration = Mathf.Max(0.0001f, SwingDurationSeconds);
        float t = 0f;
        while (t < duration)
        {
            // The loop exits once t reaches duration, so a never reaches 1, and the snap back
            // follows the last partial angle.
            float a = t / duration;
            float angle = Mathf.Lerp(startAngle, endAngle, a);

            // Only rotate the pivot around its own local Z; keep origin fixed.
            pivot.localRotation = pivotLocalRotDefault * Quaternion.Euler(0f, 0f, angle);

            t += Time.deltaTime;
            yield return null;
        }

        // Snap back
        pivot.localRotation = pivotLocalRotDefault;

        if (HitboxCollider != null)
        {
            HitboxCollider.enabled = false;
        }

        // Make sure origin pose did not drift; a skin switched mid-swing to a name with no match
        // leaves no origin
        if (AttackOrigin != null)
            AttackOrigin.SetLocalPositionAndRotation(_attackOriginLocalPosDefault, _attackOriginLocalRotDefault);

        _isAttacking = false;
    }

    IEnumerator ThrustRoutine()
    {
        if (AttackOrigin == null) yield break;
        _alreadyHit.Clear();
        _isAttacking = true;

        // The thrust keeps moving the origin it started with, even if the skin is switched mid-way.
        var origin = AttackOrigin;
        // The thrust starts and ends at the stored resting pose, not at the origin's current pose.
        var basePos = _attackOriginLocalPosDefault;
        var baseRot = _attackOriginLocalRotDefault;

        // Vector3.right is taken in local space, so the origin slides along its parent's local X
        // axis by ThrustDistance.
        var extendedPos = basePos + Vector3.right * ThrustDistance;

        float totalDuration = Mathf.Max(ThrustDurationSeconds, 0.0001f);
        // Example: duration 0.5 and hold fraction 0.5 give 0.25 s held at full extension and 0.125
        // s of travel each way. A fraction of 1 leaves no travel time, so it is floored to keep
        // the division finite.
        float holdTime = totalDuration * ThrustHoldFraction;
        float travelTime = (totalDuration - holdTime) * 0.5f;
        if (travelTime <= 0f) travelTime = 0.0001f;

        if (HitboxCollider != null)
        {
            HitboxCollider.enabled = true;
        }

        // Forward
        float t = 0f;
        while (t < travelTime)
        {
            float a = t / travelTime;
            origin.SetLocalPositionAndRotation(
                Vector3.Lerp(basePos, extendedPos, a),
                baseRot
            );
            t += Time.deltaTime;
            yield return null;
        }

        // Pins full extension, because the forward loop exits before a reaches 1.
        origin.SetLocalPositionAndRotation(extendedPos, baseRot);

        // Hold
        t = 0f;
        while (t < holdTime)
        {
            origin.SetLocalPositionAndRotation(extendedPos, baseRot);
            t += Time.deltaTime;
            yield return null;
        }

        // The hitbox is live only during the extend and the hold, so the retract cannot hit.
        if (HitboxCollider != null)
        {
            HitboxCollider.enabled = false;
        }

        // Back
        t = 0f;
        while (t < travelTime)
        {
            float a = t / travelTime;
            origin.SetLocalPositionAndRotation(
                Vector3.Lerp(extendedPos, basePos, a),
                baseRot
            );
            t += Time.deltaTime;
            yield return null;
        }

        // Ensure back at base
        origin.SetLocalPositionAndRotation(basePos, baseRot);

        _isAttacking = false;
    }

    /// <summary>
    /// Finds the correct child skin based on the chosen firing child name and
    /// sets AttackOrigin to that child's AttackOrigin.
    /// </summary>
    public void SetActiveSkinByName(string childName)
    {
        // A null parent or an empty name leaves the current skin and its bindings untouched.
        if (VisualParent == null || string.IsNullOrEmpty(childName)) return;

        Transform activeChild = null;

        for (int i = 0; i < VisualParent.childCount; i++)
        {
            var child = VisualParent.GetChild(i);
            // Every child that doesn't match is hidden; if several children share the name, all of
            // them stay shown and the last one becomes activeChild.
            bool isActive = child.name == childName;
            child.gameObject.SetActive(isActive);
            if (isActive) activeChild = child;
        }

        // With no match all three bindings are cleared, so both routines exit at once until a
        // matching skin is chosen.
        if (activeChild == null)
        {
            AttackOrigin = null;
            HitboxCollider = null;
            SwingPivot = null;
            return;
        }

        // Prefer a nested pivot if present
        var pivot = activeChild.Find("SwingPivot");
        if (pivot != null)
        {
            SwingPivot = pivot;

            var origin = pivot.Find("AttackOrigin");
            if (origin != null)
            {
                AttackOrigin = origin;
                // The hitbox is the first BoxCollider2D found at or under the origin, and it
                // starts disabled.
                HitboxCollider = AttackOrigin.GetComponentInChildren<BoxCollider2D>();
                if (HitboxCollider != null) HitboxCollider.enabled = false;

                // Defaults are read again from the new skin; these are the poses the routines
                // reset to after a move.
                _attackOriginLocalPosDefault = AttackOrigin.localPosition;
                _attackOriginLocalRotDefault = AttackOrigin.localRotation;
                _swingPivotLocalRotDefault = SwingPivot.localRotation;
                return;
            }
        }

        // Fallback: direct AttackOrigin child under the skin
        var attackOrigin = activeChild.Find("AttackOrigin");
        if (attackOrigin != null)
        {
            AttackOrigin = attackOrigin;
            SwingPivot = AttackOrigin.parent; // use its parent as pivot
            HitboxCollider = AttackOrigin.GetComponentInChildren<BoxCollider2D>();
            if (HitboxCollider != null) HitboxCollider.enabled = false;

            _attackOriginLocalPosDefault = AttackOrigin.localPosition;
            _attackOriginLocalRotDefault = AttackOrigin.localRotation;

            if (SwingPivot != null)
                _swingPivotLocalRotDefault = SwingPivot.localRotation;
        }
        else
        {
            AttackOrigin = null;
            HitboxCollider = null;
            SwingPivot = null;
        }
    }
}
