/*
 * Drives a character without player input, feeding movement and one-shot action flags through the
 * ControllerLogicBase getters. With useAIManager on, Setup and GetNewRandomPath ask AIManager for
 * a node path, mirrored as transforms in waypointsList, which GetMovement walks through
 * currWaypoint. Update checks the route again when the graph is flagged dirty. Without waypoints,
 * GetMovement follows followThis or returns moveDir. The ai value from GameManagerBase is a
 * threshold against Random.value that gates replanning.
 */
using System.Collections.Generic;
using UnityEngine;

public class ControllerAI : ControllerLogicBase
{
    /// <summary>
    /// When false, GetMovement skips the path and uses followThis or moveDir instead.
    /// </summary>
    public bool waypoints;
    /// <summary>
    /// Shared index into path and waypointsList. GetMovement advances it once the character is
    /// within 1.5 units of the waypoint, and GetNewRandomPath resets it to 0.
    /// </summary>
    public int currWaypoint;
    public List<int> path;
    public Vector3 moveDir = Vector3.zero;

    public int currentClosestNode;

    public bool useAIManager;

    public Transform followThis;

    public List<Transform> waypointsList = new List<Transform>();

    /// <summary>
    /// One-shot requests: each getter returns true once and clears its flag. Update sets useJump
    /// when the current node is unwalkable.
    /// </summary>
    public bool useJump;
    public bool useMove;
    public bool usePunch;
    public bool useKick;
    public bool useUseItem;

    /// <summary>
    /// Compared against Random.value, which lies in [0, 1], so a higher value makes replanning
    /// rarer.
    /// </summary>
    float ai;

    /// <summary>
    /// controller must be a ControllerAI, because the cast result is used without a check.
    /// </summary>
    public override void Copy(ControllerLogicBase controller)
    {
        base.Copy(controller);
        var cb = controller as ControllerAI;
        useAIManager = cb.useAIManager;
        waypoints = cb.waypoints;
    }

    /// <summary>
    /// Requires a PhysicalCharacterController on this object.
    /// </summary>
    public override void Setup(int player)
    {
        base.Setup(player);
        PhysicalCharacterController p = GetComponent<PhysicalCharacterController>();
        p.controller = this;
        p.camera = Camera.main;

        if (useAIManager)
        {
            currentClosestNode = AIManager.instance.GetClosestNode(gameObject.transform.position);
            path = AIManager.instance.GetPath(currentClosestNode, AIManager.instance.RandomNode());
            waypointsList = ConvertPathToWaypoints(path);
        }

        ai = GameManagerBase.instance.GetAICurve(player);
    }

    /// <summary>
    /// Keeps the order of path, so the result lines up index for index with path; an empty path
    /// gives an empty list.
    /// </summary>
    public List<Transform> ConvertPathToWaypoints(List<int> path)
    {
        List<Transform> waypoints = new List<Transform>();
        for(int i = 0; i < path.Count; i++)
        {
            waypoints.Add(AIManager.instance.graph[path[i]].trans);
        }

        return waypoints;
    }

    public void Update()
    {
        if (useAIManager)
        {
            // The nodes from currWaypoint onward are checked only while the graph is dirty. Any
            // unwalkable one calls GetNewRandomPath, which still replans only if its own random
            // draw passes.
            if (AIManager.instance.dirty)
            {
                bool isValid = true;
                for(int i = currWaypoint; i < path.Count; i++)
                {
                    if (!AIManager.instance.graph[path[i]].walkable)
                    {
                        isValid = false;
                    }
                }

                if (!isValid)
                {
                    GetNewRandomPath();
                }   
            }

            if (ListExtensions.WithinRange(path, currWaypoint))
            {
                if (!AIManager.instance.graph[path[currWaypoint]].walkable)
                {
                    useJump = true;
                }
            }
            
        }
    }

    /// <summary>
    /// useCached is ignored. Results are not normalized, so their length is the horizontal distance
    /// to the target.
    /// </summary>
    public override Vector3 GetMovement(bool useCached)
    {
        if (!enableInput || !enableMovement)
        {
            return Vector3.zero;
        }

        if (!waypoints)
        {
            if(followThis != null)
            {
                Debug.DrawRay(followThis.transform.position, Vector3.up * 100, Color.white);
                var dir = followThis.transform.position - transform.position;
                dir.y = 0;
                if(dir.magnitude > 1.5f)
                {
                    return dir;
                }
                else
                {
                    return Vector3.zero;
                }
                
            }
            else
            {
                if (useMove)
                {
                    return moveDir;
                }
                else
                {
                    return Vector3.zero;
                }
                
            }
            
        }

        if (ListExtensions.WithinRange(path, currWaypoint))
        {
            var dir = waypointsList[currWaypoint].position - transform.position;
            dir.y = 0;
            // The direction is still returned on the frame the waypoint is passed.
            if (dir.magnitude < 1.5f)
            {
                currWaypoint++;
            }
            return dir;
        } else
        {
            Debug.Log("Trying to find new target");
            // Past the end of the route, a new path needs two draws above ai: this one and the one
            // in GetNewRandomPath. With ai = 0.5, each call gives a path to a random node 25% of
            // the time, a path from the nearest node to itself 25% of the time, and nothing 50% of
            // the time.
            if (Random.value > ai)
            {
                GetNewRandomPath();
            }
            return Vector3.zero;
        }
        
    }

    /// <summary>
    /// Runs only with useAIManager on. Both branches restart at waypoint 0 from the nearest node;
    /// the second branch also uses that node as the goal.
    /// </summary>
    public void GetNewRandomPath()
    {
        if (useAIManager)
        {
            if(Random.value > ai)
            {
                currWaypoint = 0;
                currentClosestNode = AIManager.instance.GetClosestNode(gameObject.transform.position);
                path = AIManager.instance.GetPath(currentClosestNode, AIManager.instance.RandomNode());
                waypointsList = ConvertPathToWaypoints(path);
            } else
            {
                currWaypoint = 0;
                currentClosestNode = AIManager.instance.GetClosestNode(gameObject.transform.position);
                path = AIManager.instance.GetPath(currentClosestNode, currentClosestNode);
                waypointsList = ConvertPathToWaypoints(path);
            }
            
        }
    }

    /// <summary>
    /// If input or jumping is disabled, the flag stays set until the action is enabled again; the
    /// punch, use-item and kick getters work the same way.
    /// </summary>
    public override bool GetJump(bool useCached)
    {
        if (!enableInput || !enableJump)
        {
            return false;
        }

        if (useJump)
        {
            useJump = false;
            return true;
        }

        return false;        
    }

    public override bool GetPunch(bool useCached)
    {
        if (!enableInput || !enablePunch)
        {
            return false;
        }

        if (usePunch)
        {
            usePunch = false;
            return true;
        }

        return false;
    }

    public override bool GetUseItem(bool useCached)
    {
        if (!enableInput || !enableUseItem)
        {
            return false;
        }

        if (useUseItem)
        {
            useUseItem = false;
            return true;
        }

        return false;
    }

    public override bool GetPickupObject(bool useCached)
    {
        return false;
    }

    public override Vector3 GetLookDirection(bool useCached)
    {
        return Vector3.zero;
    }

    public override bool GetKick(bool useCached)
    {
        if (!enableInput || !enableKick)
        {
            return false;
        }

        if (useKick)
        {
            useKick = false;
            return true;
        }

        return false;
    }
}
