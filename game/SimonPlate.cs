/*
 * Acts as one colored plate of the Simon Says puzzle. Stepping on it as Player forwards colorIndex
 * to parentSimon, and each frame it eases its tint and scale toward a pressed, idle or disabled
 * look.
 */
using UnityEngine;

[RequireComponent(typeof(Collider2D))]
public class SimonPlate : MonoBehaviour
{
    [Header("Links")]
    public ObjectiveSimonSays parentSimon;
    public int colorIndex;

    [Header("Visuals")]
    public SpriteRenderer sr;
    public float pressedScale = 0.9f;
    public float lerpSpeed = 12f;
    public Color disabledTint = new Color(0.35f, 0.35f, 0.35f, 1f); // grey

    private Vector3 defaultScale;
    private bool isPressed;

    private Color idleColor;
    private Color pressedColor;

    private void Awake()
    {
        if (sr == null)
            sr = GetComponentInChildren<SpriteRenderer>();

        // The rest scale is captured before Update starts shrinking the sprite, and pressedScale
        // multiplies it.
        defaultScale = sr.gameObject.transform.localScale;
    }

    private void Start()
    {
        Color baseColor = Color.white;
        if (parentSimon != null && parentSimon.colors != null && colorIndex >= 0 && colorIndex < parentSimon.colors.Length)
            baseColor = parentSimon.colors[colorIndex];

        idleColor = baseColor;
        // The pressed tint is the plate color moved 35% toward white. An index outside
        // parentSimon.colors falls back to white.
        pressedColor = Color.Lerp(baseColor, Color.white, 0.35f);

        sr.color = idleColor;
        GetComponent<Collider2D>().isTrigger = true;
    }

    private void Update()
    {
        Color target = (parentSimon != null && parentSimon.AcceptingInput) ? (isPressed ? pressedColor : idleColor) : disabledTint;

        // The blend factor is deltaTime × lerpSpeed; at 60 fps it is 0.2, closing a fifth of the
        // remaining gap each frame.
        sr.color = Color.Lerp(sr.color, target, Time.deltaTime * lerpSpeed);

        Vector3 targetScale = isPressed ? defaultScale * pressedScale : defaultScale;
        sr.gameObject.transform.localScale = Vector3.Lerp(sr.gameObject.transform.localScale, targetScale, Time.deltaTime * lerpSpeed);
    }

    private void OnTriggerEnter2D(Collider2D other)
    {
        if (!other.CompareTag("Player"))
            return;

        // The plate looks pressed even when input is closed. Only entry forwards a press, so the
        // player must step off and on again to repeat a color.
        isPressed = true;

        if (parentSimon != null && parentSimon.AcceptingInput)
            parentSimon.RegisterPlatePress(colorIndex);
    }

    private void OnTriggerExit2D(Collider2D other)
    {
        if (!other.CompareTag("Player"))
            return;

        isPressed = false;
    }
}
