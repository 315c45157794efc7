// Stand-in for the old OsmSharp tag collections and logging (OsmSharp.Collections.Tags, OsmSharp.Logging)
// called by 007 CyterixViewer. TraceEventType is OsmSharp 7's.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;

namespace OsmSharp.Collections.Tags
{
    public class Tag
    {
        public Tag(string key, string value) { Key = key; Value = value; }
        public string Key { get; }
        public string Value { get; }
        public override string ToString() => Key + "=" + Value;
    }

    public abstract class TagsCollectionBase : IEnumerable<Tag>
    {
        public abstract void Add(Tag tag);
        public abstract IEnumerator<Tag> GetEnumerator();
        IEnumerator IEnumerable.GetEnumerator() => GetEnumerator();
    }

    public class TagsCollection : TagsCollectionBase
    {
        readonly List<Tag> _tags = new List<Tag>();

        public override void Add(Tag tag) => _tags.Add(tag);

        public override IEnumerator<Tag> GetEnumerator() => _tags.GetEnumerator();
    }
}

namespace OsmSharp.Logging
{
    /// <summary>
    /// Forwards trace events to System.Diagnostics.Trace.
    /// </summary>
    public static class Log
    {
        public static void TraceEvent(string name, TraceEventType type, string message, params object[] args)
        {
            string text = args == null || args.Length == 0 ? message : string.Format(message, args);
            System.Diagnostics.Trace.WriteLine($"{type} {name}: {text}");
        }
    }
}
