using UnityEngine;
using TMPro;

/// <summary>
/// UIHPDisplay gets player's current HP from the GamManager and displays it in a TMP text component
/// </summary>
public class UIHPDisplay : MonoBehaviour
{
    TMP_Text _textHolder;

    void Start()
    {
        _textHolder = GetComponent<TMP_Text>();
    }

    /// <summary>
    /// Rebuilds the text every frame instead of reacting to health changes.
    /// </summary>
    void Update()
    {
        _textHolder.text = "HP: " + GameManager.Instance.GetPlayerStats().Health;
    }
}
