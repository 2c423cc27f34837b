/*
 * Holds one call-history entry and turns it into a single line of text. The constructor fixes the
 * caller, the called party and the start timestamp, and From, To and Incoming are set later
 * through properties. ToString uses Incoming to choose which party to show, then adds GetTimestamp
 * and GetDuration. GetDuration treats a zero From as no measured duration.
 */
using System;
using Gurock.SmartInspect;

namespace myPortalSmartAddin.DataEntities
{
    /// <summary>
    ///     Class that holds an entry to CallHistoryList
    /// </summary>
    public class Call
    {
        private readonly string _caller;

        private readonly string _called;
        private readonly long _timestamp;

        /// <summary>
        ///     Ctor
        /// </summary>
        public Call(string caller, string called, long timestamp)
        {
            SiAuto.Main.EnterMethod(Level.Debug, this, "Call");
            try
            {
                _caller = caller;
                _called = called;
                // From and To start at zero, so a call whose From is never set reports 00:00 as
                // its duration.
                From = 0;
                To = 0;
                _timestamp = timestamp;
            }
            finally
            {
                SiAuto.Main.LeaveMethod(Level.Debug, this, "Call");
            }
        }

        /// <summary>
        /// Incoming calls show the caller and outgoing calls show the called party, for example IN:
        /// from "200" at 14:05:09 - duration 01:30.
        /// </summary>
        public override string ToString()
        {
            SiAuto.Main.EnterMethod(Level.Debug, this, "ToString");
            try
            {
                string res = "";

                if (Incoming)
                {
                    res += ("IN: from \"" + _caller + "\" ");
                }
                else
                {
                    res += ("OUT: to \"" + _called + "\" ");
                }

                res += ("at " + GetTimestamp() + " - duration " + GetDuration());

                return res;
            }
            finally
            {
                SiAuto.Main.LeaveMethod(Level.Debug, this, "ToString");
            }
        }

        /// <summary>
        ///     returns the call duration as "mm:ss"
        /// </summary>
        /// <returns></returns>
        private string GetDuration()
        {
            SiAuto.Main.EnterMethod(Level.Debug, this, "GetDuration");
            try
            {
                // duration will be 0 for outgoing calls
                if (From == 0)
                    return "00:00";

                //We calculate the call duration in milliseconds, and then take seconds out of it.
                long dur = (To - From) / 10000;
                // Worked example: To - From = 900000000 ticks gives dur = 90000 ms, so seconds =
                // 90 % 60 = 30 and minutes = 1, returned as 01:30. Minutes wrap at 60, so whole
                // hours do not appear.
                int seconds = (int)(dur / 1000) % 60;
                int minutes = (int)(dur / 60000) % 60;

                return string.Format("{0}:{1}", minutes.ToString("D2"), seconds.ToString("D2"));
            }
            finally
            {
                SiAuto.Main.LeaveMethod(Level.Debug, this, "GetDuration");
            }
        }

        /// <summary>
        /// Reads the stored timestamp as DateTime ticks and keeps only the 24-hour time of day,
        /// dropping the date.
        /// </summary>
        private string GetTimestamp()
        {
            SiAuto.Main.EnterMethod(Level.Debug, this, "GetTimestamp");
            try
            {
                return new DateTime(_timestamp).ToString("HH:mm:ss");
            }
            finally
            {
                SiAuto.Main.LeaveMethod(Level.Debug, this, "GetTimestamp");
            }
        }

        public long From { get; set; }
        public long To { get; set; }
        public bool Incoming { get; set; }
    }
}
