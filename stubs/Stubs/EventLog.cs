// Stand-in of the Windows event log (System.Diagnostics.EventLog), which does not run on Linux:
// every entry is written as one line to standard error.
namespace System.Diagnostics
{
    public enum EventLogEntryType
    {
        Error = 1,
        Warning = 2,
        Information = 4
    }

    public class EventLog
    {
        public EventLog(string logName)
        {
        }

        public string Source { get; set; } = "";

        public void WriteEntry(string message, EventLogEntryType type, int eventID)
        {
            Console.Error.WriteLine($"{Source} {type} {eventID}: {message}");
        }
    }
}
