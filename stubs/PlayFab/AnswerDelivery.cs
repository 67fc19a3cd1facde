// Stand-in for the PlayFab client SDK: the hidden object whose Update hands the server's answers to the
// callbacks on the main thread, one frame after the call, as the SDK's own update loop does.
using UnityEngine;

namespace PlayFab.Internal
{
    /// <summary>Made by PlayFabServer on the first call (and made again if it was destroyed); lives in DontDestroyOnLoad.</summary>
    internal sealed class AnswerDelivery : MonoBehaviour
    {
        void Update()
        {
            PlayFabServer.Deliver();
        }
    }
}
