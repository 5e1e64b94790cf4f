/*
 * Runs a ranged enemy's attack cycle against the object tagged "Player", found once in Start.
 * Update counts the cooldown down and, when the player is within attackRange and the cooldown has
 * run out, starts AttackRoutine, which holds isAttacking for attackDuration, restarts the attack
 * animation and then resets the cooldown. The projectile is fired only by the AnimEvent_Shoot
 * animation event, so a clip without that event attacks without shooting. RangedMovement reads
 * isAttacking and cooldownTimer to decide when to stand still.
 */
using System.Collections;
using UnityEngine;

public class RangedAttack : MonoBehaviour
{
    [Header("Attack Settings")]
    public float attackSpeed = 1f;
    public float attackCooldown = 1.5f;  // time between attack actions
    public float attackRange = 8f;       // how far it can attack from

    [Header("Projectile")]
    public GameObject projectilePrefab;
    public Transform shootPoint;

    public float projectileSpeed = 10f;
    public float projectileLifetime = 3f;
    public int damage = 1;

    [Header("Animation")]
    public Animator animator;
    public float attackDuration = 0.45f;             // how long the attack lasts (seconds)
    public string isAttackingBool = "isAttacking";   // animator bool name to trigger attack animation
    public string attackStateName = "Attack";      // state to play when attacking to replay attack animation

    [HideInInspector] public bool isAttacking = false;
    private Transform player;
    public float cooldownTimer = 0f;

    void Awake()
    {
        if (!animator) animator = GetComponentInChildren<Animator>();

        if (!projectilePrefab) Debug.LogError($"{name}: projectilePrefab is NOT assigned on RangedAttack.", this);
        if (!shootPoint) Debug.LogError($"{name}: shootPoint is NOT assigned on RangedAttack.", this);
    }

    void Start()
    {
        // Clamped to at least 0.01 before being passed to the animator's "AttackSpeed" parameter.
        attackSpeed = Mathf.Max(0.01f, attackSpeed);
        if (animator) animator.SetFloat("AttackSpeed", attackSpeed);
        GameObject playerObj = GameObject.FindGameObjectWithTag("Player");
        if (playerObj == null)
        {
            Debug.LogError("RangedAttack: No GameObject with tag 'Player' found.", this);
            return;
        }

        player = playerObj.transform;
    }

    void Update()
    {
        if (!player) return;

        // The timer keeps running during an attack and is reset only when the routine ends, so
        // attacks start about attackDuration + attackCooldown apart, e.g. 0.45 + 1.5 = 1.95 s.
        cooldownTimer -= Time.deltaTime;

        if (isAttacking)
        {
            // Wait until the attack finishes
            return;
        }

        float distance = Vector2.Distance(transform.position, player.position);

        if (distance <= attackRange && cooldownTimer <= 0f)
        {
            // isAttacking is set synchronously inside the coroutine's first step, so later frames
            // return early instead of starting a second routine.
            StartCoroutine(AttackRoutine());
        }
    }

    IEnumerator AttackRoutine()
    {
        isAttacking = true;

        if (animator)
        {
            // Ensure we start the clip from its beginning
            animator.SetBool(isAttackingBool, true);
            if (!string.IsNullOrEmpty(attackStateName))
                animator.Play(attackStateName, 0, 0f);
        }

        yield return new WaitForSeconds(attackDuration);

        if (animator) animator.SetBool(isAttackingBool, false);
        isAttacking = false;
        cooldownTimer = attackCooldown;
    }

    // Auto-triggered by Animation Event at the "shoot" point of the clip
    public void AnimEvent_Shoot()
    {
        Shoot();
    }

    void Shoot()
    {
        if (!projectilePrefab || !shootPoint || !player) return;

        // The aim is taken when the animation event fires, toward the player's position at that
        // moment rather than where they stood when the attack began.
        Vector2 dir = (player.position - shootPoint.position).normalized;

        GameObject bullet = Instantiate(projectilePrefab, shootPoint.position, Quaternion.identity);

        RangedProjectile projScript = bullet.GetComponent<RangedProjectile>();
        if (!projScript)
        {
            Debug.LogError($"{name}: Spawned projectile is missing RangedProjectile component.", bullet);
            return;
        }

        projScript.Init(dir, projectileSpeed, projectileLifetime, damage);
    }
}
