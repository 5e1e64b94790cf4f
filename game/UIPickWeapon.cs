/*
 * A level-up choice slot with a preview image, a label, and its own button, fetched on Awake.
 */
using TMPro;
using UnityEngine;
using UnityEngine.UI;

[RequireComponent(typeof(Button))]
public class UIPickWeapon : MonoBehaviour
{
    public Image weaponImage;
    public TMP_Text tmpText;
    public Button Button;

    private void Awake()
    {
        Button = GetComponent<Button>();
    }
}
