using UnityEngine;
using Beldera.Common;
using Beldera.Persist;

namespace Beldera.Common{
	public class ExitOnDoubleBack : MonoBehaviour {
		/// <summary>
		/// The maximum time interval.
		/// </summary>
		public float maxTimeInterval = 1f;		// maximum time interval between backbutton presses (in seconds)
	
		private bool wasPressed = false;		// has the user pressed the back button ?
		private float toAutoReset;				// time remaining until the press is forgotten
		private int pressCounter = 0;			// how many times did he press the back button ?
        
	
		public void Update(){
			// check for back button pressed
			if (Input.GetKeyDown(KeyCode.Escape)){
				pressCounter++;											// count it
			
				if (!wasPressed){										// first press
					wasPressed = true;									// remember it
					toAutoReset = maxTimeInterval;						// start the auto reset
				} else {												// not the first one
					// A second press inside the window saves progress first, then schedules the
					// quit 0.2 s later in real time instead of quitting here.
					PersistData.Instance.Save(false);
					// Static, so one quit invokable is created once and shared by every instance.
					if(quitInvokable==null){quitInvokable = new Invokable(Application.Quit);}
					Invoker.InvokeDelayed(quitInvokable , 0.2f , TimeType.RealTime);
				}
			}
		
			// check if we have to auto-reset
			if (wasPressed){
				// Unscaled time keeps the window counting down even when timeScale is zero.
				toAutoReset -= Time.unscaledDeltaTime;				// countdown
				if (toAutoReset < 0){								// ooops, too late
					pressCounter = 0;								// start over
					wasPressed = false;
				}
			}
		}
        static Invokable quitInvokable;
	}
}
