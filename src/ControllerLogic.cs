/// <summary>
/// The controller template of the older local minigames: a human player reading the left stick
/// and buttons, found on the goober by this type to learn its player number.
/// </summary>
public class ControllerLogic : ControllerPlayer
{
}
