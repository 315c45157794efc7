namespace Zennetia.SyraLor.Routing.LinkEdit
{
    /// <summary>
    /// Used to notify users of problems encountered when loading edits.
    /// </summary>
    public class LinkEditWarning
    {
        /// <summary>
        /// These fields back properties whose setters are internal, so code outside this assembly
        /// sees a warning as read-only.
        /// </summary>
        LinkEdit edit;
        string message;

        internal LinkEditWarning(LinkEdit edit, string message)
        {
            this.Edit = edit;
            this.Message = message;
        }

        /// <summary>
        /// The edit that failed to load.
        /// </summary>
        public LinkEdit Edit
        {
            get { return this.edit; }
            internal set { this.edit = value; }
        }

        /// <summary>
        /// Describes the issue that prevented the edit from loading.
        /// </summary>
        public string Message
        {
            get { return this.message; }
            internal set { this.message = value; }
        }
    }
}
