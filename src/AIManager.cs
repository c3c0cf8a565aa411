using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// The walk graph of a level for ControllerAI: one node per child of this object, linked to every
/// node within linkDistance. A node is walkable while its object is active; dirty is raised for the
/// frame in which any node changed.
/// </summary>
public class AIManager : MonoBehaviour
{
    /// <summary>
    /// A graph node: its place in the level, whether it can be walked on, and its linked nodes.
    /// </summary>
    public class Node
    {
        public Transform trans;
        public bool walkable = true;
        public List<int> links = new List<int>();
    }

    public static AIManager instance;

    public List<Node> graph = new List<Node>();
    public float linkDistance = 3f;
    public bool dirty;

    void Awake()
    {
        instance = this;

        graph.Clear();
        foreach (Transform child in transform)
        {
            graph.Add(new Node { trans = child, walkable = child.gameObject.activeSelf });
        }
        for (int i = 0; i < graph.Count; i++)
        {
            for (int j = 0; j < graph.Count; j++)
            {
                if (i != j && Vector3.Distance(graph[i].trans.position, graph[j].trans.position) <= linkDistance)
                {
                    graph[i].links.Add(j);
                }
            }
        }
    }

    void Update()
    {
        dirty = false;
        for (int i = 0; i < graph.Count; i++)
        {
            bool walkable = graph[i].trans != null && graph[i].trans.gameObject.activeSelf;
            if (walkable != graph[i].walkable)
            {
                graph[i].walkable = walkable;
                dirty = true;
            }
        }
    }

    /// <summary>
    /// The node nearest to the position, or -1 for an empty graph.
    /// </summary>
    public int GetClosestNode(Vector3 position)
    {
        int closest = -1;
        float closestDistance = float.MaxValue;
        for (int i = 0; i < graph.Count; i++)
        {
            float d = Vector3.Distance(graph[i].trans.position, position);
            if (d < closestDistance)
            {
                closestDistance = d;
                closest = i;
            }
        }
        return closest;
    }

    /// <summary>
    /// A random walkable node, or -1 when none is walkable.
    /// </summary>
    public int RandomNode()
    {
        List<int> walkable = new List<int>();
        for (int i = 0; i < graph.Count; i++)
        {
            if (graph[i].walkable)
            {
                walkable.Add(i);
            }
        }
        return walkable.Count == 0 ? -1 : walkable[Random.Range(0, walkable.Count)];
    }

    /// <summary>
    /// The shortest route (by distance) from one node to another over walkable nodes, both ends
    /// included; empty when there is no route. The start node may itself be unwalkable.
    /// </summary>
    public List<int> GetPath(int from, int to)
    {
        List<int> path = new List<int>();
        if (from < 0 || to < 0 || from >= graph.Count || to >= graph.Count)
        {
            return path;
        }

        float[] distance = new float[graph.Count];
        int[] previous = new int[graph.Count];
        bool[] done = new bool[graph.Count];
        for (int i = 0; i < graph.Count; i++)
        {
            distance[i] = float.MaxValue;
            previous[i] = -1;
        }
        distance[from] = 0f;

        while (true)
        {
            int current = -1;
            for (int i = 0; i < graph.Count; i++)
            {
                if (!done[i] && distance[i] < float.MaxValue && (current == -1 || distance[i] < distance[current]))
                {
                    current = i;
                }
            }
            if (current == -1 || current == to)
            {
                break;
            }
            done[current] = true;

            foreach (int next in graph[current].links)
            {
                if (done[next] || !graph[next].walkable)
                {
                    continue;
                }
                float d = distance[current] + Vector3.Distance(graph[current].trans.position, graph[next].trans.position);
                if (d < distance[next])
                {
                    distance[next] = d;
                    previous[next] = current;
                }
            }
        }

        if (distance[to] == float.MaxValue)
        {
            return path;
        }
        for (int n = to; n != -1; n = previous[n])
        {
            path.Insert(0, n);
        }
        return path;
    }
}
