using UnityEngine;

/// <summary>
/// Moves the player's Rigidbody2D with the movement input at the character's speed. While disabled
/// (until the ship lands, and after exfil) it leaves the player standing.
/// </summary>
[RequireComponent(typeof(Rigidbody2D))]
public class PlayerController : MonoBehaviour
{
    [SerializeField] private float _moveSpeed = 5f;

    private Rigidbody2D _rb;
    private Vector2 _input;

    private void Awake()
    {
        _rb = GetComponent<Rigidbody2D>();
    }

    private void Update()
    {
        _input = new Vector2(Input.GetAxisRaw("Horizontal"), Input.GetAxisRaw("Vertical")).normalized;
    }

    private void FixedUpdate()
    {
        _rb.linearVelocity = _input * _moveSpeed;
    }

    private void OnDisable()
    {
        ForceStopImmediately();
    }

    public void SetBaseSpeed(float speed)
    {
        _moveSpeed = speed;
    }

    public void ForceStopImmediately()
    {
        _input = Vector2.zero;
        if (_rb != null) _rb.linearVelocity = Vector2.zero;
    }
}
