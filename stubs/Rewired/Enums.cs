// Stand-in for Rewired's small enums (Rewired input library): Pole, AxisRange, AxisType, ControllerElementType, ModifierKeyFlags.
namespace Rewired
{
    // The direction an element drives its action: Negative makes the action's value go below 0.
    public enum Pole
    {
        Positive,
        Negative
    }

    // Which part of an axis element is bound: all of it, or only one half.
    public enum AxisRange
    {
        Full,
        Positive,
        Negative
    }

    // How an axis element is bound: not an axis, the whole axis, or one half of it.
    public enum AxisType
    {
        None,
        Normal,
        Split
    }

    public enum ControllerElementType
    {
        Axis,
        Button
    }

    public enum ModifierKeyFlags
    {
        None = 0
    }
}
