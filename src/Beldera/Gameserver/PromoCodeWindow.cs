/*
 * Sends the typed promo code through the API. The input and button stay locked and the loader
 * visible until a reply comes, and End restores them after success, error or empty input.
 */
using Beldera.Gameserver;
using Beldera.Persist;
using Confirmator;
using UnityEngine;
using UnityEngine.UI;
using TMPro;

namespace Beldera.Gameserver {
	public class PromoCodeWindow : MonoBehaviour {
		public TMP_InputField input;
		public GameObject loader;
		public Button button;

		public void Send(){
			loader.SetActive(true);
			button.interactable = false;
			input.interactable = false;
			if(!string.IsNullOrEmpty(input.text)) {
				API.PromoCode(input.text, 
				(message) => {
					End();
					ConfirmationManager.instance.Info("Success", message, "Close");
					// After a success, local persisted data is loaded again.
					PersistData.Instance.Load();
				}, (error) => {
					End();
					ConfirmationManager.instance.Info("Error", error, "Close");
				});
			} else {
				End();
			}
		}

		void End() {
			loader.SetActive(false);
			button.interactable = true;
			input.interactable = true;
		}
	}
}
