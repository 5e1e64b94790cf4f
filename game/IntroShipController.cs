/*
 * Runs the intro landing and the exit flight of the player's ship. Start places the ship below the
 * camera view and hides and disables the player; Update moves it toward the world origin until it
 * lands, which restores the player and sets hasLanded, the flag GameManager waits on before
 * showing level-ups. After landing, the player touching the ship starts ExfilSequence once if the
 * objectives allow it; the coroutine hides the player, flies the ship upward and calls
 * GameManager.Win.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class IntroShipController : MonoBehaviour
{
    [Header("Ship Sprites")]
    public Sprite flyingSprite;
    public Sprite landedSprite;

    [Header("Player")]
    GameObject player;
    PlayerController playerController;
    Renderer[] playerRenderers;           // For hiding renderers
    Collider[] playerColliders;   // For disabling colliders

    public WeaponInventory weaponInventory;

    [Header("Settings")]
    public float speed = 3f;
    public float exfilSpeed = 4f;
    public float exfilDuration = 3f; // rise for 3 sec then "win"
    private Vector3 landingPoint = Vector3.zero;

    private SpriteRenderer sr;
    public bool hasLanded = false;
    private bool exfilInProgress = false;

    void Start()
    {
        sr = GetComponent<SpriteRenderer>();
        sr.sprite = flyingSprite;

        // Viewport y of -0.2 lies below the bottom of the main camera's view; z 10 is the distance
        // in front of it.
        transform.position = Camera.main.ViewportToWorldPoint(new Vector3(0.5f, -0.2f, 10f));

        // Get player references
        player = GameManager.Instance.Player;

        playerController = player.GetComponent<PlayerController>();
        // Inactive children are included so every renderer and collider can be toggled back on.
        playerRenderers = player.GetComponentsInChildren<Renderer>(true);
        playerColliders = player.GetComponentsInChildren<Collider>(true);

        // Disable player control initially
        SetPlayerEnabled(false);
    }

    void Update()
    {
        if (!hasLanded)
            MoveToLandingPoint();
    }

    void MoveToLandingPoint()
    {
        transform.position = Vector3.MoveTowards(transform.position, landingPoint, speed * Time.deltaTime);

        // MoveTowards never overshoots, so the ship reaches the 0.1 threshold and lands instead of
        // oscillating.
        if (Vector3.Distance(transform.position, landingPoint) < 0.1f)
        {
            LandShip();
        }
    }

    void LandShip()
    {
        hasLanded = true;
        sr.sprite = landedSprite;

        SetPlayerEnabled(true); // enable control AFTER landing
    }

    void SetPlayerEnabled(bool enabled)
    {
        if (playerController != null)
            playerController.enabled = enabled;

        foreach (var col in playerColliders)
            col.enabled = enabled;

        foreach (var r in playerRenderers)
            r.enabled = enabled;

    }

    void OnTriggerEnter2D(Collider2D other)
    {
        if (!hasLanded) return;

        // prevent re-triggering after exfil starts
        if (exfilInProgress) return;

        if (other.gameObject != player) return;

        // An empty CompleteObjectives dictionary lets the player leave at once; otherwise
        // GameManager.AllObjectivesComplete must be true.
        if (GameManager.Instance.CompleteObjectives.Count > 0 && !AllObjectivesComplete()) return;

        StartCoroutine(ExfilSequence());
    }

    bool AllObjectivesComplete()
    {
        return GameManager.Instance.AllObjectivesComplete;
    }


    // ===============================
    //    MAIN EXFIL LOGIC HERE
    // ===============================
    IEnumerator ExfilSequence()
    {
        exfilInProgress = true;

        // Freeze player movement input
        playerController.ForceStopImmediately();
        player.GetComponent<Rigidbody2D>().linearVelocity = Vector2.zero;

        weaponInventory.gameObject.SetActive(false);

        // Turn off player visuals/collider
        player.GetComponent<Collider2D>().enabled = false;
        SetPlayerEnabled(false);

        // Change sprite to FLYING again
        sr.sprite = flyingSprite;

        // Move upward for exfil duration
        float timer = 0f;
        // Rises exfilSpeed units per scaled second for exfilDuration seconds, 12 units with the
        // defaults 4 and 3, before Win freezes time and opens the win screen.
        while (timer < exfilDuration)
        {
            transform.position += Vector3.up * exfilSpeed * Time.deltaTime;
            timer += Time.deltaTime;
            yield return null;
        }

        // Trigger win
        GameManager.Instance.Win();
    }
}
