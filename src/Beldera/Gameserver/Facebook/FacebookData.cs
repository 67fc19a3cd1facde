/*
 * Facebook's kind of platform data: the constructor marks it as Facebook, and the access token is
 * read live from the Facebook SDK on each get, so a logged-in session is needed.
 */
using PlayFab;
using UnityEngine;
using UnityEngine.SocialPlatforms;


namespace Beldera.Gameserver.Facebook{
public class FacebookData : PlatformData
{
    public FBUserInfo userInfo;

    public override string accessToken
    {
        get
        {
            return global::Facebook.Unity.AccessToken.CurrentAccessToken.TokenString;
        }
    }

    public FacebookData()
    {
        platform = Platform.Facebook;
    }
}
}
