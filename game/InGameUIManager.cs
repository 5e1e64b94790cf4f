/*
 * Drives the in-game menus through a MenuManager. It maps the pause input to pausing, unpausing or
 * stepping back out of a submenu, swaps in the pause, level-up, game-over and win screens, and
 * shows a timed objective notification. Init must run before the pause input does anything, since
 * it creates the input actions and takes GameManager.Instance as the pauser. Opening the pause
 * menu remembers the menu it covers so that closing restores it, while the level-up screen relies
 * on MenuManager's go-back record instead.
 */
using System;
using System.Collections;
using UnityEngine;
using UnityEngine.InputSystem;
using UnityEngine.UI;
using WeaponGA;

public class InGameUIManager : MonoBehaviour
{
    #region SerializeFields

    [SerializeField] MenuManager _menuManager;
    [SerializeField] PauseMenu _pauseMenu;
    [SerializeField] private UILevelUpMenu _levelUpMenu;
    [SerializeField] private GameObject _endScreen;
    [SerializeField] private GameObject _winScreen;
    [SerializeField] private float _notificationDuration = 5f;
    [SerializeField] private GameObject _completeObjectiveNotification;

    #endregion

    #region Fields

    private GameManager _gameManager;
    private GameObject _menuBeforePause;
    private ICanPause _pauser;
    private InputSystem_Actions _controls;
    private Coroutine _notificationRoutine;

    #endregion

    #region Implementation

    public void Init(GameManager gameManager)
    {
        _completeObjectiveNotification.SetActive(false);

        _controls = new InputSystem_Actions();
        // When paused with the pause menu on top, this unpauses; when paused with any other menu
        // on top, such as one opened from the pause menu, it steps back one menu instead. _pauser
        // is read when the input fires, not when the handler is subscribed.
        _controls.UI.Pause.performed += ctx => 
        {
            if (!_pauser.IsPaused())
            {
                _pauser.Pause();
            }
            else
            {
                if (_menuManager.ActiveUI == _pauseMenu.gameObject)
                {
                    _pauser.UnPause();
                }
                else
                {
                    _menuManager.GoBack();
                }
            }
        };
        _controls.UI.Enable();

        _pauser = GameManager.Instance;
    }

    public void ResumeButtonOnClick()
    {
        _pauser.UnPause();
    }

    public void MainMenuButtonOnClick()
    {
        if (GameManager.Instance.IsPaused())
        {
            _pauser.UnPause();
        }

        GameManager.Instance.ToMainMenu();

    }

    public void OpenPauseMenu()
    {
        _menuBeforePause = _menuManager.ActiveUI;
        _menuManager.ChangeActiveUI(_pauseMenu.gameObject);
    }

    public void ClosePauseMenu()
    {
        _menuManager.ChangeActiveUI(_menuBeforePause);
        _menuBeforePause = null;
    }

    /// <summary>
    /// Makes The Game Over Screen Active And Disables Player Controls
    /// </summary>
    public void OpenGameOverScreen()
    {
        // The null-conditional lets this run even if Init has not, and turning off the pause input
        // stops it from changing menus over the end screen.
        _controls?.UI.Pause.Disable();
        _menuManager.ChangeActiveUI(_endScreen);
    }

    public void OpenWinScreen()
    {
        _controls?.UI.Pause.Disable();
        _menuManager.ChangeActiveUI(_winScreen);
    }

    public void OpenLevelUpScreen(bool readOnly)
    {
        _controls.UI.Pause.Disable();
        _menuManager.ChangeActiveUI(_levelUpMenu.gameObject);
        _levelUpMenu.Init(readOnly);
    }

    /// <summary>
    /// Re-enables the pause input turned off in OpenLevelUpScreen, and GoBack returns to whichever
    /// menu was active when the level-up screen was opened.
    /// </summary>
    public void CloseLevelUpScreen()
    {
        _controls.UI.Pause.Enable();
        _menuManager.GoBack();
    }

    public UILevelUpMenu LevelUpMenu { get { return _levelUpMenu; } }

    /// <summary>
    /// Unity can call this before Init creates _controls, hence the null check.
    /// </summary>
    public void OnEnable()
    {
        _controls?.UI.Enable();
    }

    public void OnDisable()
    {
        _controls?.UI.Disable();
    }

    /// <summary>
    /// Makes notification pop-up to notify player of an event
    /// </summary>
    public void ShowObjectiveCompleteNotification()
    {
        if(_completeObjectiveNotification != null)
        {
            _completeObjectiveNotification.SetActive(true);
            // Hides after duration _notificationDuration; a newer notification restarts the timer.
            if (_notificationRoutine != null) StopCoroutine(_notificationRoutine);
            _notificationRoutine = StartCoroutine(WaitThen(_notificationDuration, () =>
            {
                _completeObjectiveNotification.SetActive(false);
            }));
        }
        else
        {
            Debug.Log(_completeObjectiveNotification + " Is Null!");
        }
    }

    /// <summary>
    /// WaitForSeconds uses scaled time, so the countdown stalls while Time.timeScale is zero.
    /// </summary>
    IEnumerator WaitThen(float seconds, Action action)
    {
        yield return new WaitForSeconds(seconds);
        action();
    }

    #endregion
}
