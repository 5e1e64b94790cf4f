using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// MenuManager handles changing active menus and going back from menus
/// </summary>
public class MenuManager : MonoBehaviour
{
    /// <summary>
    /// Must be assigned in the inspector; its parent is treated as the root that holds every menu.
    /// </summary>
    public GameObject ActiveUI;

    /* 
     * A dictionary keeping track of menus to be returned to.
     * Anytime menu is changed to, the previous going back menu is added to dict. 
     * When returning from a menu, the previous menu is removed from the dict.
     */
    Dictionary<GameObject, GameObject> _goBackTargets = new();

    /// <summary>
    /// Hides every sibling menu and then shows only ActiveUI, so one menu is visible at start.
    /// </summary>
    public void Start()
    {
        if (ActiveUI == null)
        {
            Debug.LogError("You must assign an active UI to MenuManager.");
        }

        // Still runs after the error above, so a missing ActiveUI throws here.
        Transform UIRoot = ActiveUI.transform.parent;

        for (int i = 0; i < UIRoot.transform.childCount; i++)
        {
            UIRoot.transform.GetChild(i).gameObject.SetActive(false);
        }

        ActiveUI.SetActive(true);
    }

    /// <summary>
    /// Changes active menus to new desired menu - intended to be used with Play button, Start Button, Quit Button etc.
    /// </summary>
    public void ChangeActiveUI(GameObject targetUI)
    {
        // Leaves out a self-link so going back never loops to the same menu; opening a menu again
        // overwrites its earlier back target.
        if (targetUI != ActiveUI)
        {
            _goBackTargets[targetUI] = ActiveUI;
        }

        ActiveUI.SetActive(false);
        ActiveUI = targetUI;
        targetUI.SetActive(true);
    }

    /// <summary>
    /// Changes active menu to previous menu - intended to be used with Back buttons
    /// </summary>
    public void GoBack()
    {
        // The entry is removed on the way back, so going back twice from the same menu needs a new
        // ChangeActiveUI in between.
        if (_goBackTargets.TryGetValue(ActiveUI, out var target))
        {
            _goBackTargets.Remove(ActiveUI);
            ActiveUI.SetActive(false);
            ActiveUI = target;
            target.SetActive(true);
        }
        else
        {
            Debug.LogError("No previous UI to go to!");
        }
    }
}
