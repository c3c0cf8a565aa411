/*
 * Passes pointer events from a server-browser menu item to the OnlineSetup singleton, and does
 * nothing unless its state is READY. OnEvent moves the menu cursor, and OnClick calls the action
 * picked by isServer and index.
 */
using UnityEngine;

public class OnlineSetupMouseEvent : MonoBehaviour {
	public bool isServer = false;
	public int index = 0;
	public int delta = 1;

	public void OnEvent()
	{
		if(OnlineSetup.instance.currentState != OnlineSetup.ServerBrowserState.READY)
			return;
		
		if(isServer)
		{
			// Server rows are offset by 2 in the shared menu index, so server row 0 becomes 2.
			OnlineSetup.instance.currentMenuIndex = index + 2;
		}
		else
		{
			OnlineSetup.instance.currentMenuIndex = index;
		}
	}

	public void OnClick()
	{
		if(OnlineSetup.instance.currentState != OnlineSetup.ServerBrowserState.READY)
			return;
		
		if(isServer)
		{
			OnlineSetup.instance.ClickedSelectServer(GetComponent<ServerBrowserRoomUI>());
		}
		else if(index == 0)
		{
			OnlineSetup.instance.ClickedChangeRegion(delta);
		}
		else if(index == 12)
		{
			OnlineSetup.instance.ClickedJoinGame();
		}
		else if(index == 13)
		{
			OnlineSetup.instance.ClickedFindGame();
		}
		else if(index == 14)
		{
			OnlineSetup.instance.ClickedCreateGame();
		}
	}
}
