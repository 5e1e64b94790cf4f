/*
 * A damageable objective crystal with a randomly rolled maximum health that fights back when hit.
 * Each hit lowers health, cancels any regeneration and, if not already shooting, spawns four
 * rotating laser beams under a pivot. Update tracks the time since the last hit, and once it
 * passes the inactivity threshold it removes the lasers and starts a coroutine that regenerates
 * health up to the maximum. Reaching zero health stops all lasers and coroutines and grants
 * objective XP once, since later damage is ignored.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class CrystalObjective : MonoBehaviour, IDamageable, IObjectiveInfo
{

    [Header("Crystal Stats")]
    [Tooltip("Minimum possible max health for this crystal.")]
    public int minHealth = 80;
    [Tooltip("Maximum possible max health for this crystal.")]
    public int maxHealth = 150;
    [HideInInspector] public int maxHealthValue;
    public float regenPercentPerSecond = 5f; // % of max HP regenerated per second
    public float laserDamage = 5f;
    public float laserRotationSpeed = 50f; // degrees per second
    public float inactivityThreshold = 10f; // seconds of no damage before stopping

    [Header("References")]
    public Transform laserPivot;     // Rotates to fire
    public GameObject laserPrefab;   // Laser beam visual
    public Image healthFill;

    private float currentHealth;
    private float lastDamageTime;
    private bool isShooting = false;
    private bool isDestroyed = false;
    private Coroutine regenRoutine;

    private List<GameObject> activeLasers = new List<GameObject>();
    private AudioManager.SFXInstance laserSFX;


    private void Start()
    {
        // Random.Range with ints excludes the upper bound, so the +1 makes maxHealth reachable;
        // the defaults roll 80 to 150.
        maxHealthValue = Random.Range(minHealth, maxHealth + 1);
        currentHealth = maxHealthValue;

        Debug.Log($"💎 CrystalObjective initialized: max health = {maxHealthValue} HP.");

        // The inactivity clock starts at spawn, but nothing times out until the first hit sets
        // isShooting.
        lastDamageTime = Time.time;
        UpdateHealthbar();
        laserSFX = AudioManager.Instance.SFXInstanceFromGlobal(GlobalSound.LaserSFX);
    }

    private void Update()
    {
        if (isDestroyed) return;

        // Stop shooting and start regeneration after inactivity
        if (Time.time - lastDamageTime > inactivityThreshold && isShooting)
        {
            // StopShooting clears isShooting, so this branch runs once per burst of damage rather
            // than every frame after the timeout.
            StopShooting();
            if (regenRoutine == null)
                regenRoutine = StartCoroutine(RegenerateHealth());
        }

        // Rotate lasers
        if (isShooting && laserPivot != null)
        {
            // The beams are children of the pivot, so they all turn together; at 50 degrees per
            // second a full turn takes 7.2 seconds.
            laserPivot.Rotate(Vector3.forward, laserRotationSpeed * Time.deltaTime);
        }
    }

    // ------------------- DAMAGE & REGEN -------------------

    public void TakeDamage(int damage)
    {
        if (isDestroyed) return;

        currentHealth -= damage;
        lastDamageTime = Time.time;
        AudioManager.Instance.PlayGlobalSFX(GlobalSound.EnemyHurt);

        UpdateHealthbar();

        // Any hit cancels regeneration, which resumes only after another full inactivity timeout.
        if (regenRoutine != null)
        {
            StopCoroutine(regenRoutine);
            regenRoutine = null;
        }

        // Start shooting if damaged
        if (!isShooting)
            StartShooting();

        // Destroy if health reaches 0
        if (currentHealth <= 0)
        {
            // Shooting has already started by this point, so a killing first hit spawns lasers
            // that DestroyCrystal removes at once.
            DestroyCrystal();
        }
    }

    /// <summary>
    /// Knockback and element are ignored, so every weapon deals flat damage here.
    /// </summary>
    public void TakeHit(int damage, Vector2 knockbackDir, float knockbackForce, WeaponGA.WeaponElement element)
    {
        TakeDamage(damage);
    }

    private IEnumerator RegenerateHealth()
    {
        while (currentHealth < maxHealthValue)
        {
            // Scaling by deltaTime makes the rate independent of frame rate; with 100 max HP and 5
            // percent, the crystal regains 5 HP per second and needs 20 seconds to refill from
            // empty.
            currentHealth += maxHealthValue * (regenPercentPerSecond / 100f) * Time.deltaTime;
            currentHealth = Mathf.Min(currentHealth, maxHealthValue);
            UpdateHealthbar();
            yield return null;
        }

        // Clearing the handle lets Update start a new regeneration after the next timeout.
        regenRoutine = null;
    }

    // ------------------- LASER CONTROL -------------------

    private void StartShooting()
    {
        if (!laserSFX.IsPlaying)
            laserSFX.PlaySFX();

        Debug.Log("Spawning lasers...");
        // This flag is set before the reference checks, so with a missing prefab or pivot the
        // crystal still counts as shooting and plays the sound, but spawns no beams.
        isShooting = true;

        if (laserPrefab == null)
        {
            Debug.LogWarning("❌ No laserPrefab assigned!");
            return;
        }

        if (laserPivot == null)
        {
            Debug.LogWarning("❌ No laserPivot assigned!");
            return;
        }

        int lasersToSpawn = 4;

        for (int i = 0; i < lasersToSpawn; i++)
        {
            // For i from 0 to 3 this gives angles of 0, 90, 180 and 270 degrees.
            float angle = i * (360f / lasersToSpawn);  // 4 total, 90° apart
            GameObject laser = Instantiate(laserPrefab, laserPivot);
            laser.transform.localPosition = Vector3.zero;
            laser.transform.localRotation = Quaternion.Euler(0, 0, angle);

            var controller = laser.GetComponent<CrystalLaser>();
            // The component is added when the prefab lacks it, so every beam gets the damage and
            // the 0.5 tick rate.
            if (controller == null)
                controller = laser.AddComponent<CrystalLaser>();

            controller.damage = laserDamage;
            controller.tickRate = 0.5f;

            activeLasers.Add(laser);
        }
    }

    private void StopShooting()
    {
        if (laserSFX.IsPlaying)
            laserSFX.Stop();
        isShooting = false;

        foreach (var laser in activeLasers)
        {
            // This null check skips beams that were already destroyed elsewhere.
            if (laser != null)
                Destroy(laser);
        }
        activeLasers.Clear();
    }


    // ------------------- DESTRUCTION -------------------

    private void DestroyCrystal()
    {
        isDestroyed = true;
        StopAllCoroutines();
        StopShooting();
        GameManager.Instance.ObjectiveManager.GrantObjectiveXP(ObjectiveNames.Crystal);
        AudioManager.Instance.PlayGlobalSFX(GlobalSound.CompleteObjective);
    }

    // ------------------- UI -------------------

    private void UpdateHealthbar()
    {
        if (healthFill != null)
        {
            healthFill.fillAmount = currentHealth / maxHealthValue;
        }
    }

    public ObjectiveNames Name()
    {
        return ObjectiveNames.Crystal;
    }

    public string StatusText()
    {
        // Health is stored as a float because regeneration adds fractions, so it is rounded here
        // for display.
        return $"Crystal HP: {Mathf.RoundToInt(currentHealth)}/{maxHealthValue}";
    }

    public Transform Transform()
    {
        return transform;
    }
}
