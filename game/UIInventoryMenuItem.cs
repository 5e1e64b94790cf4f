/*
 * Holds the image and description text that UIInventoryMenu fills for each weapon slot, and logs
 * an error at Start if either is unassigned.
 */
using TMPro;
using UnityEngine;
using UnityEngine.UI;

public class UIInventoryMenuItem : MonoBehaviour
{
    [Header("You need to fill these out!")]
    public Image UIImage;
    public TMP_Text descriptionUI;

    // Start is called before the first frame update
    void Start()
    {
        if (UIImage == null || descriptionUI == null)
        {
            Debug.LogError("weaponImage or textPro isn't loaded on this component! (UIInventoryMenuItemPrefab I think)");
        }
    }
}
