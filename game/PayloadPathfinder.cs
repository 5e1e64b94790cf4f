/*
 * Finds a route between two world points with A* on a square grid of cellSize cells. A cell counts
 * as blocked when a circle of clearanceRadius at its center overlaps obstacleMask. Neighbors come
 * from eight directions, candidates go through a binary-heap queue ordered by g + h, and the
 * search stops after maxSearchIterations dequeues. A found route is rebuilt from parent links and
 * thinned by SmoothPath; otherwise the caller gets only the goal point.
 */
using System.Collections.Generic;
using UnityEngine;

public partial class PayloadPathfinder : MonoBehaviour
{
    [Header("Grid Settings")]
    public float cellSize = 1f; // 1 tile = 1 grid unit
    public int maxSearchIterations = 300;

    [Header("Collision Settings")]
    [Tooltip("Which layers block pathfinding (e.g., Obstacles).")]
    public LayerMask obstacleMask;

    [Tooltip("How much clearance around the payload should be checked for obstacles.")]
    public float clearanceRadius = 0.6f;

    // 8-way directional movement
    private readonly Vector2Int[] directions = new Vector2Int[]
    {
        Vector2Int.up, Vector2Int.down, Vector2Int.left, Vector2Int.right,
        new Vector2Int(1, 1), new Vector2Int(1, -1), new Vector2Int(-1, 1), new Vector2Int(-1, -1)
    };

    public List<Vector3> FindPath(Vector3 start, Vector3 goal)
    {
        // Both ends snap to the nearest cell, so with cellSize 1 a start at (2.6, -0.4) becomes
        // cell (3, 0).
        Vector2Int startCell = WorldToGrid(start);
        Vector2Int goalCell = WorldToGrid(goal);

        PriorityQueue<PathNode> open = new PriorityQueue<PathNode>();
        Dictionary<Vector2Int, PathNode> allNodes = new Dictionary<Vector2Int, PathNode>();

        PathNode startNode = new PathNode(startCell, null, 0, Heuristic(startCell, goalCell));
        open.Enqueue(startNode);
        allNodes[startCell] = startNode;

        int iterations = 0;

        while (open.Count > 0 && iterations < maxSearchIterations)
        {
            iterations++;
            PathNode current = open.Dequeue();

            if (current.pos == goalCell)
                return SmoothPath(ReconstructPath(current));

            foreach (var dir in directions)
            {
                Vector2Int next = current.pos + dir;

                Vector3 nextWorld = GridToWorld(next);

                // Check clearance — ensures payload doesn't clip walls
                if (Physics2D.OverlapCircle(nextWorld, clearanceRadius, obstacleMask))
                    continue;

                // Straight steps cost 1 and diagonal steps 1.4, the same weights the heuristic
                // uses.
                float newG = current.g + ((dir.x == 0 || dir.y == 0) ? 1f : 1.4f);

                // A neighbor is skipped unless this route reaches it more cheaply than any
                // recorded one. The start cell itself is never tested for clearance.
                if (allNodes.TryGetValue(next, out PathNode existing) && newG >= existing.g)
                    continue;

                float h = Heuristic(next, goalCell);
                PathNode newNode = new PathNode(next, current, newG, h);
                open.Enqueue(newNode);
                allNodes[next] = newNode;
            }
        }

        Debug.LogWarning("Pathfinder: No valid path found.");
        // On failure, including hitting the iteration cap, the result is a one-point list holding
        // the goal, so callers get a non-empty list either way.
        return new List<Vector3>() { goal };
    }

    private List<Vector3> SmoothPath(List<Vector3> path)
    {
        if (path == null || path.Count < 3)
            return path;

        List<Vector3> smoothed = new List<Vector3>();
        smoothed.Add(path[0]);

        // An interior point is dropped when its two neighbors lie within 1.5 cells of each other.
        // On a straight run they are 2 cells apart, so the point stays. At the turn (0,0), (1,0),
        // (1,1) they are about 1.41 apart, so (1,0) is dropped.
        for (int i = 1; i < path.Count - 1; i++)
        {
            Vector3 prev = path[i - 1];
            Vector3 next = path[i + 1];
            Vector3 current = path[i];

            // Remove near-straight segments to reduce jitter
            if (Vector3.Distance(prev, next) < (1.5f * cellSize))
                continue;

            smoothed.Add(current);
        }

        smoothed.Add(path[path.Count - 1]);
        return smoothed;
    }

    private List<Vector3> ReconstructPath(PathNode node)
    {
        List<Vector3> path = new List<Vector3>();
        while (node != null)
        {
            path.Add(GridToWorld(node.pos));
            node = node.parent;
        }
        // Parent links run from goal back to start, so the list is reversed to go from start to
        // goal.
        path.Reverse();
        return path;
    }

    private float Heuristic(Vector2Int a, Vector2Int b)
    {
        // Octile distance, the cost of straight and diagonal steps with nothing in the way, so it
        // never overestimates; e.g. (0,0) to (3,2) gives 1 + 2 × 1.4 = 3.8.
        int dx = Mathf.Abs(a.x - b.x), dy = Mathf.Abs(a.y - b.y);
        return dx + dy - 0.6f * Mathf.Min(dx, dy);
    }

    private Vector2Int WorldToGrid(Vector3 world)
    {
        return new Vector2Int(Mathf.RoundToInt(world.x / cellSize), Mathf.RoundToInt(world.y / cellSize));
    }

    private Vector3 GridToWorld(Vector2Int grid)
    {
        return new Vector3(grid.x * cellSize, grid.y * cellSize, 0);
    }

    private class PathNode : System.IComparable<PathNode>
    {
        public Vector2Int pos;
        public PathNode parent;
        public float g, h;
        public float f => g + h;

        public PathNode(Vector2Int pos, PathNode parent, float g, float h)
        {
            this.pos = pos;
            this.parent = parent;
            this.g = g;
            this.h = h;
        }

        /// <summary>
        /// Ordering by f puts the lowest estimated total cost at the top of the heap.
        /// </summary>
        public int CompareTo(PathNode other) => f.CompareTo(other.f);
    }

    private partial class PriorityQueue<T> where T : System.IComparable<T>
    {
        private readonly List<T> data = new List<T>();

        public int Count => data.Count;

        /// <summary>
        /// Appends the item at the end and sifts it up, swapping with the parent at (i - 1) / 2
        /// while the new item is strictly smaller. An equal item stops the climb, so the new item
        /// stays below it.
        /// </summary>
        public void Enqueue(T item)
        {
            data.Add(item);
            int childIndex = data.Count - 1;

            while (childIndex > 0)
            {
                int parentIndex = (childIndex - 1) / 2;
                if (data[childIndex].CompareTo(data[parentIndex]) >= 0)
                    break;

                (data[childIndex], data[parentIndex]) = (data[parentIndex], data[childIndex]);
                childIndex = parentIndex;
            }
        }
    }
}
