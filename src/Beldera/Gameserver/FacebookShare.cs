/*
 * Shares a configured link through the Facebook SDK, then fires onSuccess when the result's Error
 * is empty and onError otherwise.
 */
using Facebook.Unity;
using UnityEngine;
using UnityEngine.Events;

namespace Beldera.Gameserver {
	public class FacebookShare : MonoBehaviour {
		public string shareLink;
		public string shareTitle;
		public string shareDescription;
		public string shareImage;
		public UnityEvent onSuccess;
		public UnityEvent onError;

		public void Share(){
			// An empty shareImage sends no image, while a null or malformed shareLink makes new
			// Uri throw.
			FB.ShareLink(new System.Uri(shareLink), shareTitle, shareDescription,
				string.IsNullOrEmpty(shareImage) ? null : new System.Uri(shareImage), OnShareResult);
		}

		private void OnShareResult(IShareResult result){
			if(string.IsNullOrEmpty(result.Error)){
				onSuccess.Invoke();
			}else{
				onError.Invoke();
			}
		}
	}
}
