using UnityEngine;

/// <summary>
/// Holds the level's map bounds, which the enemy spawner keeps its spawns inside.
/// </summary>
public class RoomGridGenerator : MonoBehaviour
{
    public Collider2D mapBoundsCollider;
    public float boundsInnerPadding = 1f;

    /// <summary>
    /// True inside the bounds collider's area shrunk by innerPadding on every side.
    /// </summary>
    public bool ContainsPoint(Vector2 point, float innerPadding)
    {
        if (mapBoundsCollider == null) return false;

        Bounds b = mapBoundsCollider.bounds;
        return point.x >= b.min.x + innerPadding && point.x <= b.max.x - innerPadding
            && point.y >= b.min.y + innerPadding && point.y <= b.max.y - innerPadding;
    }
}
