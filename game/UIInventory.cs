using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// private class
/// </summary>
class UIWeaponDisplay
{
    /// <summary>
    /// Reference to the RectTransform of the display, used to set relative position
    /// </summary>
    public RectTransform rectTransform;

    /// <summary>
    /// Reference to the image component of display
    /// </summary>
    public Image image;

    public UIWeaponDisplay(RectTransform rectTransform, Image image)
    {
        this.rectTransform = rectTransform;
        this.image = image;
    }

}

/// <summary>
/// UIInventory manages the visuals of displaying the player's weapon in inventory at the bottom right corner of screen. 
/// </summary>
public class UIInventory : MonoBehaviour
{
    #region Serialized Fields
    [SerializeField] GameObject _weaponDisplayPrefab;

    [SerializeField] float _displayGap = 10;

    [SerializeField] float _displayAlpha = .8f;

    #endregion

    #region Private Fields

    /// <summary>
    /// Held as a live read-only view, so a refresh sees the current list without copying it.
    /// </summary>
    IReadOnlyList<WeaponController> _weapons;

    WeaponInventory _inventory;

    //Holds internal UIWeaponDisplay weapon displays that are instantiated from the serialized weaponDisplayPrefab
    List<UIWeaponDisplay> _weaponDisplays = new();

    int _maxWeapons;

    #endregion

    #region Implementation

    void Start()
    {
        _inventory = GameManager.Instance.WeaponInventory;
        _weapons = _inventory.Weapons;
        _maxWeapons = _inventory.MaxWeapons;
        // Only weapon updates refresh the bar; slots stay empty until the first update fires.
        _inventory.OnWeaponsUpdate += RefreshInventoryUI;

        //Instantiate the weapon display prefabs
        for (int i = 0; i < _maxWeapons; i++)
        {
            var wdGO = Instantiate(_weaponDisplayPrefab, transform);
            var rectTrans = wdGO.GetComponent<RectTransform>();
            var image = wdGO.GetComponent<Image>();
            _weaponDisplays.Add(new UIWeaponDisplay(rectTrans, image));


            //Manually set coordinates so that display positions are accurate
            rectTrans.anchoredPosition += new Vector2(_displayGap + (i * (_displayGap + rectTrans.rect.width)), 0);
        }
    }

    /// <summary>
    /// Assigns the new weapons to the displays
    /// </summary>
    private void RefreshInventoryUI()
    {
        // Bounded by both counts so extra weapons past the slot count are not drawn; slots beyond
        // the weapon count keep their old sprite.
        for (int i = 0; i < _weapons.Count && i < _weaponDisplays.Count; i++)
        {
            MatchImageFromSpriteRenderer(_weaponDisplays[i].image, _weapons[i].SpriteRenderer, _displayAlpha);
            _weaponDisplays[i].image.preserveAspect = true;
        }
    }

    /// <summary>
    /// Used to assign the SpriteRender's sprite (and color) to the UI image with a desired alpha value.
    /// </summary>
    private void MatchImageFromSpriteRenderer(Image image, SpriteRenderer spriteRenderer, float newAlpha)
    {
        image.sprite = spriteRenderer.sprite;
        Color newColor = spriteRenderer.color;
        // Keeps the sprite's tint but uses a fixed alpha so every slot shows the same
        // transparency.
        newColor.a = newAlpha;
        image.color = newColor;
    }
    #endregion
}
