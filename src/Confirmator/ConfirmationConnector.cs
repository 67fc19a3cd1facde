/*
 * Forwards confirm and cancel button presses to the ConfirmationManager singleton. A press is
 * dropped unless the manager exists and a dialogue is active.
 */
using UnityEngine;

namespace Confirmator {
    /// <summary>
    /// Class used for call confirm buttons from ConfirmationClass
    /// </summary>
    public class ConfirmationConnector : MonoBehaviour {
        public void Confirm() {
            if (ConfirmationManager.instance != null && ConfirmationManager.instance.isActive) {
                ConfirmationManager.instance.confirmHitted();
            }
        }

        public void Cancel() {
            if (ConfirmationManager.instance != null && ConfirmationManager.instance.isActive) {
                ConfirmationManager.instance.cancelHitted();
            }
        }
    }
}
