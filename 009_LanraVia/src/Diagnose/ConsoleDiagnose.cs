/*
 * Implements IDiagnose by writing each event to the console as one trimmed "source type message"
 * line, ignoring showmessagebox. It keeps nothing, so the query members and LogFile throw
 * NotSupportedException.
 */
using System;

namespace LanraVia.Diagnose
{
    public class ConsoleDiagnose : IDiagnose
    {
        public ConsoleDiagnose()
        {
        }
        public string LogFile => throw new NotSupportedException();

        public void AddEvent(string source, EventType whichtype, string message, bool showmessagebox)
        {
            Console.Write($"{source} {whichtype.ToString()} {message}".Trim()+ Environment.NewLine);
        }

        public string GetAllMessages(EventType whichtype, string source)
        {
            throw new NotSupportedException();
        }

        public bool HasEvents(EventType whichtype, string source)
        {
            throw new NotSupportedException();
        }
    }
}
