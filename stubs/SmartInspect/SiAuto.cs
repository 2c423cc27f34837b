// Stand-in for the Gurock.SmartInspect logging library (no registry serves it here): a small working
// replacement with only the members the add-in calls. SiAuto.Si holds the switches (Enabled, Level,
// LogFile) and writes the entries; SiAuto.Main is the session the code logs through (Session.cs).
using System;
using System.IO;
using System.Threading;

namespace Gurock.SmartInspect
{
    /// <summary>Entry levels, lowest first. Default stands for the session's default level, Message.</summary>
    public enum Level
    {
        Debug,
        Message,
        Warning,
        Error,
        Default
    }

    public static class SiAuto
    {
        public static readonly SmartInspect Si = new SmartInspect();
        public static readonly Session Main = new Session(Si);
    }

    public class SmartInspect
    {
        private readonly object _lock = new object();
        private StreamWriter _writer;
        private string _logFile;

        /// <summary>Entries are written only while this is true.</summary>
        public bool Enabled { get; set; }

        /// <summary>Entries below this level are dropped.</summary>
        public Level Level { get; set; } = Level.Debug;

        /// <summary>The file the entries are appended to; a new value takes effect with the next entry.</summary>
        public string LogFile
        {
            get { return _logFile; }
            set
            {
                lock (_lock)
                {
                    _writer?.Dispose();
                    _writer = null;
                    _logFile = value;
                }
            }
        }

        internal static Level Resolve(Level level) => level == Level.Default ? Level.Message : level;

        internal bool IsOn(Level level) => Enabled && Resolve(level) >= Resolve(Level);

        /// <summary>Writes one line: time, level, thread, indentation by method depth, text.</summary>
        internal void Write(Level level, int depth, string text)
        {
            if (!IsOn(level) || string.IsNullOrEmpty(_logFile))
                return;

            var thread = Thread.CurrentThread;
            var line = string.Format("{0:yyyy-MM-dd HH:mm:ss.fff}\t{1,-7}\t{2}{3}\t{4}{5}",
                DateTime.Now, Resolve(level), thread.ManagedThreadId,
                string.IsNullOrEmpty(thread.Name) ? "" : " " + thread.Name, new string(' ', 2 * depth), text);

            lock (_lock)
            {
                try
                {
                    if (_writer == null)
                        _writer = new StreamWriter(new FileStream(_logFile, FileMode.Append, FileAccess.Write,
                            FileShare.ReadWrite | FileShare.Delete)) { AutoFlush = true };
                    _writer.WriteLine(line);
                }
                catch (IOException)
                {
                    // A log that cannot be written must not break the caller, as with the library.
                    _writer = null;
                }
            }
        }
    }
}
