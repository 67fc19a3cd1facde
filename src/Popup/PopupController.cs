/*
 * Gives UI events entry points that close the shared popup window and show or hide its loader
 * object.
 */
using UnityEngine;

namespace Popup
{
public class PopupController : MonoBehaviour 
{
	public void Close()
	{
		// Hide is called only while a popup is active, so closing an already closed window does
		// nothing.
		if(PopupWindow.instance != null && PopupWindow.isActive)
		{
			PopupWindow.instance.Hide();
		}
	}
	public void EnableLoader(bool enable)
	{
		PopupWindow.instance.loader.SetActive(enable);
	}
}

}
