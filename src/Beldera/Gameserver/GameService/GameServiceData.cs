/*
 * Holds the platform data for the native game-services login. AndroidData builds an access token
 * from the local user's identifier: the identifier, a '|', and a Hash128 of the identifier plus a
 * fixed suffix. IdFromToken recomputes that hash to check a token, and iOSData's token is always
 * empty.
 */
using System;
using Beldera.Gameserver.Model;
using UnityEngine;
using VoxelBusters.NativePlugins;


namespace Beldera.Gameserver.GameService {


public abstract class GameServiceData : PlatformData {
	public GameServiceData() {
		platform = Platform.GameService;
	}
}

}
#region android part

namespace Beldera.Gameserver.GameService {

public class AndroidData : GameServiceData {
	string accessTokenCache;

	public override string accessToken {
		get {
			// The token is cached only once it is non-empty, so a read before authentication is
			// retried on the next access.
			if(
				!string.IsNullOrEmpty( accessTokenCache ) ) 
				return accessTokenCache;
			
			if(NPBinding.GameServices.LocalUser.IsAuthenticated) {
				if(String.IsNullOrEmpty(NPBinding.GameServices.LocalUser.Identifier))
					return string.Empty;
				
				accessTokenCache = NPBinding.GameServices.LocalUser.Identifier + "|" +
				                   Hash128.Parse( NPBinding.GameServices.LocalUser.Identifier + "YOUR_TOKEN_SALT" )
					                   .ToString();
				return accessTokenCache;
			}

			return string.Empty;

		}
	}

	
	public static string IdFromToken( string token ) {
		string [] token_parts = token.Split( '|' );
		// A token with no '|', or one whose identifier itself contains '|', does not split into
		// exactly two parts and gives an empty string; a hash mismatch does too.
		if( token_parts.Length != 2 )
			return string.Empty;


		if( token_parts[1].Equals( Hash128.Parse( token_parts[0] + "YOUR_TOKEN_SALT" ).ToString() ) ) {
			return token_parts[0];
		}else
			return string.Empty;
	}
}
}

#endregion android part

#region apple part

namespace Beldera.Gameserver.GameService {

public class iOSData : GameServiceData {
	public override string accessToken => String.Empty;


	
}
}

#endregion
