/*
 * Once SetFollowTarget is called and the grab sound plays, the object is pulled toward a point
 * above the target, closing a fraction of the gap each frame, so it eases in and trails behind
 * moving targets.
 */
using UnityEngine;

public class OrbFollower : MonoBehaviour
{
    private Transform followTarget;
    private Vector3 offset;

    public void SetFollowTarget(Transform t)
    {
        followTarget = t;
        // random float offset above head
        offset = new Vector3(Random.Range(-0.5f, 0.5f), 1.2f, 0f);
        
        AudioManager.Instance.PlayGlobalSFX(GlobalSound.GrabOrb);

    }

    void Update()
    {
        if (!followTarget) return;

        // smoothly follow with float magnetism
        transform.position = Vector3.Lerp(
            transform.position,
            followTarget.position + offset,
            Time.deltaTime * 6f
        );
    }
}
