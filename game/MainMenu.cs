/*
 * Records the player's level and character choices from menu buttons and loads the chosen level's
 * scene. Each Select method writes the choice to this instance and to RuntimeSelections. Character
 * picks also set the static SelectedVisualPrefab, which, being static, stays set after the scene
 * changes. StartGame looks up the scene name for the level picked last.
 */
using UnityEngine;
using UnityEngine.SceneManagement;
using System.Collections.Generic;
using WeaponGA;

/// <summary>
/// MainMenu has backend logic for user selections in main menu and starts the game
/// </summary>
public class MainMenu : MonoBehaviour
{
    #region SerializeFields
    /// <summary>
    /// Maps each level to its scene name; Terra loads the scene named Jungle, so the enum name and
    /// the scene name need not match.
    /// </summary>
    readonly Dictionary<LevelName, string> _sceneNameDict;

    LevelName _selectedLevel;
    CharacterName _selectedCharacter;

    public static RuntimeAnimatorController SelectedAnimator;
    public RuntimeAnimatorController astronautAnimator;
    public RuntimeAnimatorController ghostAnimator;

    public static GameObject SelectedVisualPrefab;
    public GameObject astronautVisualPrefab;
    public GameObject ghostVisualPrefab;
    public GameObject knightVisualPrefab;

    /// <summary>
    /// Determines which level the player will play on
    /// </summary>
    public static LevelName SelectedLevel { get; private set; }

    /// <summary>
    /// Determines which character the player will play as
    /// </summary>
    public static CharacterName SelectedCharacter { get; private set; }

    #endregion

    #region Implementation

    public void SelectMars()
    {
        _selectedLevel = LevelName.Mars;
        RuntimeSelections.SelectedLevel = _selectedLevel;
    }

    public void SelectNeptune()
    {
        _selectedLevel = LevelName.Neptune;
        RuntimeSelections.SelectedLevel = _selectedLevel;
    }

    public void SelectTerra()
    {
        _selectedLevel = LevelName.Terra;
        RuntimeSelections.SelectedLevel = _selectedLevel;
    }

    public void SelectAstronaut()
    {
        Debug.Log("Select Astronaut");
        SelectedVisualPrefab = astronautVisualPrefab;

        _selectedCharacter = CharacterName.Astronaut;
        RuntimeSelections.SelectedCharacter = _selectedCharacter;
    }

    public void SelectGhost()
    {
        Debug.Log("Select Ghost");
        SelectedVisualPrefab = ghostVisualPrefab;

        _selectedCharacter = CharacterName.Ghost;
        RuntimeSelections.SelectedCharacter = _selectedCharacter;
    }

    public void SelectKnight()
    {
        Debug.Log("Select Knight");
        SelectedVisualPrefab = knightVisualPrefab;

        _selectedCharacter = CharacterName.Knight;
        RuntimeSelections.SelectedCharacter = _selectedCharacter;
    }

    /// <summary>
    /// Starts the game using the selected character on the on selected level
    /// </summary>
    public void StartGame()
    {
        // LoadSceneAsync returns at once and the scene switches when loading completes; a level
        // missing from _sceneNameDict makes the indexer throw.
        SceneManager.LoadSceneAsync(_sceneNameDict[_selectedLevel]);
    }

    public void QuitButtonClick()
    {
        Application.Quit();
    }

    #endregion

    public MainMenu()
    {
        // Filled in the constructor because the field is readonly; each of the three levels that
        // has a Select method has an entry.
        _sceneNameDict = new()
        {
            { LevelName.Mars, "Mars" },
            { LevelName.Neptune, "Neptune" },
            { LevelName.Terra, "Jungle"}
        };
    }
}
