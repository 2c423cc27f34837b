/*
 * Event arguments that carry a connection status with a short and a long error text, optionally
 * tagged with the Command they relate to.
 */
using static myPortalSmartAddin.Com.Message;
using System;

namespace myPortalSmartAddin.DataEntities
{
    /// <summary>
    ///     Used when handling connection status and errors/status messages.
    /// </summary>
    public class ConnectionStatusEventArgs : EventArgs
    {
        public ConnectionStatusEventArgs(ConnectionStatus statusValue,
            Command command,
            string errorMessage,
            string longErrorMessage)
        {
            Status = statusValue;
            Command = command;
            Error = errorMessage;
            LongError = longErrorMessage;
        }

        /// <summary>
        /// Without a command argument, Command keeps its type's default value.
        /// </summary>
        public ConnectionStatusEventArgs(ConnectionStatus statusValue,
            string errorMessage,
            string longErrorMessage)
        {
            Status = statusValue;
            Error = errorMessage;
            LongError = longErrorMessage;
        }

        /// <summary>
        /// All four properties have private setters, so they only change inside the constructors.
        /// </summary>
        public ConnectionStatus Status { get; private set; }
        public Command Command { get; private set; }
        public string Error { get; private set; }
        public string LongError { get; private set; }
    }
}
