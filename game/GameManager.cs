/*
 * Coordinates one game scene. Awake sets the static Instance and applies the menu's chosen visual
 * prefab and character stats to the child player, and Start spawns the in-game UI, hooks GARunner
 * offers and queues a first level-up. AddXP turns XP into queued level-ups, and Update releases
 * one per frame only while time runs and the intro ship has landed. HandleLevelUp freezes time and
 * starts the GA, whose offers open the level-up menu until CloseLevelUp restores time. Pausing,
 * level-ups and ending the game all save or restore the shared _timeScaleBeforePause.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.SceneManagement;
using WeaponGA;

public class GameManager : MonoBehaviour, ICanPause
{

    public static GameManager Instance;
    public GameObject Player;
    public WeaponInventory WeaponInventory;
    public GARunner GARunner;
    public ObjectiveManager ObjectiveManager;
    public InGameUIManager UIManager;
    private bool _isPaused = false;
    public Camera Camera;
    public InGameUIManager UIManagerPrefab;

    public List<ObjectiveNames> CurrentObjectiveNames
    {
        get
        {
            if (ObjectiveManager == null)
                return new List<ObjectiveNames>();
            return ObjectiveManager.activeObjectiveNames;
        }
    }
    public Dictionary<ObjectiveNames, bool> CompleteObjectives => ObjectiveManager.CompleteObjectives;


    private const float DEFAULT_TIME_SCALE = 1f;
    /// <summary>
    /// Value restored after a pause, level-up or game end; starting at 1 means a restore before any
    /// freeze runs at normal speed.
    /// </summary>
    private float _timeScaleBeforePause = DEFAULT_TIME_SCALE;
    [Header("Character Visual Prefabs")]
    public GameObject AstronautVisualPrefab;
    public GameObject GhostVisualPrefab;
    public GameObject KnightVisualPrefab;
    [Header("XP Scaling Settings")]
    [SerializeField] private float xpScaleCoefficient = 5f;

    private int _currentXP = 0;
    private int _currentLVL = 1;
    private int _nextLVLXP = 25;
    private int _totalXP = 0;

    public bool IsGameEnded { get; private set; } = false;



    // XP Access
    public int CurrentXP => _currentXP;
    public int CurrentLVL => _currentLVL;
    public int NextLVLXP => _nextLVLXP;

    private int _levelUpsQueued = 0;

    public static event Action OnObjectiveChanged;

    private Vector2 _lastScreenSize;
    public static event Action OnScreenSizeChanged;

    public IntroShipController IntroShipController;
    public bool AllObjectivesComplete;

    public List<IObjectiveInfo> GetCurrentObjectivesInfo()
    {
        List<IObjectiveInfo> infos = new List<IObjectiveInfo>();

        if (ObjectiveManager == null || ObjectiveManager.spawnedObjectives == null)
            return infos;

        foreach (var objGO in ObjectiveManager.spawnedObjectives)
        {
            // Destroyed GameObjects compare equal to null under Unity's operator, so removed
            // objectives are skipped.
            if (objGO != null && objGO.TryGetComponent<IObjectiveInfo>(out var info))
                infos.Add(info);
        }

        return infos;
    }

    private void Awake()
    {
        Instance = this;

        // Filled in Awake so the player reference is ready before IntroShipController.Start reads
        // it through Instance; a PlayerController must exist among the children.
        Player = GetComponentInChildren<PlayerController>().gameObject;
        var appearance = Player.GetComponent<CharacterAppearance>();
        if (appearance != null && MainMenu.SelectedVisualPrefab != null)
        {
            appearance.SetVisualPrefab(MainMenu.SelectedVisualPrefab);
            appearance.Apply();

            // Apply character archetype stats
            CharacterDefinition def = appearance.GetDefinition();

            // Archetype speed and health are applied only when a visual prefab was chosen and it
            // yields a definition; otherwise the player keeps its scene values.
            if (def != null)
            {
                Player.GetComponent<PlayerController>().SetBaseSpeed(def.data.moveSpeed);

                Player.GetComponent<PlayerStats>().Health = def.data.maxHealth;

                Debug.Log($"Applied stats for: {def.data.characterName}");
            }
        }

        Debug.Log("Selected animator: " + MainMenu.SelectedAnimator);
    }

    private void Start()
    {
        var appearance = Player.GetComponent<CharacterAppearance>();
        if (appearance != null && MainMenu.SelectedVisualPrefab != null)
        {
            appearance.SetVisualPrefab(MainMenu.SelectedVisualPrefab);
            appearance.Apply();
            Debug.Log("Applied visual prefab: " + MainMenu.SelectedVisualPrefab.name);
        }
        else
        {
            Debug.LogWarning("GameManager: appearance or SelectedVisualPrefab is null.");
        }


        WeaponInventory = GetComponentInChildren<WeaponInventory>();
        if (_isPaused)
        {
            Debug.LogError("Game is paused. Fix it.");
            UnPause();
        }
        Time.timeScale = DEFAULT_TIME_SCALE;

        _lastScreenSize = new Vector2(Screen.width, Screen.height);

        UIManager = Instantiate(UIManagerPrefab, transform).GetComponent<InGameUIManager>();
        UIManager.Init(this);

        var assembler = FindAnyObjectByType<WeaponAssembler>();
        UIManager.LevelUpMenu.InjectAssembler(assembler);



        if (GARunner != null)
        {
            GARunner.OnOffersReady += HandleWeaponOffersReady;
        }

        // Queued at once, but Update holds it until the intro ship has landed.
        QueueImmediateLevelUp();
    }

    private void Update()
    {
        WeaponInventory.transform.position = Player.transform.position;

        if (Screen.width != _lastScreenSize.x || Screen.height != _lastScreenSize.y)
        {
            OnScreenSizeChanged?.Invoke();
            _lastScreenSize = new Vector2(Screen.width, Screen.height);
        }

        // At most one queued level-up per frame; HandleLevelUp sets the time scale to 0, so the
        // next one waits for CloseLevelUp, and the 0.05 threshold also holds them back while
        // paused or after EndGame.
        if (Time.timeScale > 0.05 && _levelUpsQueued > 0 && IntroShipController.hasLanded)
        {
            _levelUpsQueued--;
            HandleLevelUp();
        }
    }
    public IObjectiveInfo GetCurrentObjectiveInfo()
    {
        // Only the first spawned objective is checked; an empty list, a destroyed first entry or
        // one without IObjectiveInfo gives null.
        if (ObjectiveManager == null || ObjectiveManager.spawnedObjectives.Count == 0)
            return null;

        GameObject firstObjective = ObjectiveManager.spawnedObjectives[0];
        if (firstObjective != null && firstObjective.TryGetComponent<IObjectiveInfo>(out var info))
            return info;

        return null;
    }

    public void Pause()
    {
        if (_isPaused) return;
        _timeScaleBeforePause = Time.timeScale;
        Time.timeScale = 0;
        _isPaused = true;
        UIManager.OpenPauseMenu();
    }

    public void UnPause()
    {
        // When not flagged as paused, this only acts if time is frozen anyway, logging an error
        // and restoring the saved scale; otherwise it returns.
        if (!_isPaused)
        {
            if (Time.timeScale == 0)
            {
                Debug.LogError("Time is paused even though game is unpaused, this should not happen, please fix this error... Unpausing for now");
            }
            else
            {
                return;
            }
        }
        Time.timeScale = _timeScaleBeforePause;
        _isPaused = false;
        UIManager.ClosePauseMenu();
    }

    public bool IsPaused()
    {
        return _isPaused;
    }

    public void ToMainMenu()
    {
        if (_isPaused)
            UnPause();

        // Time.timeScale is global and survives scene loads, so it is set back to 1 before the
        // menu loads.
        Time.timeScale = DEFAULT_TIME_SCALE;
        SceneManager.LoadSceneAsync("Main Menu");
    }

    public PlayerStats GetPlayerStats()
    {
        return Player.GetComponent<PlayerStats>();
    }

    public void EndGame(bool win = false)
    {
        IsGameEnded = true;
        _timeScaleBeforePause = Time.timeScale;
        Time.timeScale = 0;



        if (win)
        {
            UIManager.OpenWinScreen();
        }
        else
        {
            UIManager.OpenGameOverScreen();

        }
    }

    public void AddXP(int amount)
    {
        _currentXP += amount;
        _totalXP += amount;
        int levelUpCount = 0;

        // Example with coefficient 5: at 0 XP and threshold 25, AddXP(30) levels once, leaves 5 XP
        // and sets the threshold to round(5 × √30) = 27. The threshold follows total XP, not the
        // reduced current XP.
        while (_currentXP >= _nextLVLXP)
        {
            Debug.Log("levelUpCount: " + levelUpCount + " currentLVL: " + _currentLVL + " _nextLVLXP: " + _nextLVLXP);
            levelUpCount++;
            _currentLVL++;
            _currentXP -= _nextLVLXP;
            _nextLVLXP = Mathf.RoundToInt(xpScaleCoefficient * Mathf.Sqrt(_totalXP));
            Debug.Log($"Level Up! Now level {_currentLVL} — Next Level at {_nextLVLXP} XP");
        }

        _levelUpsQueued += levelUpCount;
    }

    private void HandleLevelUp()
    {
        // The current scale becomes the restore value only when the stored one exceeds 0.1;
        // otherwise the stored value is kept for CloseLevelUp.
        if (_timeScaleBeforePause > 0.1f)
        {
            _timeScaleBeforePause = Time.timeScale;
        }
        Time.timeScale = 0;
        AudioManager.Instance.PlayGlobalSFX(GlobalSound.LevelUp);
        // The menu opens when GARunner raises OnOffersReady, which is handled in
        // HandleWeaponOffersReady.
        StartCoroutine(GARunner.RunGA());
    }

    private void HandleWeaponOffersReady(IReadOnlyList<WeaponConfig> offers, bool readOnly)
    {
        // A fresh composer and System.Random are made for each batch; the composer combines the
        // offers with the GA settings and current inventory, and readOnly is passed on to the
        // screen.
        var composer = new LevelUpOfferComposer(new System.Random(), GARunner.Settings, WeaponInventory);
        UIManager.LevelUpMenu.SetPendingOffers(composer.Compose(offers));
        UIManager.OpenLevelUpScreen(readOnly);
    }

    public void CloseLevelUp()
    {
        Time.timeScale = _timeScaleBeforePause;
        UIManager.CloseLevelUpScreen();
    }

    public void Win()
    {
        EndGame(true);
    }

    private void QueueImmediateLevelUp()
    {
        _levelUpsQueued++;
    }

    public static void InvokeOnObjectiveChanged(bool completedObjective = false)
    {
        OnObjectiveChanged?.Invoke();
        if (completedObjective && Instance != null && Instance.UIManager != null)
        {
            Instance.UIManager.ShowObjectiveCompleteNotification();
        }
        else
        {
            Debug.Log("Something was null at InvokeOnObjectiveChanged");
        }
    }




}
