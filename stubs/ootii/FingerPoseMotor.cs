// Stand-in for com.ootii.Actors.BoneControllers.FingerPoseMotor (ootii Bone Controller): how far each hand's fingers
// curl (0 open .. 1 fist) and how strongly the pose applies (weight 0..1).
namespace com.ootii.Actors.BoneControllers
{
    public class FingerPoseMotor : BoneControllerMotor
    {
        public float LeftCurl;
        public float LeftWeight;
        public float RightCurl;
        public float RightWeight;
    }
}
