// Stand-in for the maker's dialog library (EAS.DevExpressGenericDialogs), which no package registry serves: only the
// members Releaser calls.
using System;
using System.Collections.Generic;
using System.Linq;

namespace EAS.DevExpressGenericDialogs.Helper
{
    public enum LogType
    {
        Normal,
        Standard,
        Log,
        Info,
        Information,
        InformationDetail,
        Detail,
        Success,
        Warning,
        Exclamation,
        Error,
        Critical
    }

    /// <summary>One log line: when it was written, of which kind, and what it says.</summary>
    public class LogEntry
    {
        public DateTime Time { get; set; }

        public LogType Type { get; set; }

        public string Message { get; set; }

        public override string ToString() => $"{Time:yyyy-MM-dd HH:mm:ss.fff} [{Type}] {Message}";
    }

    /// <summary>
    /// Collects the log of a run. Entries may be added from several threads at once (process
    /// output handlers).
    /// </summary>
    public class LogHelper
    {
        private readonly List<LogEntry> _entries = new List<LogEntry>();

        /// <summary>A copy of the entries so far, oldest first.</summary>
        public List<LogEntry> LogEntries
        {
            get
            {
                lock (_entries)
                    return _entries.ToList();
            }
        }

        /// <summary>Adds an entry stamped with the current time. A null message (end of a process stream) adds nothing.</summary>
        public void AddLog(string message, LogType type = LogType.Normal)
        {
            if (message == null) return;
            lock (_entries)
                _entries.Add(new LogEntry { Time = DateTime.Now, Type = type, Message = message });
        }

        /// <summary>
        /// The messages, one per line. With filterByType only entries of the given types are
        /// included; otherwise all entries.
        /// </summary>
        public string GetLogEntries(bool filterByType = false, params LogType[] types) =>
            string.Join(Environment.NewLine, LogEntries.Where(x => !filterByType || types.Contains(x.Type)).Select(x => x.Message));

        /// <summary>All entries, one line each with time and type, for a log file.</summary>
        public string GetLogEntriesForLogFile() => string.Join(Environment.NewLine, LogEntries.Select(x => x.ToString()));
    }
}
