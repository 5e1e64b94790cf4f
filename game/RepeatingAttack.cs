/*
 * Melee attack loop driven by targets inside this object's trigger collider. Enter and stay events
 * add colliders tagged targetTag, directly or through their root, that carry an IDamageable to a
 * set, and start AttackRoutine when no swing or cooldown is running. The routine plays the
 * animator's attack state to its end and then waits out the cooldown; damage itself is dealt by
 * AnimEvent_DealDamage, once per swing to every target in the set.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

[RequireComponent(typeof(Collider2D))]
public class RepeatingAttack : MonoBehaviour
{
    [Header("Damage")]
    public int damage = 5;

    [Header("Timing")]
    public float cooldown = 0.25f;

    [Header("Targeting")]
    public string targetTag = "Player";

    [Header("Animation")]
    public Animator animator;
    public string attackStateName = "Attack";
    public string attackSpeedParam = "AttackSpeed";
    public float attackSpeed = 1f;
    public string isAttackingBool = "isAttacking";

    [Header("Runtime State")]
    public bool onCooldown;
    public bool isAttacking;

    /// <summary>
    /// A set, so repeated enter and stay reports of one target are stored once.
    /// </summary>
    private readonly HashSet<IDamageable> targetsInRange = new HashSet<IDamageable>();
    private bool hasDealtDamageThisSwing;

    void Awake()
    {
        if (!animator)
            animator = GetComponentInChildren<Animator>();
    }

    private void OnTriggerEnter2D(Collider2D trigger)
    {
        if (!IsTarget(trigger)) return;
        if (trigger.TryGetComponent(out IDamageable dmg))
            targetsInRange.Add(dmg);
        TryStartAttack();
    }

    private void OnTriggerStay2D(Collider2D trigger)
    {
        if (!IsTarget(trigger)) return;
        if (trigger.TryGetComponent(out IDamageable dmg))
            targetsInRange.Add(dmg);
        // Stay keeps retrying, so a target that remains in range gets the next swing as soon as a
        // stay event follows the cooldown.
        TryStartAttack();
    }

    private void OnTriggerExit2D(Collider2D other)
    {
        // Exit skips the tag check and removes any IDamageable that leaves.
        if (other.TryGetComponent(out IDamageable dmg))
            targetsInRange.Remove(dmg);
    }

    private void TryStartAttack()
    {
        if (isAttacking || onCooldown) return;
        if (targetsInRange.Count == 0) return;

        StartCoroutine(AttackRoutine());
    }

    private IEnumerator AttackRoutine()
    {
        isAttacking = true;
        hasDealtDamageThisSwing = false;

        if (animator)
        {
            animator.SetBool(isAttackingBool, true);
            if (!string.IsNullOrEmpty(attackSpeedParam))
                animator.SetFloat(attackSpeedParam, attackSpeed);
        }

        // --- Wait until actually in Attack state ---
        if (animator && !string.IsNullOrEmpty(attackStateName))
        {
            yield return new WaitUntil(() =>
                animator.GetCurrentAnimatorStateInfo(0).IsName(attackStateName));

            // Reset bool NOW, once we’re safely in attack
            animator.SetBool(isAttackingBool, false);

            // Wait a frame so Animator settles in the state
            yield return null;

            // Now wait until animation fully completes
            yield return new WaitUntil(() =>
                animator.GetCurrentAnimatorStateInfo(0).normalizedTime >= 1f);
        }
        else
        {
            // Without an animator or state name a swing lasts 0.2 seconds.
            yield return new WaitForSeconds(0.2f); // fallback
        }

        // The swing ends before the cooldown starts, so one cycle lasts the animation plus the
        // cooldown, 0.25 s by default.
        isAttacking = false;

        if (cooldown > 0f)
        {
            onCooldown = true;
            yield return new WaitForSeconds(cooldown);
            onCooldown = false;
        }

    }


    public void AnimEvent_DealDamage()
    {
        // Ignored outside a swing and after the first call in one, so each target takes damage at
        // most once per swing.
        if (!isAttacking || hasDealtDamageThisSwing) return;

        foreach (var dmg in targetsInRange)
        {
            if (dmg != null)
                dmg.TakeDamage(damage);
        }
        hasDealtDamageThisSwing = true;
    }

    private bool IsTarget(Collider2D col)
    {
        return col.CompareTag(targetTag) || col.transform.root.CompareTag(targetTag);
    }
}
