/*
 * Attaches a single description string to a field; only one may be applied per field and the text
 * cannot change afterwards.
 */
using System;

namespace Support
{
    [AttributeUsage( AttributeTargets.Field, AllowMultiple = false )]
    internal class FieldDescriptionAttribute : Attribute
    {
        public FieldDescriptionAttribute(string description)
        {
            Description = description;
        }

        public string Description { get; private set; }
    }
}
