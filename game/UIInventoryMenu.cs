/*
 * Fills the inventory menu with one item per weapon slot, showing each weapon's sprite and a text
 * summary of its current config. The items are instantiated from a prefab only once, on the first
 * enable, and their count comes from the inventory's MaxWeapons. Every later enable only rewrites
 * their contents from the live weapon list. GameManager.Instance and its WeaponInventory must
 * exist before the menu is first shown.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using WeaponGA;

/// <summary>
/// UIInventoryMenu manages the visuals of displaying the player's weapons and their descriptions in the inventory menu. 
/// </summary>
public class UIInventoryMenu : MonoBehaviour
{
    #region Serialized Fields
    [SerializeField] GameObject _weaponDisplayPrefab;

    [SerializeField] float _startXFromLeft = 20;

    [SerializeField] float _displayAlpha = .8f;

    [SerializeField] ScrollRect _scrollRect;
    #endregion

    #region Private Fields

    IReadOnlyList<WeaponController> _weapons;

    WeaponInventory _inventory;

    //Holds internal UIWeaponDisplay weapon displays that are instantiated from the serialized weaponDisplayPrefab
    List<UIInventoryMenuItem> _weaponDisplays = new();

    /// <summary>
    /// Keeps the item prefabs from being instantiated again each time OnEnable runs.
    /// </summary>
    bool isInitialized;
    int _maxWeapons;

    #endregion

    #region Implementation

    void Initialize()
    {
        _inventory = GameManager.Instance.WeaponInventory;
        _weapons = _inventory.Weapons;
        _maxWeapons = _inventory.MaxWeapons;

        //Instantiate the weapon display prefabs
        for (int i = 0; i < _maxWeapons; i++)
        {
            var itemGO = Instantiate(_weaponDisplayPrefab, transform);
            var menuItem = itemGO.GetComponent<UIInventoryMenuItem>();
            _weaponDisplays.Add(menuItem);
        }

        isInitialized = true;
    }

    private void OnEnable()
    {
        if (!isInitialized)
        {
            Initialize();
        }

        RefreshInventoryUI();
    }

    /// <summary>
    /// Assigns the new weapons to the displays
    /// </summary>
    private void RefreshInventoryUI()
    {
        // Stops at the shorter of the weapon list and the item list; items past the last weapon
        // keep whatever they showed before.
        for (int i = 0; i < _weapons.Count && i < _weaponDisplays.Count; i++)
        {
            MatchImageFromSpriteRenderer(_weaponDisplays[i].UIImage, _weapons[i].SpriteRenderer, _displayAlpha);
            _weaponDisplays[i].UIImage.preserveAspect = true;

            string weaponDescription = "";
            WeaponConfig weaponConfig = _weapons[i].CurrentConfig;

            // Add description of weapon into description box
            weaponDescription += "Element: " + weaponConfig.Element.ToString().TrimEnd()
                                + "\tFire Rate: " + weaponConfig.Cooldown.ToString("F2")
                                + "\nDamage: " + weaponConfig.Damage.ToString()
                                + "\t\tKnockback: " + weaponConfig.Knockback.ToString("F2")
                                + "\nType: " + weaponConfig.WeaponType.ToString();
            // Tabs line the values up into two columns, and F2 prints two decimals, so a Range of
            // 3.5 shows as 3.50. Ranged weapons add range and spread, while melee weapons add
            // their pattern, plus degrees for Arc or lunge distance for Thrust.
            if (weaponConfig.WeaponType == WeaponType.Ranged)
            {
                weaponDescription += "\nRange: " + weaponConfig.Range.ToString("F2")
                                     + "\t\tSpread: " + weaponConfig.Spread.ToString();
            }
            else
            {
                weaponDescription += "\nPattern: " + weaponConfig.MeleePattern.ToString();
                if(weaponConfig.MeleePattern == MeleePattern.Arc)
                {
                    weaponDescription += "\t\tDegrees: " + weaponConfig.Arc_ArcDegrees.ToString("F2");
                }
                else if(weaponConfig.MeleePattern == MeleePattern.Thrust)
                {
                    weaponDescription += "\tDistance: " + weaponConfig.Thrust_LungeDistance.ToString("F2");
                }
            }

            _weaponDisplays[i].descriptionUI.text = weaponDescription;
        }
    }

    /// <summary>
    /// Used to assign the SpriteRender's sprite (and color) to the UI image with a desired alpha value.
    /// </summary>
    private void MatchImageFromSpriteRenderer(Image image, SpriteRenderer spriteRenderer, float newAlpha)
    {
        // Copies the sprite and tint but overrides the alpha, so a renderer colored (1, 0, 0, 1)
        // with the default _displayAlpha gives an image colored (1, 0, 0, 0.8).
        image.sprite = spriteRenderer.sprite;
        Color newColor = spriteRenderer.color;
        newColor.a = newAlpha;
        image.color = newColor;
    }
    #endregion
}
