/*
 * When a character with a PhysicalCharacterController collides with this object, that player's
 * score in the Pinata Panic game manager goes up by one and the pickup destroys itself.
 */
using UnityEngine;

[RequireComponent(typeof(Collider))]
public class Pickup : MonoBehaviour
{
    public void OnCollisionEnter(Collision other)
    {
        if (other.gameObject.GetComponent<PhysicalCharacterController>() != null)
        {
            GameManager_PinataPanic gameManager = GameManager_PinataPanic.instance as GameManager_PinataPanic;
            // The scores array is indexed by the colliding character's controller playerNum.
            gameManager.scores[other.gameObject.GetComponent<CharacterControllerBase>().controller.playerNum]++;
            Destroy(this.gameObject);
        }
    }
}
