/*
 * Collects diagnostic events by source and type, queries them through an EventType mask, and
 * exposes a log file path.
 */
namespace LanraVia.Diagnose
{
    public interface IDiagnose
    {
        string GetAllMessages(EventType whichtype, string source);
        bool HasEvents(EventType whichtype, string source);
        void AddEvent(string source, EventType whichtype, string message, bool showmessagebox);
        string LogFile { get;  }
    }
}
