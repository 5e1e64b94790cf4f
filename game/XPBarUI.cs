/*
 * Each frame copies the game manager's XP, next-level threshold and level into a slider and a
 * level label.
 */
using TMPro;
using UnityEngine;
using UnityEngine.UI;

[RequireComponent(typeof(Slider))]
public class XPBarUI : MonoBehaviour
{
    Slider _slider;
    GameManager _gameManager;

    [SerializeField]
    TMP_Text _tmpText;

    private void Start()
    {
        _gameManager = GameManager.Instance;
        _slider = GetComponent<Slider>();
    }

    private void Update()
    {
        // Max is set before value so the slider clamps the XP against the new threshold.
        _slider.maxValue = _gameManager.NextLVLXP;
        _slider.value = _gameManager.CurrentXP;
        _tmpText.text = "LVL: " + _gameManager.CurrentLVL;
    }
}
