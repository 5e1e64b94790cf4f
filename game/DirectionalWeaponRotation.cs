/*
 * Turns this object each frame to face from the player toward the mouse in world space, plus a
 * fixed angle offset.
 */
using UnityEngine;

public class DirectionalWeaponRotation : MonoBehaviour
{
	private PlayerController playerController;
    [SerializeField] private float rotationSpeed = 1000f;
    [SerializeField] private float rotationOffset;

	void Start()
	{
		playerController = GameManager.Instance.Player.GetComponent<PlayerController>();
	}

    void Update()
    {
        Vector3 playerPosition = playerController.transform.position;
        Vector3 mousePos = GameManager.Instance.Camera.ScreenToWorldPoint(Input.mousePosition);
        Vector2 direction = (mousePos - playerPosition);
        float angle = Mathf.Atan2(direction.y, direction.x) * Mathf.Rad2Deg;
        Quaternion targetRotation = Quaternion.Euler(0f, 0f, angle + rotationOffset);
        // Turn rate is capped each frame: 1000 degrees per second at 60 fps allows about 16.7
        // degrees per frame.
        transform.rotation = Quaternion.RotateTowards(transform.rotation, targetRotation, rotationSpeed * Time.deltaTime);
    }
}
