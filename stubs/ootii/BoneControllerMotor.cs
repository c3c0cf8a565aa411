// Stand-in for com.ootii.Actors.BoneControllers.BoneControllerMotor (ootii Bone Controller): the base of the motors a BoneController runs.
namespace com.ootii.Actors.BoneControllers
{
    public abstract class BoneControllerMotor
    {
    }
}
