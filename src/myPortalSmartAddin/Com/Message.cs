/*
 * Records one gadget API exchange: a command, the request URL and an optional XML response, all
 * stored in readonly fields. The constructor logs the URL split on '&' and skips any piece
 * containing gsPass. It logs the whole URL only when it contains no gsPass at all. A GetEvents
 * message without a response is logged at Debug level, and every other message at Message level.
 * ToString gives the command name and URL.
 */
using System;
using Gurock.SmartInspect;

namespace myPortalSmartAddin.Com
{
    /// <summary>
    /// Communication message.
    /// </summary>
    public class Message
    {
        /// <summary>
        /// Initializes instance of Message class.
        /// </summary>
        /// <param name="cmd"></param>
        /// <param name="url"></param>
        /// <param name="response">XML response string, or null if request has not been completed yet</param>
        public Message(Command cmd, string url, string response)
        {
            SiAuto.Main.EnterMethod(Level.Debug, this, "Message");
            try
            {
                _url = url;
                _response = response;
                _command = cmd;
            }
            finally
            {
                // Runs after the assignments, so the fields are set. A null url makes Split throw
                // NullReferenceException, and the constructor then fails.
                string[] split = _url.Split('&');

                // Compares the enum member's name, so only Command.GetEvents together with a null
                // or empty response takes the Debug branch. A GetEvents with a response is logged
                // at Message level.
                if (_command.ToString().Equals("GetEvents") && String.IsNullOrEmpty(_response))
                {
                    SiAuto.Main.LogSeparator(Level.Debug);
                    foreach (string s in split)
                    {
                        if (!s.Contains("gsPass"))
                            SiAuto.Main.LogString(Level.Debug, "split", s);
                    }
                    SiAuto.Main.LogString(Level.Debug, "_command", _command.ToString());
                    // Checks the whole URL, so a single piece containing gsPass keeps the full URL
                    // out of the log while its other pieces still appear above.
                    if (!_url.Contains("gsPass"))
                        SiAuto.Main.LogString(Level.Debug, "_url", _url);
                    SiAuto.Main.LogString(Level.Debug, "_response", _response);

                    SiAuto.Main.LogSeparator(Level.Debug);
                }
                else
                {
                    // This branch adds a separator between the split pieces and the remaining
                    // fields, which the Debug branch does not.
                    SiAuto.Main.LogSeparator(Level.Message);

                    foreach (string s in split)
                    {
                        if (!s.Contains("gsPass"))
                            SiAuto.Main.LogString(Level.Message, "split", s);
                    }
                    SiAuto.Main.LogSeparator(Level.Message);

                    SiAuto.Main.LogString(Level.Message, "_command", _command.ToString());
                    if (!_url.Contains("gsPass"))
                        SiAuto.Main.LogString(Level.Message, "_url", _url);
                    SiAuto.Main.LogString(Level.Message, "_response", _response);
                    SiAuto.Main.LogSeparator(Level.Message);
                }
                SiAuto.Main.LeaveMethod(Level.Debug, this, "Message");
            }
        }

        /// <summary>
        /// Returns string representation of the instance.
        /// </summary>
        /// <returns></returns>
        public override string ToString()
        {
            SiAuto.Main.EnterMethod(Level.Debug, this, "ToString()");
            try
            {
                return _command + ": " + _url;
            }
            finally
            {
                SiAuto.Main.LeaveMethod(Level.Debug, this, "ToString()");
            }
        }

        #region Data

        private readonly string _url;
        private readonly string _response;
        private readonly Command _command;

        #endregion

        #region Enums

        /// <summary>
        /// Represents possible communication message types.
        /// </summary>
        public enum Command
        {
            Login,
            Logout,
            EventStart,
            EventStop,
            GetEvents,
            GetDeviceState,
            FavGroupAdd,
            FavGroupDelete,
            FavGroupRename,
            DirectoryAdd,
            DirectoryImport,
            DirectoryUpdate,
            Getversion,
            DirectoryImportStage,
            DirectoryDelete,
            MkCall,
            GetPresenceXml,
            SetPresence,
            PhBookImportStage,
            PhBookImport,
            PhBookCapability,
            ChangePw,
            KickSessions,
            SavePicture,
            EventEnd
        }

        #endregion
    }
}
