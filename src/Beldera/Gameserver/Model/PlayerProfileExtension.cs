/*
 * An extension that shows a PlayFab player's profile picture in a UI Image. The work is handed to
 * GameserverManager.Instance.PostOnExecuteSync. There the profile is wrapped with
 * User.FromPlayFab, the Facebook manager is asked for its image URL, and
 * Connection.Instance.LoadImage loads that URL into the Image.
 */
using Beldera.Gameserver;
using PlayFab.ClientModels;
using UnityEngine;
using UnityEngine.UI;

namespace Beldera.Gameserver.Model {
public static class PlayerProfileExtension {
	public static void LoadProfileImage( this PlayerProfileModel item, Image sprite ) {
		
		GameserverManager.Instance.PostOnExecuteSync( () => {
			                                           // Indexing the dictionary throws
			                                           // KeyNotFoundException when no Facebook manager is
			                                           // registered.
			                                           GameserverManager.platform[Platform.Facebook]
			                                                            .GetProfileImageUrl( User.FromPlayFab( item ),
			                                                                                url => {
				                                                                                Connection.Instance
				                                                                                          .LoadImage( url,
				                                                                                                      sprite );
			                                                                                } );
		                                           } );
	}
	
}
}
