/*
 * Shows the level-up choices as a vertical column of pooled button slots and turns a click into
 * either a new weapon or an upgrade. SetPendingOffers copies the offers in, then Init lays them
 * out, fills each slot's sprite and text, and wires a click handler. New-weapon previews are built
 * through the injected assembler and discarded after their sprite is read. A click logs the
 * choice, equips or applies it, closes the level-up screen through the game manager and plays a
 * click sound; a shared flag lets only one click per open take effect.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class UILevelUpMenu : MonoBehaviour
{
    #region Public / Inspector Fields
    [Header("UI Slots")]
    private List<UIPickWeapon> _weaponContainers = new List<UIPickWeapon>();

    [Header("Scene refs")]
    private WeaponAssembler _weaponAssembler;
    [SerializeField] private Transform _previewStagingParent;

    [SerializeField] private UIPickWeapon _weaponContainerPrefab;
    [SerializeField] RectTransform _background;

    /// <summary>
    /// Copy of the offers for the current open; new-weapon click handlers read from it by index at
    /// click time.
    /// </summary>
    private readonly List<LevelUpOption> _currentDisplayedOptions = new List<LevelUpOption>(3);
    #endregion

    #region private
    private RectTransform _containerRect;
    private UpgradeLogger _upgradeLogger;
    /// <summary>
    /// Set by the first accepted click and cleared by each Init, so one open yields at most one
    /// pick.
    /// </summary>
    private bool _pickedWeapon = false;
    private bool _setup = false;
    #endregion

    #region Unity Callbacks
    /// <summary>
    /// Runs once, on the first Init: it measures slot height from the prefab and pools ten hidden
    /// slots under this menu, which bounds how many offers one open can show.
    /// </summary>
    private void Setup()
    {
        _setup = true;
        _containerRect = _weaponContainerPrefab.GetComponent<RectTransform>();
        _upgradeLogger = new UpgradeLogger();

        for (int i = 0; i < 10; i++)
        {
            UIPickWeapon option = Instantiate(_weaponContainerPrefab, this.transform);
            option.gameObject.SetActive(false);
            _weaponContainers.Add(option);
        }


    }
    #endregion

    #region Public API
    /// <summary>
    /// Cache the offers for this open. Must be called BEFORE <see cref="Init"/> reads them.
    /// </summary>
    public void SetPendingOffers(IReadOnlyList<LevelUpOption> offers)
    {
        // Clearing first means a null list leaves zero offers rather than the previous open's
        // offers.
        _currentDisplayedOptions.Clear();
        if (offers != null)
            for (int i = 0; i < offers.Count; i++) _currentDisplayedOptions.Add(offers[i]);
    }

    public void Init(bool readOnly)
    {
        if (!_setup)
            Setup();

        _pickedWeapon = false;

        // Resets every pooled slot to hidden and non-clickable, so slots beyond this open's offer
        // count stay off and a read-only open never enables a button.
        foreach (UIPickWeapon weaponTemplate in _weaponContainers)
        {
            if (weaponTemplate == null)
            {
                Debug.LogError("A weapon slot is null for some reason");
                continue;
            }

            weaponTemplate.gameObject.SetActive(true);
            weaponTemplate.Button.interactable = false;
            weaponTemplate.gameObject.SetActive(false);
        }

        if (_currentDisplayedOptions.Count == 0)
        {
            Debug.LogWarning("[UILevelUpMenu] Init called but no offers were set. Did you forget SetPendingOffers() before OpenLevelUpScreen()?");
        }

        // Splits the spare background height evenly above and below each slot and stacks the slots
        // upward, centered on the background. Example: a background of 600, a slot of 100 and
        // three offers give spare 300, spacing 50 and step 200, so the slots sit at -200, 0 and
        // 200. With zero offers the division gives a non-finite spacing, but no slot is placed.
        float maxHeight = _background.rect.height;
        float containerHeights = _containerRect.rect.height * _currentDisplayedOptions.Count;
        float availableSpacingHeight = maxHeight - containerHeights;
        float optionSpacing = availableSpacingHeight / (2 * _currentDisplayedOptions.Count);

        float actualContainerHeight = _containerRect.rect.height + optionSpacing * 2;
        float heightOffset = actualContainerHeight / 2;

        float currHeight = -(maxHeight / 2) + heightOffset;
        for (int i = 0; i < _currentDisplayedOptions.Count; i++)
        {
            UIPickWeapon option = _weaponContainers[i];
            option.gameObject.SetActive(true);

            option.GetComponent<RectTransform>().anchoredPosition = new Vector2(0, currHeight);
            currHeight += actualContainerHeight;

            LevelUpOption offer = _currentDisplayedOptions[i];
            // A NoOption entry stops the layout, leaving this slot and every later slot without a
            // sprite, text or listener.
            if (offer.Type == LevelUpOptionType.NoOption)
            {
                Debug.LogError("How did this happen... level up option type is set to nothing");
                return;
            }

            Sprite previewSprite;
            string descriptionText = "If you see this, we messed up";

            // Capture the index for the lambda below
            int capturedIndex = i;
            UnityEngine.Events.UnityAction onClick;

            if (offer.Type == LevelUpOptionType.NewWeapon)
            {
                WeaponGA.WeaponConfig currChosenWeaponConfig = offer.NewWeaponConfig;

                descriptionText =
                $"{currChosenWeaponConfig.WeaponType} ,{currChosenWeaponConfig.Element}";

                if (currChosenWeaponConfig.WeaponType == WeaponGA.WeaponType.Melee)
                {
                    descriptionText = $"{currChosenWeaponConfig.WeaponType}, {currChosenWeaponConfig.MeleePattern}, {currChosenWeaponConfig.Element}";
                }
                else if (currChosenWeaponConfig.WeaponType == WeaponGA.WeaponType.Ranged)
                {
                    descriptionText = $"{currChosenWeaponConfig.WeaponType}, {currChosenWeaponConfig.Spread}, {currChosenWeaponConfig.Element}";
                }


                previewSprite = BuildPreviewSprite(currChosenWeaponConfig);

                onClick = () =>
                {
                    if (_pickedWeapon)
                        return;

                    _pickedWeapon = true;

                    // The list is read at click time through the captured index, so the handler
                    // sees whatever the offers list holds when the button is pressed.
                    var chosenConfig = _currentDisplayedOptions[capturedIndex].NewWeaponConfig;
                    _upgradeLogger.LogNewWeaponSelection(GameManager.Instance.CurrentLVL, GameManager.Instance.WeaponInventory.Weapons, chosenConfig);
                    EquipChosenWeapon(chosenConfig);
                    GameManager.Instance.CloseLevelUp();
                    AudioManager.Instance.PlayGlobalSFX(GlobalSound.ButtonClick);
                };
            }
            else
            {
                UpgradeOffer upgradeOffer = offer.UpgradeOffer;
                descriptionText = upgradeOffer.DisplayText;
                previewSprite = upgradeOffer.DisplaySprite;

                onClick = () =>
                {
                    if (_pickedWeapon)
                        return;

                    _pickedWeapon = true;

                    _upgradeLogger.LogUpgradeSelection(GameManager.Instance.CurrentLVL, GameManager.Instance.WeaponInventory.Weapons, upgradeOffer);
                    UpgradeApplier.Apply(upgradeOffer);
                    GameManager.Instance.CloseLevelUp();
                    AudioManager.Instance.PlayGlobalSFX(GlobalSound.ButtonClick);
                };

            }

            option.weaponImage.preserveAspect = true;
            option.weaponImage.sprite = previewSprite;
            option.tmpText.text = descriptionText;

            // Slots are reused across opens, so listeners from a previous open are cleared before
            // this one is added.
            option.Button.onClick.RemoveAllListeners();
            if (!readOnly) option.Button.interactable = true;
            option.Button.onClick.AddListener(onClick);
        }
    }
    #endregion

    #region Private Helpers

    /// <summary>
    /// Builds a hidden preview weapon from config and returns its main sprite.
    /// </summary>
    private Sprite BuildPreviewSprite(WeaponGA.WeaponConfig cfg)
    {
        if (_weaponAssembler == null)
        {
            Debug.LogError("[UILevelUpMenu] WeaponAssembler not assigned.");
            return null;
        }

        // The preview is a full weapon instance built under the staging parent. The assembler
        // picks skins at random among matches, so a weapon built later from the same config can
        // show a different skin.
        GameObject previewGO = _weaponAssembler.BuildWeaponInstance(
            cfg,
            _previewStagingParent
        );

        if (!previewGO.TryGetComponent(out WeaponController weaponController))
        {
            Debug.LogError("[UILevelUpMenu] Preview weapon missing WeaponController.");
            Destroy(previewGO);
            return null;
        }

        // This sprite is now set from the correct skin already
        Sprite sprite = weaponController.SpriteRenderer != null
            ? weaponController.SpriteRenderer.sprite
            : null;

        // Destroy takes effect only at the end of the frame, so firing is paused first to keep the
        // preview inert until then.
        weaponController.PauseFiring();
        Destroy(previewGO);
        return sprite;
    }


    /// <summary>
    /// Builds and registers the chosen weapon config onto the player.
    /// </summary>
    private void EquipChosenWeapon(WeaponGA.WeaponConfig cfg)
    {
        if (_weaponAssembler == null)
        {
            Debug.LogError("[UILevelUpMenu] WeaponAssembler not assigned.");
            return;
        }

        // The weapon is parented under the inventory's transform and then registered with it;
        // without a WeaponController, the built object stays parented but unregistered.
        Transform playerWeaponsRoot = GameManager.Instance.WeaponInventory.transform;

        GameObject newWeaponGO = _weaponAssembler.BuildWeaponInstance(
            cfg,
            playerWeaponsRoot
        );

        if (!newWeaponGO.TryGetComponent(out WeaponController newWeaponController))
        {
            Debug.LogError($"[UILevelUpMenu] New weapon {newWeaponGO.name} has no WeaponController.");
            return;
        }

        GameManager.Instance.WeaponInventory.AddWeapon(newWeaponController);
    }
    #endregion

    /// <summary>
    /// This is the only assignment of the assembler, because that field is not serialized; without
    /// it, previews return null sprites and new-weapon picks equip nothing.
    /// </summary>
    public void InjectAssembler(WeaponAssembler weaponAssembler)
    {
        _weaponAssembler = weaponAssembler;
    }

}
