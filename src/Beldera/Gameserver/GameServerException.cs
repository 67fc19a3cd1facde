/*
 * The exception type that GameserverManager's SignIn and SignOut catch and report.
 */
using System;

namespace Beldera.Gameserver
{

    public class GameServerException : Exception
    {
        public GameServerException(string message) : base(message)
        {

        }
    }
}
