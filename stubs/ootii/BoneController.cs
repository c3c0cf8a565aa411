// Stand-in for com.ootii.Actors.BoneControllers.BoneController (ootii Bone Controller): a character's bone motors
// (hand poses and the like), found by type. Nothing is drawn, so the motors only hold their settings.
using System.Collections.Generic;
using UnityEngine;

namespace com.ootii.Actors.BoneControllers
{
    public class BoneController : MonoBehaviour
    {
        public List<BoneControllerMotor> Motors = new List<BoneControllerMotor>();

        // The first motor of type T; a character set up for hand poses has one, so a missing one is added.
        public T GetMotor<T>() where T : BoneControllerMotor, new()
        {
            foreach (BoneControllerMotor m in Motors) if (m is T found) return found;
            T added = new T();
            Motors.Add(added);
            return added;
        }
    }
}
