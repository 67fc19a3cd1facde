// Stand-in for the PlayFab client SDK: the common bases of every request and result.
using System;

namespace PlayFab.SharedModels
{
    /// <summary>Base of every request sent to the stand-in server.</summary>
    [Serializable]
    public class PlayFabRequestCommon
    {
    }

    /// <summary>Base of every result: the request it answers and the caller's customData.</summary>
    [Serializable]
    public class PlayFabResultCommon
    {
        public PlayFabRequestCommon Request;
        public object CustomData;
    }
}
