/*
 * A single-button dialog set up in the inspector. Show hands its texts to the current
 * ConfirmationManager and invokes the event when the button is pressed.
 */
using UnityEngine;
using UnityEngine.Events;

namespace Confirmator
{
public class Info : MonoBehaviour {
	public string header;
	public string text;
	public string buttonText;
    public UnityEvent callback = new UnityEvent();

	public void Show(){
		ConfirmationManager.instance.Info(header,text,buttonText,()=>{callback.Invoke();});
	}

	override public string ToString(){
		return "Dialogue - "+header;
	}
}
}
