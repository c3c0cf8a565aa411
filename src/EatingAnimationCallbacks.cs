using UnityEngine;

/// <summary>
/// Sits beside an eating goober's animator and receives its animation events: at PickupItem the
/// goober takes its food, which Food Race then carries to objectHoldPosition.
/// </summary>
public class EatingAnimationCallbacks : MonoBehaviour
{
    public Transform objectHoldPosition;

    public void PickupItem()
    {
        NetworkedGooberEatingController goober = GetComponentInParent<NetworkedGooberEatingController>();
        GameManager_FoodRace foodRace = GameManagerBase.instance as GameManager_FoodRace;
        if (goober != null && foodRace != null)
        {
            foodRace.PickupItem(goober.onlineIndex, this);
        }
    }
}
