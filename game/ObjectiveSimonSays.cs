/*
 * Runs a color-memory puzzle. The screen blinks a lure until the player comes within
 * activationRadius, then shows a growing random color sequence that the player repeats by stepping
 * on plates that call RegisterPlatePress. Each correct full repeat adds one color, while a wrong
 * plate or an input timeout flashes failColor and replays the same sequence. The flow is a chain
 * of coroutines, and the transitions that start a new phase call StopAllCoroutines first so the
 * showing, timer and result coroutines do not run side by side. Once a repeated sequence reaches
 * the length picked in Start, the objective completes and grants XP.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Rendering.Universal;

[RequireComponent(typeof(Collider2D))]
public class ObjectiveSimonSays : MonoBehaviour, IObjectiveInfo
{
    [Header("Simon Says Settings")]
    public SpriteRenderer screenRenderer;
    public Light2D screenLight;
    public GameObject[] colorPlates;
    public Color[] colors = { Color.red, Color.blue, Color.green, Color.yellow };


    [HideInInspector] public int maxSequenceLengthChosen;
    public float displayTime = 0.8f;
    public float delayBetweenColors = 0.4f;
    public float inputTimeout = 6f;

    [Tooltip("Minimum possible sequence length to win.")]
    public int minSequenceLength = 3;
    [Tooltip("Maximum possible sequence length to win.")]
    public int maxSequenceLength = 7;

    public float activationRadius = 6f;
    [Header("Flash Colors")] 
    public Color successColor = Color.green;
    public Color failColor = Color.red;

    [Header("Flash Feedback")]
    [Tooltip("How many flashes to show on success/failure.")]
    public int feedbackFlashes = 3;
    [Tooltip("Seconds each ON/OFF step of the flash lasts.")]
    public float flashStepDuration = 0.12f;
    [Tooltip("Color shown when the screen is idle.")]
    public Color idleScreenColor = Color.black;

    private readonly List<int> sequence = new List<int>();
    private int playerProgress;
    private bool displayingSequence;
    private bool objectiveCompleted;
    private bool playerInRange;
    private Transform player;
    private Coroutine inputTimerCoroutine;
    private bool waitingForInput;

    [Header("Audio")]
    [Tooltip("AudioSource used for SFX; will be auto-added if missing.")]
    public AudioSource sfxSource;
    [Tooltip("Assets/Audio/Sound Effects/Correct.mp3")]
    public AudioClip correctSfx;
    [Tooltip("Assets/Audio/Sound Effects/Incorrect.mp3")]
    public AudioClip incorrectSfx;

    /// <summary>
    /// Plates read this both to decide whether to forward a press and to pick their tint, so it
    /// must be false while the sequence plays and after completion.
    /// </summary>
    public bool AcceptingInput => waitingForInput && playerInRange && !displayingSequence && !objectiveCompleted;

    private void Awake()
    {
        if (screenRenderer == null)
        {
            var r = GetComponentInChildren<SpriteRenderer>();
            if (r != null) screenRenderer = r;
            else Debug.LogError("ObjectiveSimonSays: No SpriteRenderer assigned!");
        }
        if (screenLight == null)
        {
            var l = GetComponentInChildren<Light2D>();
            if (l != null) screenLight = l;
            else Debug.LogError("ObjectiveSimonSays: No Light2D assigned!");
        }
        if (sfxSource == null)
        {
            sfxSource = GetComponent<AudioSource>();
            if (sfxSource == null) sfxSource = gameObject.AddComponent<AudioSource>();
        }
        // These settings are applied whether the source was assigned, found or added; spatialBlend
        // 0 makes the sound fully 2D.
        sfxSource.playOnAwake = false;
        sfxSource.loop = false;
        sfxSource.spatialBlend = 0f;
    }

    private void Start()
    {
        player = GameManager.Instance.Player.transform;
        // Random.Range on ints excludes its maximum, hence the +1: with 3 and 7 the target is any
        // length from 3 to 7.
        maxSequenceLengthChosen = Random.Range(minSequenceLength, maxSequenceLength + 1);
        Debug.Log($"Simon Says initialized: must complete a sequence of {maxSequenceLengthChosen} steps.");
        StartCoroutine(IntroLoopUntilPlayerArrives());
    }
    
    private void ChangeScreenColor(Color c)
    {
        screenLight.color = c;
        screenRenderer.color = c;
    }

    private IEnumerator IntroLoopUntilPlayerArrives()
    {
        int introColorIndex = Random.Range(0, colors.Length);
        
        while (!playerInRange && !objectiveCompleted)
        {
            // Range is a plain distance check against the player transform, not this object's
            // collider. It runs once per blink cycle, so detection can lag by up to displayTime
            // plus delayBetweenColors.
            if (Vector3.Distance(player.position, transform.position) <= activationRadius)
            {
                playerInRange = true;
                break;
            }
            
            ChangeScreenColor(colors[introColorIndex]);
            yield return new WaitForSeconds(displayTime);
            ChangeScreenColor(idleScreenColor);
            yield return new WaitForSeconds(delayBetweenColors);
        }

        sequence.Clear();
        StartNextRound();
    }

    private void StartNextRound()
    {
        if (objectiveCompleted) return;
        playerProgress = 0;
        // Each round appends one random color to the kept sequence, so round n shows n colors.
        sequence.Add(Random.Range(0, colors.Length));
        StopAllCoroutines();
        StartCoroutine(ShowSequence());
    }


    private IEnumerator ShowSequence()
    {
        displayingSequence = true;
        waitingForInput = false;
        yield return new WaitForSeconds(1f);

        for (int i = 0; i < sequence.Count; i++)
        {
            int index = sequence[i];
            ChangeScreenColor(colors[index]);
            yield return new WaitForSeconds(displayTime);
            ChangeScreenColor(idleScreenColor);
            yield return new WaitForSeconds(delayBetweenColors);
        }

        displayingSequence = false;
        waitingForInput = true;
        // Input opens only after the last color has been shown, and the timeout counts from then.
        StartInputTimeout();
    }

    private void StartInputTimeout()
    {
        if (inputTimerCoroutine != null) StopCoroutine(inputTimerCoroutine);
        // Restarting replaces any running timer so only one countdown exists. Each press calls
        // this too, so inputTimeout limits the gap between presses, not the whole answer.
        inputTimerCoroutine = StartCoroutine(InputTimeoutTimer());
    }

    private IEnumerator InputTimeoutTimer()
    {
        float timer = inputTimeout;
        while (timer > 0f && waitingForInput && !objectiveCompleted)
        {
            timer -= Time.deltaTime;
            yield return null;
        }

        // Failure fires only if time ran out while input was still expected. Leaving the loop
        // because a press ended the round or the objective completed does nothing.
        if (timer <= 0f && waitingForInput)
        {
            waitingForInput = false;
            StopAllCoroutines();
            yield return StartCoroutine(HandleRoundResult(false));
        }
    }

    public void RegisterPlatePress(int colorIndex)
    {
        if (displayingSequence || objectiveCompleted || !playerInRange) return;
        if (!waitingForInput) return;


        AudioManager.Instance.PlayGlobalSFX(GlobalSound.ButtonClick);
        
        StartInputTimeout();

        // playerProgress indexes the next expected color. With sequence [2,0,1], pressing 2 moves
        // it to 1, and reaching 3 ends the round as a success.
        if (colorIndex == sequence[playerProgress])
        {
            playerProgress++;
            if (playerProgress >= sequence.Count)
            {
                waitingForInput = false;
                StopAllCoroutines();
                StartCoroutine(HandleRoundResult(true));
            }
        }
        else
        {
            waitingForInput = false;
            StopAllCoroutines();
            StartCoroutine(HandleRoundResult(false));
        }
    }

    private IEnumerator HandleRoundResult(bool success)
    {
        // Sound only if the screen is visible
        if (AudioManager.Instance != null && sfxSource != null && screenRenderer.isVisible)
        {
            sfxSource.clip = success ? correctSfx : incorrectSfx;
            if (sfxSource.clip != null)
                AudioManager.Instance.PlaySFX(sfxSource);
        }

        yield return StartCoroutine(FlashColor(success ? successColor : failColor, feedbackFlashes));

        if (success)
        {
            // Completion is checked against the length just repeated, so with
            // maxSequenceLengthChosen 4 the fourth successful round completes it.
            if (sequence.Count >= maxSequenceLengthChosen)
            {
                CompleteObjective();
                yield break;
            }

            yield return new WaitForSeconds(0.5f);
            StartNextRound();
        }
        else
        {
            yield return new WaitForSeconds(0.4f);
            RestartSequence();
        }
    }

    /// <summary>
    /// Replays the current sequence without adding a color, and resets progress so the player
    /// starts again from its first entry.
    /// </summary>
    private void RestartSequence()
    {
        playerProgress = 0;
        waitingForInput = false;
        StopAllCoroutines();
        StartCoroutine(ShowSequence());
    }

    /// <summary>
    /// Takes flashes × 2 × flashStepDuration; the defaults give 3 × 2 × 0.12 = 0.72 seconds.
    /// </summary>
    private IEnumerator FlashColor(Color flashColor, int flashes)
    {
        ChangeScreenColor(idleScreenColor);


        for (int i = 0; i < flashes; i++)
        {
            ChangeScreenColor(flashColor);
            yield return new WaitForSeconds(flashStepDuration);
            ChangeScreenColor(idleScreenColor);
            yield return new WaitForSeconds(flashStepDuration);
        }
    }

    private void CompleteObjective()
    {
        // The guard makes repeat calls grant XP and play the sound only once.
        if (objectiveCompleted) return;
        objectiveCompleted = true;
        ChangeScreenColor(successColor);

        AudioManager.Instance.PlayGlobalSFX(GlobalSound.CompleteObjective);
        
        GameManager.Instance.ObjectiveManager.GrantObjectiveXP(ObjectiveNames.SimonSays);
    }

    public ObjectiveNames Name() => ObjectiveNames.SimonSays;

    /// <summary>
    /// Count is the current round's length, so during the first round this reads 1 out of the
    /// target.
    /// </summary>
    public string StatusText() => $"Simon Says Progress: {sequence.Count}/{maxSequenceLengthChosen}";

    public Transform Transform() => transform;
}
