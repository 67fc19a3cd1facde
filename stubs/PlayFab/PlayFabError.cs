// Stand-in for the PlayFab client SDK: the error handed to a call's error callback and its codes.
using System;
using System.Collections.Generic;

namespace PlayFab
{
    /// <summary>The error codes the stand-in server answers with (numbered as PlayFab numbers them).</summary>
    public enum PlayFabErrorCode
    {
        InvalidParams = 1000,
        AccountNotFound = 1001,
        NameNotAvailable = 1058,
        NotAuthenticated = 1074,
        CloudScriptNotFound = 1229
    }

    /// <summary>A failed call: the code, a readable message and, for bad parameters, the details per field.</summary>
    [Serializable]
    public class PlayFabError
    {
        public PlayFabErrorCode Error;
        public string ErrorMessage;
        public Dictionary<string, List<string>> ErrorDetails;
    }
}
