// Stand-in for Gurock.SmartInspect.Session (see SiAuto.cs): the Enter/Leave/Log* methods the add-in
// calls. Each passes its level, text and values to SiAuto.Si, which writes them if logging is on and
// the level passes. Method nesting is counted per thread and indents the entries.
using System;
using System.Drawing;

namespace Gurock.SmartInspect
{
    public class Session
    {
        [ThreadStatic] private static int _depth;
        private readonly SmartInspect _parent;

        internal Session(SmartInspect parent)
        {
            _parent = parent;
        }

        private void Log(Level level, string text) => _parent.Write(level, _depth, text);

        private static string Format(string title, object[] args) =>
            args == null || args.Length == 0 ? title : string.Format(title, args);

        private static string Qualify(object instance, string methodName) =>
            instance == null ? methodName : instance.GetType().Name + "." + methodName;

        public void EnterMethod(Level level, object instance, string methodName) => EnterMethod(level, Qualify(instance, methodName));

        public void EnterMethod(Level level, string methodName)
        {
            Log(level, "Enter: " + methodName);
            _depth++;
        }

        public void LeaveMethod(Level level, object instance, string methodName) => LeaveMethod(level, Qualify(instance, methodName));

        public void LeaveMethod(Level level, string methodName)
        {
            if (_depth > 0)
                _depth--;
            Log(level, "Leave: " + methodName);
        }

        public void EnterThread(Level level, string threadName) => Log(level, "Enter thread: " + threadName);

        public void LeaveThread(Level level, string threadName) => Log(level, "Leave thread: " + threadName);

        public void EnterProcess(Level level, string processName) => Log(level, "Enter process: " + processName);

        /// <summary>
        /// Here the separator is logged as a line of 40 dashes. SmartInspect sends a separator
        /// entry of its own kind instead.
        /// </summary>
        public void LogSeparator(Level level) => Log(level, new string('-', 40));

        public void LogMessage(string title, params object[] args) => Log(Level.Message, Format(title, args));

        public void LogWarning(string title, params object[] args) => Log(Level.Warning, Format(title, args));

        public void LogError(string title, params object[] args) => Log(Level.Error, Format(title, args));

        /// <summary>
        /// Here the colour only adds its name to the text. SmartInspect shows the entry with that
        /// background colour instead.
        /// </summary>
        public void LogColored(Level level, Color color, string title, params object[] args) =>
            Log(level, Format(title, args) + " [" + color.Name + "]");

        public void LogException(Exception ex) => Log(Level.Error, "Exception: " + ex);

        public void LogString(string name, string value) => LogString(Level.Default, name, value);

        public void LogString(Level level, string name, string value) => Log(level, name + " = \"" + value + "\"");

        public void LogInt(string name, int value) => Log(Level.Default, name + " = " + value);

        public void LogBool(string name, bool value) => LogBool(Level.Default, name, value);

        public void LogBool(Level level, string name, bool value) => Log(level, name + " = " + value);
    }
}
