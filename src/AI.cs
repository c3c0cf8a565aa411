using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Per-seat memory of the computer players, shared by the minigame managers that steer them: a
/// target, a state number, a timer, a waypoint, a position, and a board path with its goal tile.
/// Reset clears it at the start of every minigame.
/// </summary>
public class AI
{
    private static AI current;

    public static AI instance
    {
        get
        {
            if (current == null)
            {
                current = new AI();
            }
            return current;
        }
    }

    public List<Transform> targets = new List<Transform>();
    public List<int> state = new List<int>();
    public List<float> timers = new List<float>();
    public List<int> currentWaypoint = new List<int>();
    public List<Vector3> positions = new List<Vector3>();
    public List<List<BG_Tile>> tilePaths = new List<List<BG_Tile>>();
    public List<BG_Tile> goalTile = new List<BG_Tile>();

    private AI()
    {
        Reset();
    }

    /// <summary>
    /// Four seats with no target, state 0, timers and waypoints at 0, and no board path.
    /// </summary>
    public void Reset()
    {
        targets = new List<Transform> { null, null, null, null };
        state = new List<int> { 0, 0, 0, 0 };
        timers = new List<float> { 0f, 0f, 0f, 0f };
        currentWaypoint = new List<int> { 0, 0, 0, 0 };
        positions = new List<Vector3> { Vector3.zero, Vector3.zero, Vector3.zero, Vector3.zero };
        tilePaths = new List<List<BG_Tile>> { null, null, null, null };
        goalTile = new List<BG_Tile> { null, null, null, null };
    }

    /// <summary>
    /// The stick input that walks the goober toward the target along the ground: a unit vector,
    /// or zero with no target or within half a unit of it.
    /// </summary>
    public Vector3 MoveTowardsTarget(Transform goober, Transform target)
    {
        if (goober == null || target == null)
        {
            return Vector3.zero;
        }

        Vector3 dir = target.position - goober.position;
        dir.y = 0f;
        if (dir.magnitude < 0.5f)
        {
            return Vector3.zero;
        }
        return dir.normalized;
    }

    /// <summary>
    /// Another seat's goober for this seat to chase, picked at random among the living ones in the
    /// current minigame; null when there is none.
    /// </summary>
    public Transform GetGooberTarget(int index)
    {
        List<Transform> candidates = new List<Transform>();
        List<GameObject> characters = GameManagerBase.instance.characters;
        for (int i = 0; i < characters.Count; i++)
        {
            if (i == index || characters[i] == null)
            {
                continue;
            }
            if (i < PlayerManager.instance.players.Count && PlayerManager.instance.players[i].isDead)
            {
                continue;
            }
            candidates.Add(characters[i].transform);
        }

        if (candidates.Count == 0)
        {
            return null;
        }
        return candidates[Random.Range(0, candidates.Count)];
    }
}
