using UnityEngine;

/// <summary>
/// The options screen's page: 0 the settings page, 1 the controls submenu. The controls menu runs
/// only while its page is open, and sets the page back to 0 when the player leaves it.
/// </summary>
public class OptionsMenu : MonoBehaviour
{
    public int currentMenu;
    public ControlsMenu controls;

    private void Update()
    {
        if (controls != null)
        {
            controls.active = currentMenu == 1;
        }
    }
}
