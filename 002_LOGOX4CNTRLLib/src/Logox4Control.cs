namespace LOGOX4CNTRLLib {
    using System.Runtime.InteropServices;

    /// <summary>
    /// The coclass interface of the control: the type callers declare, with the default
    /// interface and the event interface of Logox4ControlClass.
    /// </summary>
    [ComImport()]
    [Guid("1CE80D23-AE1B-4954-9081-2AD13F47F383")]
    [CoClass(typeof(Logox4ControlClass))]
    public interface Logox4Control : ILogox4Control, _ILogox4ControlEvents_Event {
    }

    /// <summary>
    /// The events of _ILogox4ControlEvents as .NET events; _ILogox4ControlEvents_EventProvider
    /// connects each handler to the control's connection point.
    /// </summary>
    [ComVisible(false)]
    [ComEventInterface(typeof(_ILogox4ControlEvents), typeof(_ILogox4ControlEvents_EventProvider))]
    [TypeLibType(TypeLibTypeFlags.FHidden)]
    public interface _ILogox4ControlEvents_Event {
        event _ILogox4ControlEvents_NotifyActionEventHandler NotifyAction;
        event _ILogox4ControlEvents_NotifyMarkEventHandler NotifyMark;
        event _ILogox4ControlEvents_NotifyChunkEventHandler NotifyChunk;
        event _ILogox4ControlEvents_NotifyParamEventHandler NotifyParam;
        event _ILogox4ControlEvents_NotifySentenceEventHandler NotifySentence;
        event _ILogox4ControlEvents_NotifyWordEventHandler NotifyWord;
        event _ILogox4ControlEvents_NotifyMouthEventHandler NotifyMouth;
        event _ILogox4ControlEvents_NotifyVisemeEventHandler NotifyViseme;
    }

    /// <summary>The event members of the coclass; the runtime routes them to the event provider.</summary>
    public partial class Logox4ControlClass {
        /// <summary>
        /// These extern events have no body. The runtime routes their add and remove to the event
        /// provider named on _ILogox4ControlEvents_Event.
        /// </summary>
        public virtual extern event _ILogox4ControlEvents_NotifyActionEventHandler NotifyAction;
        public virtual extern event _ILogox4ControlEvents_NotifyMarkEventHandler NotifyMark;
        public virtual extern event _ILogox4ControlEvents_NotifyChunkEventHandler NotifyChunk;
        public virtual extern event _ILogox4ControlEvents_NotifyParamEventHandler NotifyParam;
        public virtual extern event _ILogox4ControlEvents_NotifySentenceEventHandler NotifySentence;
        public virtual extern event _ILogox4ControlEvents_NotifyWordEventHandler NotifyWord;
        public virtual extern event _ILogox4ControlEvents_NotifyMouthEventHandler NotifyMouth;
        public virtual extern event _ILogox4ControlEvents_NotifyVisemeEventHandler NotifyViseme;
    }

    /// <summary>The provider's add_/remove_ methods meet the events of _ILogox4ControlEvents_Event.</summary>
    internal sealed partial class _ILogox4ControlEvents_EventProvider {
        /// <summary>
        /// Each explicit event forwards to the provider's add_ or remove_ method of the same name.
        /// </summary>
        event _ILogox4ControlEvents_NotifyActionEventHandler _ILogox4ControlEvents_Event.NotifyAction { add { add_NotifyAction(value); } remove { remove_NotifyAction(value); } }
        event _ILogox4ControlEvents_NotifyMarkEventHandler _ILogox4ControlEvents_Event.NotifyMark { add { add_NotifyMark(value); } remove { remove_NotifyMark(value); } }
        event _ILogox4ControlEvents_NotifyChunkEventHandler _ILogox4ControlEvents_Event.NotifyChunk { add { add_NotifyChunk(value); } remove { remove_NotifyChunk(value); } }
        event _ILogox4ControlEvents_NotifyParamEventHandler _ILogox4ControlEvents_Event.NotifyParam { add { add_NotifyParam(value); } remove { remove_NotifyParam(value); } }
        event _ILogox4ControlEvents_NotifySentenceEventHandler _ILogox4ControlEvents_Event.NotifySentence { add { add_NotifySentence(value); } remove { remove_NotifySentence(value); } }
        event _ILogox4ControlEvents_NotifyWordEventHandler _ILogox4ControlEvents_Event.NotifyWord { add { add_NotifyWord(value); } remove { remove_NotifyWord(value); } }
        event _ILogox4ControlEvents_NotifyMouthEventHandler _ILogox4ControlEvents_Event.NotifyMouth { add { add_NotifyMouth(value); } remove { remove_NotifyMouth(value); } }
        event _ILogox4ControlEvents_NotifyVisemeEventHandler _ILogox4ControlEvents_Event.NotifyViseme { add { add_NotifyViseme(value); } remove { remove_NotifyViseme(value); } }

        /// <summary>
        /// The finalizer runs the same cleanup as Dispose. ReleaseSinks returns at once once the
        /// connection point is null, so running both is harmless.
        /// </summary>
        ~_ILogox4ControlEvents_EventProvider() {
            this.ReleaseSinks();
        }

        /// <summary>The cleanup of Dispose and the finalizer: every sink is unadvised and the connection point released.</summary>
        private void ReleaseSinks() {
            // Locks this provider so that two runs of the cleanup, from Dispose and from the
            // finalizer, cannot unadvise the same sinks twice.
            System.Threading.Monitor.Enter(this);
            try {
                // Null means either no sink was ever advised or the cleanup has already run. Both
                // cases return here.
                if (this.m_ConnectionPoint == null) {
                    return;
                }
                // Every sink is unadvised by the cookie it was advised with. This must happen
                // before the connection point is released below, since Unadvise is called on it.
                foreach (_ILogox4ControlEvents_SinkHelper sink in this.m_aEventSinkHelpers) {
                    this.m_ConnectionPoint.Unadvise(sink.m_dwCookie);
                }
                // ReleaseComObject accepts only a runtime callable wrapper, so other objects are
                // left alone.
                if (Marshal.IsComObject(this.m_ConnectionPoint)) {
                    Marshal.ReleaseComObject(this.m_ConnectionPoint);
                }
                // Clearing both fields marks the cleanup as done, so the null check above stops a
                // second run.
                this.m_ConnectionPoint = null;
                this.m_aEventSinkHelpers = null;
            }
            finally {
                System.Threading.Monitor.Exit(this);
            }
        }
    }
}
