/*
 * Declares the diagnostics contract of adding events by source and type, asking whether any exist,
 * collecting their messages and naming a log file. Event is the record of one entry, stamped with
 * the local time when it is constructed.
 */
using System;

namespace LanraVia.Diagnose
{
    public interface IDiagnose
    {
        bool HasEvents(EventType whichtype = EventType.ET_Debug, string source="");
        string GetAllMessages(EventType whichtype, string source="");

        void AddEvent(string source, EventType whichtype, string message, bool showmessagebox = false);
        string LogFile { get; }
    }

    public class Event
    {
        public string Message { get; set; }
        public string Source { get; set; }
        public EventType EventType { get; set; }
        public DateTime DateTime { get; set; }

        public Event(string source, string message, EventType eventtype)
        {
            Source = source;
            Message = message;
            EventType = eventtype;
            DateTime = DateTime.Now;
        }
        public string ToStringFull()
        {
            // The timestamp comes from HelperX.NowToString at the moment the string is built, not
            // from the stored DateTime.
            return $"{HelperX.NowToString()} {Source} {EventType}  {Message}";
        }
        public string ToStringShort()
        {
            return Message;
        }
    }
}
