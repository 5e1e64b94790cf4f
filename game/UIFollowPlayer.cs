using UnityEngine;

/// <summary>
/// UIFollowPlayer is a backend script that positions a parent of a canvas to the player's location
/// </summary>
public class UIFollowPlayer : MonoBehaviour
{
    GameObject _player;

    /// <summary>
    /// Caches the player once, so the player object must exist before this Start runs.
    /// </summary>
    void Start()
    {
        _player = GameManager.Instance.Player;
    }

    void Update()
    {
        // Copies the world position every frame; rotation and scale are not followed.
        transform.position = _player.transform.position;
    }
}
