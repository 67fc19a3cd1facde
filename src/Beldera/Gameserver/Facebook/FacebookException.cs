/*
 * A GameServerException for Facebook, so handlers that catch GameServerException also catch it.
 */
using UnityEngine;

namespace Beldera.Gameserver.Facebook
{
    public class FacebookException : GameServerException
    {
        public FacebookException(string message) : base(message)
        {

        }
    }
}
