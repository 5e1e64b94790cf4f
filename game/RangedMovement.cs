/*
 * Keeps a ranged enemy within a band around preferredDistance from the player, found by tag in
 * Awake, by moving toward or away at moveSpeed and stopping inside the band. It holds still while
 * the sibling RangedAttack is attacking. When the player gets closer than dodgeDistance and the
 * dodge cooldown has expired, it starts a short backward dash. Facing is set by flipping the sign
 * of localScale.x toward the player, or away from the player during a dodge.
 */
using System.Collections;
using UnityEngine;

[RequireComponent(typeof(Rigidbody2D))]
public class RangedMovement : MonoBehaviour
{
    public float moveSpeed = 2f;              // speed of the enemy
    public float preferredDistance = 6f;      // distance to keep from player
    public float distanceTolerance = 1f;      // wiggle room for distance

    [Header("Animation")]
    public Animator animator;
    public string speedParam = "Speed";       // animator param for movement speed

    private Transform player;
    private Rigidbody2D rb;
    private RangedAttack rangedAttack;

    public float dodgeDistance = 2f;
    public float dodgeCooldown = 2f;
    private float dodgeTimer;
    private bool isDodging;

    void Awake()
    {
        rb = GetComponent<Rigidbody2D>();
        var playerObj = GameObject.FindGameObjectWithTag("Player");
        if (playerObj) player = playerObj.transform;
        rangedAttack = GetComponent<RangedAttack>();
        if (!animator) animator = GetComponentInChildren<Animator>();
    }

    void FixedUpdate()
    {
        if (!player) return;
        // Inside FixedUpdate, Time.deltaTime returns the fixed step, so the dodge cooldown counts
        // down in physics time.
        dodgeTimer -= Time.deltaTime;

        Vector2 toPlayer = player.position - transform.position;
        float dist = toPlayer.magnitude;

        // Trigger dodge if player is too close
        if (dist < dodgeDistance && dodgeTimer <= 0f && (rangedAttack == null || !rangedAttack.isAttacking))
        {
            StartCoroutine(DodgeRoutine(toPlayer));
            return;
        }
        if (isDodging) return;

        if (rangedAttack != null && rangedAttack.isAttacking)
        {
            rb.linearVelocity = Vector2.zero;
            UpdateAnimator(0f, toPlayer); // Idle during attack
            return;
        }

        // With the defaults the band is 6 ± 1, so any distance from 5 to 7 counts as in range.
        bool inRange = dist >= preferredDistance - distanceTolerance &&
               dist <= preferredDistance + distanceTolerance;

        bool cooldownActive = rangedAttack != null && rangedAttack.cooldownTimer > 0f;

        // If in preferred range AND cooldown is active, pause (don't move)
        Vector2 newVelocity = Vector2.zero;

        // Inside the band the velocity is zero whether or not the cooldown is running; the final
        // else gives the same result when it is not.
        if (inRange && cooldownActive)
        {
            newVelocity = Vector2.zero;
        }
        else if (dist > preferredDistance + distanceTolerance)
        {
            // Move toward player
            newVelocity = toPlayer.normalized * moveSpeed;
        }
        else if (dist < preferredDistance - distanceTolerance)
        {
            // Move away from player
            newVelocity = -toPlayer.normalized * moveSpeed;
        }
        else
        {
            // Also freeze if inside tolerance bounds
            newVelocity = Vector2.zero;
        }

        rb.linearVelocity = newVelocity;
        UpdateAnimator(newVelocity.magnitude, toPlayer);
    }

    IEnumerator DodgeRoutine(Vector2 toPlayer)
    {
        isDodging = true;
        dodgeTimer = dodgeCooldown;

        if (animator) animator.SetBool("isDodging", true);

        // Face away from the player (dodge just for funsies)
        Vector3 scale = transform.localScale;
        // Negating the sign of the player's x offset turns the sprite away from the player for the
        // dash.
        scale.x = -Mathf.Sign(toPlayer.x) * Mathf.Abs(scale.x);
        transform.localScale = scale;

        Vector2 dodgeDirection = (-toPlayer).normalized;
        float dodgeTime = 0.3f;
        float elapsed = 0f;

        while (elapsed < dodgeTime)
        {
            // The dash runs at three times moveSpeed for about 0.3 s, e.g. 6 units/s for roughly
            // 1.8 units with moveSpeed 2.
            rb.linearVelocity = dodgeDirection * (moveSpeed * 3f);
            elapsed += Time.deltaTime;
            yield return null;
        }

        rb.linearVelocity = Vector2.zero;
        if (animator) animator.SetBool("isDodging", false);
        isDodging = false;
    }

    void UpdateAnimator(float speed, Vector2 toPlayer)
    {
        if (animator)
        {
            animator.SetFloat(speedParam, speed);
        }

        // Face toward the player
        if (toPlayer.x != 0)
        {
            Vector3 scale = transform.localScale;
            scale.x = Mathf.Sign(toPlayer.x) * Mathf.Abs(scale.x);
            transform.localScale = scale;
        }
    }
}
