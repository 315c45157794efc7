/*
 * Attribute with a settable AllMembers flag; no AttributeUsage restricts its targets.
 */
using System;

namespace Support
{
    internal class SerializeAllAttribute : Attribute
    {
        public SerializeAllAttribute()
        {
        }
        public bool AllMembers { get; set; }
    }
}
