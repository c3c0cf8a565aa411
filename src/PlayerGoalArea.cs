/*
 * Counts objects inside this trigger whose TagForwarder carries listenForTag. FixedUpdate clears
 * the count and list every physics step, and OnTriggerStay refills them, storing each collider's
 * root object.
 */
using System.Collections.Generic;
using UnityEngine;

public class PlayerGoalArea : MonoBehaviour
{
    public int objectCount;

    public List<GameObject> objects = new List<GameObject>();

    public int owner;
    public string listenForTag = "Chicken";

    public System.Action<int> objectAdded;

    // Use this for initialization
    void Start()
    {

    }

    private void FixedUpdate()
    {
        objectCount = 0;
        objects.Clear();
    }

    public void OnTriggerStay(Collider other)
    {
        TagForwarder tagForwarder = other.GetComponentInChildren<TagForwarder>();
        if (tagForwarder != null)
        {
            if (tagForwarder.tag == listenForTag)
            {
                objectCount++;
                // A root with several matching colliders inside the trigger is added once for each
                // collider.
                objects.Add(other.gameObject.transform.root.gameObject);
            }
        }
    }
}
