using UnityEngine;

/// <summary>
/// Puts the chosen character's visual under the player, in place of the one before.
/// </summary>
public class CharacterAppearance : MonoBehaviour
{
    private GameObject _visualPrefab;
    private GameObject _currentVisual;

    public void SetVisualPrefab(GameObject visualPrefab)
    {
        _visualPrefab = visualPrefab;
    }

    public void Apply()
    {
        if (_visualPrefab == null) return;

        if (_currentVisual != null) Destroy(_currentVisual);
        _currentVisual = Instantiate(_visualPrefab, transform);
    }

    public CharacterDefinition GetDefinition()
    {
        return _currentVisual != null ? _currentVisual.GetComponent<CharacterDefinition>() : null;
    }
}
