namespace Zennetia.SyraLor.Routing
{
    using System;
    using Zennetia.SyraLor.Internal;

    /// <summary>
    /// Represents a note about a change to the name of a street.
    /// </summary>
    [JSONSerializable]
    public class NameChangeNote : Note
    {
        internal NameChangeNote(NameChangeNoteEvent ev, Directions dirs)
            : base(ev, dirs)
        {
        }

        private NameChangeNote()
        {
        }

        protected internal override string XmlDirectionId
        {
            get
            {
                // A null or empty Street selects the generic name-change message; any other value
                // selects the message announcing the new name.
                if (!String.IsNullOrEmpty(Street))
                {
                    return "gb_name_changes_to";
                }

                return "gb_street_changes_name";
            }
        }
    }
}
