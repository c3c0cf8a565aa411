// Stand-in for Rewired.ControllerType (Rewired input library): the kinds of input device.
namespace Rewired
{
    public enum ControllerType
    {
        Keyboard,
        Mouse,
        Joystick
    }
}
