/*
 * Test controller that moves its Rigidbody with the arrow keys and samples the motion of the
 * surface below it. A downward raycast reads the velocity of a platform tagged MovingPlatform or
 * Pushable at the contact point, and zeroes that value on other solid ground.
 */
using UnityEngine;

public class PlatformControllerTest : MonoBehaviour
{
    public Vector3 movingObjSpeed = new Vector3(0.0f, 0.0f, 0.0f);
    public float moveSpeed = 10;

    // Use this for initialization
    void Start()
    {

    }

    // Update is called once per frame
    void Update()
    {
        if (Input.GetKeyDown(KeyCode.UpArrow))
        {
            // Up and Down push along world X, and Right and Left push along world Z. Because of
            // the else-if chain, only the first pressed key in this order counts each frame.
            GetComponent<Rigidbody>().AddForce(Vector3.right*10.0f* -1, ForceMode.VelocityChange);
        }
        else if (Input.GetKeyDown(KeyCode.DownArrow))
        {
            GetComponent<Rigidbody>().AddForce(Vector3.right*10.0f, ForceMode.VelocityChange);

        }
        else if (Input.GetKeyDown(KeyCode.RightArrow))
        {
            GetComponent<Rigidbody>().AddForce(Vector3.forward * 10.0f, ForceMode.VelocityChange);

        }
        else if (Input.GetKeyDown(KeyCode.LeftArrow))
        {
            GetComponent<Rigidbody>().AddForce(Vector3.forward * 10.0f * -1, ForceMode.VelocityChange);

        }

        RaycastHit hit;
        Vector3 origin = transform.position;
        float length = 10.0f;
        // If the ray hits nothing within 10.05 units, or hits only a trigger, movingObjSpeed keeps
        // its previous value.
        if (Physics.Raycast(origin, Vector3.down, out hit, length + 0.05f))
        {
            if (hit.collider.isTrigger == false)
            {
                if (hit.transform.tag == "MovingPlatform" || hit.transform.tag == "Pushable")
                {
                    Debug.Log("On moving platform");
                    movingObjSpeed = hit.transform.GetComponent<Rigidbody>().GetPointVelocity(hit.point);
                }
                else
                {

                    movingObjSpeed = Vector3.zero;
                }
            }
        }


    }
}
