/*
 * Serializable shapes that JsonUtility fills from Graph API answers. FBUserInfo holds a user's id,
 * name, email and picture, FBPictureData nests the picture under data as the API returns it, and
 * FBFriends holds the friends list under data.
 */
using PlayFab;
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.SocialPlatforms;
namespace Beldera.Gameserver.Facebook
{
    [Serializable]
    public class FBUserInfo
    {
        public string id;
        public string name;
        public string email;
        public FBPictureData picture;
    }

    [Serializable]
    public class FBPictureData
    {
        [SerializeField]
        public FBPicture data;
    }

    [Serializable]
    public class FBPicture
    {
        public bool is_silhouette;
        public string url;
    }

    [Serializable]
    public class FBFriends
    {
        [SerializeField]
        public List<FBUserInfo> data;
    }
}
