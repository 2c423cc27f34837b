using System;

namespace myPortalSmartAddin.DataEntities
{
    /// <summary>
    ///     Describes one or more presence updates per PU.
    ///     Since we can batch individual updates, syntax is something like sip:user1@domain.example/state;ptext;ptime;inout=0;calltype=null;callstate=0;connected=
    /// </summary>
    public class PresenceStatus
    {
        private string _user;
        /// <summary>
        /// Public unlike the other fields, so callers can read or change the state directly.
        /// </summary>
        public string _state;
        private string _ptext;
        private string _online;
        private string _inout;
        private string _calltype;
        private string _callstate;
        private string _connected;
        private DateTime _ptime;

        /// <summary>
        ///     Ctor for setting the Presence State of a particular buddy
        /// </summary>
        public PresenceStatus(string user, string state, string ptext, DateTime ptime, string online, string inout, string calltype, string callstate, string connected)
        {
            _user = user;

            // A null or empty state becomes "0", so _state is never null or empty after either
            // constructor.
            if (string.IsNullOrEmpty(state))
                _state = 0.ToString();
            else _state = state;

            _ptext = ptext;
            // Only this constructor sets presence text and time; the initial-state one leaves them
            // null and DateTime.MinValue.
            _ptime = ptime;
            _online = online;
            _inout = inout;
            _calltype = calltype;
            _callstate = callstate;
            _connected = connected;
        }

        /// <summary>
        ///     Used for initial state update
        /// </summary>
        public PresenceStatus(string user, string state, string online, string inout, string calltype, string callstate, string connected)
        {
            _user = user;

            if (string.IsNullOrEmpty(state))
                _state = 0.ToString();
            else _state = state;

            _online = online;
            _inout = inout;
            _calltype = calltype;
            _callstate = callstate;
            _connected = connected;
        }
    }
}
