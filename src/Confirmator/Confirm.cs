using UnityEngine;

namespace Confirmator {
    /// <summary>
    /// Class representing single dialogue
    /// </summary>
    public class Confirm : MonoBehaviour {
        /// <summary>
        /// The header of the dialogue
        /// </summary>
        public string header;
        /// <summary>
        /// The text of the dialogue
        /// </summary>
        public string text;
        /// <summary>
        /// Text send to cancel button
        /// </summary>
        public string cancelText;
        /// <summary>
        /// Text send to confirm button
        /// </summary>
        public string confirmText;
        /// <summary>
        /// Callback used when confirm button is pressed
        /// </summary>
        public UnityEngine.Events.UnityEvent successCallback = new UnityEngine.Events.UnityEvent();
        /// <summary>
        /// Callback used when cancel button is pressed
        /// </summary>
        public UnityEngine.Events.UnityEvent cancelCallback = new UnityEngine.Events.UnityEvent();

        /// <summary>
        /// Without a persistent cancel listener, null is passed as the cancel callback.
        /// </summary>
        public void Show() {
            ConfirmationManager.instance.Confirm(header, text, cancelText, confirmText, () => successCallback.Invoke(), (cancelCallback.GetPersistentEventCount() > 0) ? () => cancelCallback.Invoke() : null);
        }
        public override string ToString() {
            return "Dialogue - " + header;
        }
    }
}
