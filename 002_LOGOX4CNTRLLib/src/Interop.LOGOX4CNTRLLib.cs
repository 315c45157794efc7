/*
 * Connects a COM event source to .NET delegates through a connection point. The provider holds the
 * source as an IConnectionPointContainer. The first add of any of the eight handler kinds looks up
 * one connection point and creates a list. From then on, each add builds its own sink, registers
 * it with Advise, and stores the returned cookie, the handler and the sink. When the source calls
 * a Notify method on a sink, the sink forwards the arguments to the one delegate it holds. Remove
 * finds the first sink holding an equal delegate, unregisters it by cookie and, after the last
 * sink, releases the connection point. Every add and remove locks the provider instance.
 */
namespace LOGOX4CNTRLLib
{
    /// <summary>
    /// This is the object handed to Advise as the implementation of the event interface. Its
    /// attributes hide it from type-library browsers and give it no class interface, so COM callers
    /// reach it only through _ILogox4ControlEvents. Its public fields are written by the provider
    /// class below.
    /// </summary>
    [System.Runtime.InteropServices.TypeLibTypeAttribute(
        System.Runtime.InteropServices.TypeLibTypeFlags.FHidden)]
    [System.Runtime.InteropServices.ClassInterfaceAttribute(
        (System.Runtime.InteropServices.ClassInterfaceType.None))]
    public sealed class _ILogox4ControlEvents_SinkHelper :
        _ILogox4ControlEvents
    {
        // Constructors
        internal _ILogox4ControlEvents_SinkHelper()
        {
            // A new sink starts with cookie zero and all eight delegates null, so it ignores every
            // notification. The provider then stores the Advise cookie and one handler, which
            // decides the single Notify method this sink passes on.
            this.m_dwCookie = 0;
            this.m_NotifyActionDelegate = null;
            this.m_NotifyMarkDelegate = null;
            this.m_NotifyChunkDelegate = null;
            this.m_NotifyParamDelegate = null;
            this.m_NotifySentenceDelegate = null;
            this.m_NotifyWordDelegate = null;
            this.m_NotifyMouthDelegate = null;
            this.m_NotifyVisemeDelegate = null;
        }

        // Methods
        public void NotifyAction(int ActionType, int ActionId)
        {
            // The delegate is non-null only for a sink built by add_NotifyAction. Any other sink
            // returns here without effect. A call that arrives between Advise and the handler
            // being stored also returns here. An exception thrown by the handler propagates out of
            // this method to the caller.
            if (this.m_NotifyActionDelegate != null)
            {
                this.m_NotifyActionDelegate.Invoke(
                    ActionType, ActionId);
                return;
            }
            return;
        }
        public void NotifyMark(int Marker)
        {
            if (this.m_NotifyMarkDelegate != null)
            {
                // Only a sink built by add_NotifyMark has this delegate. It receives the marker
                // value unchanged, and every other sink drops the call.
                this.m_NotifyMarkDelegate.Invoke(Marker);
                return;
            }
            return;
        }
        public void NotifyChunk(int ChunkType, int ChunkId)
        {
            // The two integers are passed through in the same order, and only to a sink built by
            // add_NotifyChunk.
            if (this.m_NotifyChunkDelegate != null)
            {
                this.m_NotifyChunkDelegate.Invoke(ChunkType, ChunkId);
                return;
            }
            return;
        }
        public void NotifyParam(int ParamType, int ParamId)
        {
            // Passes the type and id to the handler of a sink built by add_NotifyParam. When the
            // field is null the call is discarded.
            if (this.m_NotifyParamDelegate != null)
            {
                this.m_NotifyParamDelegate.Invoke(ParamType, ParamId);
                return;
            }
            return;
        }
        public void NotifySentence(int StartSentence,
            int SentenceLength)
        {
            // The start and length arrive from the source as they are and are forwarded without
            // any range check.
            if (this.m_NotifySentenceDelegate != null)
            {
                this.m_NotifySentenceDelegate.Invoke(
                    StartSentence, SentenceLength);
                return;
            }
            return;
        }
        public void NotifyWord(int StartWord, int WordLength)
        {
            // Like NotifySentence, the start and length are forwarded unchecked, here to the
            // handler stored by add_NotifyWord.
            if (this.m_NotifyWordDelegate != null)
            {
                this.m_NotifyWordDelegate.Invoke(StartWord,
                    WordLength);
                return;
            }
            return;
        }
        public void NotifyMouth(int XPos, int YPos)
        {
            // Both coordinates go straight to the handler. No sink built by any other add method
            // reacts.
            if (this.m_NotifyMouthDelegate != null)
            {
                this.m_NotifyMouthDelegate.Invoke(XPos, YPos);
                return;
            }
            return;
        }
        public void NotifyViseme(int Viseme)
        {
            // The last of the eight forwarding methods; the single integer reaches only a sink
            // built by add_NotifyViseme.
            if (this.m_NotifyVisemeDelegate != null)
            {
                this.m_NotifyVisemeDelegate.Invoke(Viseme);
                return;
            }
            return;
        }

        // Fields
        public _ILogox4ControlEvents_NotifyActionEventHandler
            m_NotifyActionDelegate;
        /// <summary>
        /// The provider fills exactly one of these eight handler fields per sink. The field chosen
        /// by the add method is the one its matching remove method compares against.
        /// </summary>
        public _ILogox4ControlEvents_NotifyMarkEventHandler
            m_NotifyMarkDelegate;
        public _ILogox4ControlEvents_NotifyChunkEventHandler
            m_NotifyChunkDelegate;
        public _ILogox4ControlEvents_NotifyParamEventHandler
            m_NotifyParamDelegate;
        public _ILogox4ControlEvents_NotifySentenceEventHandler
            m_NotifySentenceDelegate;
        public _ILogox4ControlEvents_NotifyWordEventHandler
            m_NotifyWordDelegate;
        public _ILogox4ControlEvents_NotifyMouthEventHandler
            m_NotifyMouthDelegate;
        public _ILogox4ControlEvents_NotifyVisemeEventHandler
            m_NotifyVisemeDelegate;
        /// <summary>
        /// Holds the cookie returned by Advise. The remove methods pass it to Unadvise, so it must
        /// stay as Advise set it while the sink is registered.
        /// </summary>
        public int m_dwCookie;
    }
}

namespace LOGOX4CNTRLLib
{
    internal sealed partial class _ILogox4ControlEvents_EventProvider : 
        _ILogox4ControlEvents_Event, 
        System.IDisposable
    {
        // Constructors
        public _ILogox4ControlEvents_EventProvider(object container)
        {
            // The cast fails with InvalidCastException if the object does not support
            // IConnectionPointContainer. No connection point is looked up here; that waits for the
            // first add.
            this.m_ConnectionPointContainer = (
                System.Runtime.InteropServices.ComTypes.
                    IConnectionPointContainer)container;
        }

        // Methods
        public void add_NotifyAction(
            _ILogox4ControlEvents_NotifyActionEventHandler handler)
        {
            // Locking this instance runs all sixteen add and remove methods one at a time, because
            // they share the connection point and the list. Other code that locks the same
            // provider object will also block them.
            System.Threading.Monitor.Enter(this);
            try
            {
                // The connection point is null before the first add and again after the last sink
                // is removed. Init then sets it and a fresh list together.
                if (this.m_ConnectionPoint == null)
                {
                    this.Init();
                }
                // Every add makes a new sink, even for a delegate already added. Adding the same
                // handler twice gives two sinks and two cookies, and each notification invokes it
                // twice.
                _ILogox4ControlEvents_SinkHelper
                    _ILogox4ControlEvents_SinkHelper01 = 
                        new _ILogox4ControlEvents_SinkHelper();
                int intCookie = 0;
                // Advise returns the cookie through the out parameter. If Advise throws, the sink
                // never reaches the list, and the finally block still releases the lock.
                this.m_ConnectionPoint.Advise(
                    _ILogox4ControlEvents_SinkHelper01, out intCookie);
                _ILogox4ControlEvents_SinkHelper01.m_dwCookie = 
                    intCookie;
                // The handler is stored only after Advise. A notification delivered in between
                // finds a null field and is discarded by the sink's check.
                _ILogox4ControlEvents_SinkHelper01.
                    m_NotifyActionDelegate = handler;
                // The list keeps the sink reachable and holds the cookie that remove needs.
                // Without this step the sink could not be found again to unregister it.
                this.m_aEventSinkHelpers.Add(
                    _ILogox4ControlEvents_SinkHelper01);
                return;
            }
            finally
            {
                System.Threading.Monitor.Exit(this);
            }
        }
        public void remove_NotifyAction(
            _ILogox4ControlEvents_NotifyActionEventHandler handler)
        {
            System.Threading.Monitor.Enter(this);
            try
            {
                // A null list means no handler of any kind is registered since the last full
                // release. Removing then does nothing, as does removing a handler that was never
                // added.
                if (this.m_aEventSinkHelpers != null)
                {
                    int intCounter = 0;
                    // The count is read before any RemoveAt, so it includes the sink about to be
                    // removed. That is why the test below compares it with 1 and not with 0.
                    int intCountEventHelpers = 
                        this.m_aEventSinkHelpers.Count;
                    if (0 < intCountEventHelpers)
                    {
                        do
                        {
                            _ILogox4ControlEvents_SinkHelper 
                                _ILogox4ControlEvents_SinkHelper01 = 
                                    (_ILogox4ControlEvents_SinkHelper)
                                        this.m_aEventSinkHelpers[intCounter];
                            // Only sinks whose action field is set are compared, so an equal
                            // delegate stored under another kind is never matched. Delegate.Equals
                            // compares target, method and invocation list, not the reference.
                            if (_ILogox4ControlEvents_SinkHelper01.
                                    m_NotifyActionDelegate != null &&
                                _ILogox4ControlEvents_SinkHelper01.
                                    m_NotifyActionDelegate.Equals(handler))
                            {
                                // The sink leaves the list before Unadvise. The break that follows
                                // means the indices shifted by RemoveAt are never read again in
                                // this call.
                                this.m_aEventSinkHelpers.RemoveAt(intCounter);
                                this.m_ConnectionPoint.Unadvise(
                                    _ILogox4ControlEvents_SinkHelper01.m_dwCookie);
                                // For example, with two sinks the count is 2, so the loop ends and
                                // the connection point is kept for the remaining sink. Removing
                                // that last one later reads a count of 1 and falls through to the
                                // release.
                                if (intCountEventHelpers > 1)
                                {
                                    break;
                                }
                                // Once the connection point is released and both fields are
                                // nulled, the next add of any kind sees a null connection point.
                                // It then calls Init for a new lookup and an empty list.
                                System.Runtime.InteropServices.Marshal.
                                    ReleaseComObject(this.m_ConnectionPoint);
                                this.m_ConnectionPoint = null;
                                this.m_aEventSinkHelpers = null;
                                break;
                            }
                            // Only the first match is removed. A handler added twice needs two
                            // removes before it stops being called.
                            intCounter = intCounter + 1;
                        }
                        while (intCounter < intCountEventHelpers);
                    }
                }
            }
            finally
            {
                System.Threading.Monitor.Exit(this);
            }
        }
        public void add_NotifyMark(
            _ILogox4ControlEvents_NotifyMarkEventHandler handler)
        {
            System.Threading.Monitor.Enter(this);
            try
            {
                // The shared setup is the same as in add_NotifyAction. Mark sinks and action sinks
                // use one connection point and one list, so the first add of either kind starts
                // both.
                if (this.m_ConnectionPoint == null)
                {
                    this.Init();
                }
                _ILogox4ControlEvents_SinkHelper
                    _ILogox4ControlEvents_SinkHelper01 = 
                        new _ILogox4ControlEvents_SinkHelper();
                int intCookie = 0;
                this.m_ConnectionPoint.Advise(
                    _ILogox4ControlEvents_SinkHelper01, out intCookie);
                _ILogox4ControlEvents_SinkHelper01.m_dwCookie = 
                    intCookie;
                // Only the mark field is set, so this sink reacts to NotifyMark and to no other
                // notification.
                _ILogox4ControlEvents_SinkHelper01.
                    m_NotifyMarkDelegate = handler;
                this.m_aEventSinkHelpers.Add(
                    _ILogox4ControlEvents_SinkHelper01);
                return;
            }
            finally
            {
                System.Threading.Monitor.Exit(this);
            }
        }
        public void remove_NotifyMark(
            _ILogox4ControlEvents_NotifyMarkEventHandler handler)
        {
            System.Threading.Monitor.Enter(this);
            try
            {
                // The list is shared by all kinds. A null list here may follow the removal of the
                // last sink of a different kind.
                if (this.m_aEventSinkHelpers != null)
                {
                    int intCounter = 0;
                    int intCountEventHelpers = 
                        this.m_aEventSinkHelpers.Count;
                    if (0 < intCountEventHelpers)
                    {
                        do
                        {
                            _ILogox4ControlEvents_SinkHelper 
                                _ILogox4ControlEvents_SinkHelper01 = 
                                    (_ILogox4ControlEvents_SinkHelper)this.
                                        m_aEventSinkHelpers[intCounter];
                            // Matches only on the mark field. A sink holding an equal delegate in
                            // its action field is passed over.
                            if (_ILogox4ControlEvents_SinkHelper01.
                                    m_NotifyMarkDelegate != null &&
                                _ILogox4ControlEvents_SinkHelper01.
                                    m_NotifyMarkDelegate.Equals(handler))
                            {
                                this.m_aEventSinkHelpers.RemoveAt(intCounter);
                                this.m_ConnectionPoint.Unadvise(
                                    _ILogox4ControlEvents_SinkHelper01.m_dwCookie);
                                // The last-sink test counts sinks of every kind. Removing a mark
                                // handler while an action handler remains keeps the connection
                                // point alive.
                                if (intCountEventHelpers > 1)
                                {
                                    break;
                                }
                                System.Runtime.InteropServices.Marshal.
                                    ReleaseComObject(this.m_ConnectionPoint);
                                this.m_ConnectionPoint = null;
                                this.m_aEventSinkHelpers = null;
                                break;
                            }
                            intCounter = intCounter + 1;
                        }
                        while (intCounter < intCountEventHelpers);
                    }
                }
            }
            finally
            {
                System.Threading.Monitor.Exit(this);
            }
        }
        public void add_NotifyChunk(
            _ILogox4ControlEvents_NotifyChunkEventHandler handler)
        {
            System.Threading.Monitor.Enter(this);
            try
            {
                // Follows the same lazy setup. Init runs only when no sink of any kind is
                // registered.
                if (this.m_ConnectionPoint == null)
                {
                    this.Init();
                }
                _ILogox4ControlEvents_SinkHelper 
                    _ILogox4ControlEvents_SinkHelper01 = 
                        new _ILogox4ControlEvents_SinkHelper();
                int intCookie = 0;
                this.m_ConnectionPoint.Advise(
                    _ILogox4ControlEvents_SinkHelper01, out intCookie);
                _ILogox4ControlEvents_SinkHelper01.m_dwCookie = 
                    intCookie;
                // The chunk field gets the handler, so NotifyChunk calls on this sink reach it.
                _ILogox4ControlEvents_SinkHelper01.
                    m_NotifyChunkDelegate = handler;
                this.m_aEventSinkHelpers.Add(
                    _ILogox4ControlEvents_SinkHelper01);
                return;
            }
            finally
            {
                System.Threading.Monitor.Exit(this);
            }
        }
        public void remove_NotifyChunk(
            _ILogox4ControlEvents_NotifyChunkEventHandler handler)
        {
            System.Threading.Monitor.Enter(this);
            try
            {
                if (this.m_aEventSinkHelpers != null)
                {
                    int intCounter = 0;
                    int intCountEventHelpers = 
                        this.m_aEventSinkHelpers.Count;
                    if (0 < intCountEventHelpers)
                    {
                        do
                        {
                            _ILogox4ControlEvents_SinkHelper 
                                _ILogox4ControlEvents_SinkHelper01 = 
                                    (_ILogox4ControlEvents_SinkHelper)
                                        this.m_aEventSinkHelpers[intCounter];
                            // The search scans from index 0 in the order sinks were added. Among
                            // duplicates, the oldest chunk sink is removed first.
                            if (_ILogox4ControlEvents_SinkHelper01.
                                    m_NotifyChunkDelegate != null &&
                                _ILogox4ControlEvents_SinkHelper01.
                                    m_NotifyChunkDelegate.Equals(handler))
                            {
                                this.m_aEventSinkHelpers.RemoveAt(intCounter);
                                this.m_ConnectionPoint.Unadvise(
                                    _ILogox4ControlEvents_SinkHelper01.m_dwCookie);
                                // Example: one action sink and one chunk sink give a count of 2.
                                // Removing the chunk handler breaks here, and the action sink
                                // keeps the connection point.
                                if (intCountEventHelpers > 1)
                                {
                                    break;
                                }
                                System.Runtime.InteropServices.Marshal.
                                    ReleaseComObject(this.m_ConnectionPoint);
                                this.m_ConnectionPoint = null;
                                this.m_aEventSinkHelpers = null;
                                break;
                            }
                            intCounter = intCounter + 1;
                        }
                        while (intCounter < intCountEventHelpers);
                    }
                }
            }
            finally
            {
                System.Threading.Monitor.Exit(this);
            }
        }
        public void add_NotifyParam(
            _ILogox4ControlEvents_NotifyParamEventHandler handler)
        {
            System.Threading.Monitor.Enter(this);
            try
            {
                if (this.m_ConnectionPoint == null)
                {
                    // Setup runs here only if an earlier remove released everything or nothing was
                    // added yet.
                    this.Init();
                }
                _ILogox4ControlEvents_SinkHelper 
                    _ILogox4ControlEvents_SinkHelper01 = 
                        new _ILogox4ControlEvents_SinkHelper();
                int intCookie = 0;
                this.m_ConnectionPoint.Advise(
                    _ILogox4ControlEvents_SinkHelper01, out intCookie);
                _ILogox4ControlEvents_SinkHelper01.m_dwCookie = 
                    intCookie;
                // The param field is the only one set. A handler passed to both add_NotifyParam
                // and add_NotifyChunk occupies two separate sinks.
                _ILogox4ControlEvents_SinkHelper01.
                    m_NotifyParamDelegate = handler;
                this.m_aEventSinkHelpers.Add(
                    _ILogox4ControlEvents_SinkHelper01);
                return;
            }
            finally
            {
                System.Threading.Monitor.Exit(this);
            }
        }
        public void remove_NotifyParam(
            _ILogox4ControlEvents_NotifyParamEventHandler handler)
        {
            System.Threading.Monitor.Enter(this);
            try
            {
                // Reaching the loop needs a non-null list. After the release below, later removes
                // of any kind return at this check.
                if (this.m_aEventSinkHelpers != null)
                {
                    int intCounter = 0;
                    int intCountEventHelpers = 
                        this.m_aEventSinkHelpers.Count;
                    if (0 < intCountEventHelpers)
                    {
                        do
                        {
                            _ILogox4ControlEvents_SinkHelper 
                                _ILogox4ControlEvents_SinkHelper01 = 
                                    (_ILogox4ControlEvents_SinkHelper)
                                        this.m_aEventSinkHelpers[intCounter];
                            // A null handler argument never matches, because a stored delegate is
                            // compared only when the field is non-null, so nothing is removed.
                            if (_ILogox4ControlEvents_SinkHelper01.
                                    m_NotifyParamDelegate != null &&
                                _ILogox4ControlEvents_SinkHelper01.
                                    m_NotifyParamDelegate.Equals(handler))
                            {
                                this.m_aEventSinkHelpers.RemoveAt(intCounter);
                                this.m_ConnectionPoint.Unadvise(
                                    _ILogox4ControlEvents_SinkHelper01.m_dwCookie);
                                if (intCountEventHelpers > 1)
                                {
                                    break;
                                }
                                // The release runs only when this sink was the single entry in the
                                // list, whichever kind the earlier sinks were.
                                System.Runtime.InteropServices.Marshal.
                                    ReleaseComObject(this.m_ConnectionPoint);
                                this.m_ConnectionPoint = null;
                                this.m_aEventSinkHelpers = null;
                                break;
                            }
                            intCounter = intCounter + 1;
                        }
                        while (intCounter < intCountEventHelpers);
                    }
                }
            }
            finally
            {
                System.Threading.Monitor.Exit(this);
            }
        }
        public void add_NotifySentence(
            _ILogox4ControlEvents_NotifySentenceEventHandler handler)
        {
            System.Threading.Monitor.Enter(this);
            try
            {
                if (this.m_ConnectionPoint == null)
                {
                    // The same lazy initialisation as the other add methods applies.
                    this.Init();
                }
                _ILogox4ControlEvents_SinkHelper 
                    _ILogox4ControlEvents_SinkHelper01 = 
                        new _ILogox4ControlEvents_SinkHelper();
                int intCookie = 0;
                this.m_ConnectionPoint.Advise(
                    _ILogox4ControlEvents_SinkHelper01, out intCookie);
                _ILogox4ControlEvents_SinkHelper01.m_dwCookie = 
                    intCookie;
                // Once stored, every NotifySentence call the source makes on this sink invokes the
                // handler with the start and length it sent.
                _ILogox4ControlEvents_SinkHelper01.
                    m_NotifySentenceDelegate = handler;
                this.m_aEventSinkHelpers.Add(
                    _ILogox4ControlEvents_SinkHelper01);
                return;
            }
            finally
            {
                System.Threading.Monitor.Exit(this);
            }
        }
        public void remove_NotifySentence(
            _ILogox4ControlEvents_NotifySentenceEventHandler handler)
        {
            System.Threading.Monitor.Enter(this);
            try
            {
                // A remove without a matching sentence sink walks the whole list and leaves it
                // unchanged.
                if (this.m_aEventSinkHelpers != null)
                {
                    int intCounter = 0;
                    int intCountEventHelpers = 
                        this.m_aEventSinkHelpers.Count;
                    if (0 < intCountEventHelpers)
                    {
                        do
                        {
                            _ILogox4ControlEvents_SinkHelper 
                                _ILogox4ControlEvents_SinkHelper01 = 
                                    (_ILogox4ControlEvents_SinkHelper)
                                        this.m_aEventSinkHelpers[intCounter];
                            // Equality, not identity, decides the match, so a newly built delegate
                            // for the same method and target removes the stored one.
                            if (_ILogox4ControlEvents_SinkHelper01.
                                    m_NotifySentenceDelegate != null &&
                                _ILogox4ControlEvents_SinkHelper01.
                                    m_NotifySentenceDelegate.Equals(handler))
                            {
                                this.m_aEventSinkHelpers.RemoveAt(intCounter);
                                this.m_ConnectionPoint.Unadvise(
                                    _ILogox4ControlEvents_SinkHelper01.m_dwCookie);
                                // If the count was above 1, the list and the connection point stay
                                // for the sinks that remain.
                                if (intCountEventHelpers > 1)
                                {
                                    break;
                                }
                                System.Runtime.InteropServices.Marshal.
                                    ReleaseComObject(this.m_ConnectionPoint);
                                this.m_ConnectionPoint = null;
                                this.m_aEventSinkHelpers = null;
                                break;
                            }
                            intCounter = intCounter + 1;
                        }
                        while (intCounter < intCountEventHelpers);
                    }
                }
            }
            finally
            {
                System.Threading.Monitor.Exit(this);
            }
        }
        public void add_NotifyWord(
            _ILogox4ControlEvents_NotifyWordEventHandler handler)
        {
            System.Threading.Monitor.Enter(this);
            try
            {
                // The lazy setup again pairs Init with a null connection point.
                if (this.m_ConnectionPoint == null)
                {
                    this.Init();
                }
                _ILogox4ControlEvents_SinkHelper 
                    _ILogox4ControlEvents_SinkHelper01 = 
                        new _ILogox4ControlEvents_SinkHelper();
                int intCookie = 0;
                this.m_ConnectionPoint.Advise(
                    _ILogox4ControlEvents_SinkHelper01, out intCookie);
                _ILogox4ControlEvents_SinkHelper01.m_dwCookie = 
                    intCookie;
                // The word field gets the handler. The other seven fields stay null from the
                // sink's constructor.
                _ILogox4ControlEvents_SinkHelper01.
                    m_NotifyWordDelegate = handler;
                this.m_aEventSinkHelpers.Add(
                    _ILogox4ControlEvents_SinkHelper01);
                return;
            }
            finally
            {
                System.Threading.Monitor.Exit(this);
            }
        }
        public void remove_NotifyWord(
            _ILogox4ControlEvents_NotifyWordEventHandler handler)
        {
            System.Threading.Monitor.Enter(this);
            try
            {
                // Before the first add, and after the last remove, the list is null and this
                // method returns without work.
                if (this.m_aEventSinkHelpers != null)
                {
                    int intCounter = 0;
                    int intCountEventHelpers = 
                        this.m_aEventSinkHelpers.Count;
                    if (0 < intCountEventHelpers)
                    {
                        do
                        {
                            _ILogox4ControlEvents_SinkHelper 
                                _ILogox4ControlEvents_SinkHelper01 = 
                                    (_ILogox4ControlEvents_SinkHelper)this.
                                        m_aEventSinkHelpers[intCounter];
                            // The comparison uses only the word field of each sink in the list.
                            if (_ILogox4ControlEvents_SinkHelper01.
                                    m_NotifyWordDelegate != null &&
                                _ILogox4ControlEvents_SinkHelper01.
                                    m_NotifyWordDelegate.Equals(handler))
                            {
                                this.m_aEventSinkHelpers.RemoveAt(intCounter);
                                this.m_ConnectionPoint.Unadvise(
                                    _ILogox4ControlEvents_SinkHelper01.m_dwCookie);
                                // A count above 1 ends the removal with the shared connection
                                // point still advised for the other sinks.
                                if (intCountEventHelpers > 1)
                                {
                                    break;
                                }
                                System.Runtime.InteropServices.Marshal.
                                    ReleaseComObject(this.m_ConnectionPoint);
                                this.m_ConnectionPoint = null;
                                this.m_aEventSinkHelpers = null;
                                break;
                            }
                            intCounter = intCounter + 1;
                        }
                        while (intCounter < intCountEventHelpers);
                    }
                }
            }
            finally
            {
                System.Threading.Monitor.Exit(this);
            }
        }
        public void add_NotifyMouth(
            _ILogox4ControlEvents_NotifyMouthEventHandler handler)
        {
            System.Threading.Monitor.Enter(this);
            try
            {
                // Init runs inside the lock, so two threads adding at once cannot both look up a
                // connection point.
                if (this.m_ConnectionPoint == null)
                {
                    this.Init();
                }
                _ILogox4ControlEvents_SinkHelper 
                    _ILogox4ControlEvents_SinkHelper01 = 
                        new _ILogox4ControlEvents_SinkHelper();
                int intCookie = 0;
                this.m_ConnectionPoint.Advise(
                    _ILogox4ControlEvents_SinkHelper01, out intCookie);
                _ILogox4ControlEvents_SinkHelper01.m_dwCookie = 
                    intCookie;
                // The mouth field gets the handler, and NotifyMouth on this sink passes both
                // coordinates to it.
                _ILogox4ControlEvents_SinkHelper01.
                    m_NotifyMouthDelegate = handler;
                this.m_aEventSinkHelpers.Add(
                    _ILogox4ControlEvents_SinkHelper01);
                return;
            }
            finally
            {
                System.Threading.Monitor.Exit(this);
            }
        }
        public void remove_NotifyMouth(_ILogox4ControlEvents_NotifyMouthEventHandler handler)
        {
            System.Threading.Monitor.Enter(this);
            try
            {
                // Remove works with the same lock and the same shared list as every other remove
                // method.
                if (this.m_aEventSinkHelpers != null)
                {
                    int intCounter = 0;
                    int intCountEventHelpers = 
                        this.m_aEventSinkHelpers.Count;
                    if (0 < intCountEventHelpers)
                    {
                        do
                        {
                            _ILogox4ControlEvents_SinkHelper 
                                _ILogox4ControlEvents_SinkHelper01 = (
                                    _ILogox4ControlEvents_SinkHelper)this.m_aEventSinkHelpers[intCounter];
                            // Mouth sinks are found only through this field, so handlers of other
                            // kinds are never removed here.
                            if (_ILogox4ControlEvents_SinkHelper01.m_NotifyMouthDelegate != null &&
                                _ILogox4ControlEvents_SinkHelper01.m_NotifyMouthDelegate.Equals(handler))
                            {
                                this.m_aEventSinkHelpers.RemoveAt(intCounter);
                                this.m_ConnectionPoint.Unadvise(_ILogox4ControlEvents_SinkHelper01.m_dwCookie);
                                // A count of 1 means this was the last sink, and the branch after
                                // this test releases the connection point.
                                if (intCountEventHelpers > 1)
                                {
                                    break;
                                }
                                System.Runtime.InteropServices.Marshal.ReleaseComObject(this.m_ConnectionPoint);
                                this.m_ConnectionPoint = null;
                                this.m_aEventSinkHelpers = null;
                                break;
                            }
                            intCounter = intCounter + 1;
                        }
                        while (intCounter < intCountEventHelpers);
                    }
                }
            }
            finally
            {
                System.Threading.Monitor.Exit(this);
            }
        }
        public void add_NotifyViseme(
            _ILogox4ControlEvents_NotifyVisemeEventHandler handler)
        {
            System.Threading.Monitor.Enter(this);
            try
            {
                // The eighth add method follows the same steps. Every sink it creates holds the
                // viseme handler alone.
                if (this.m_ConnectionPoint == null)
                {
                    this.Init();
                }
                _ILogox4ControlEvents_SinkHelper 
                    _ILogox4ControlEvents_SinkHelper01 = 
                        new _ILogox4ControlEvents_SinkHelper();
                int intCookie = 0;
                this.m_ConnectionPoint.Advise(
                    _ILogox4ControlEvents_SinkHelper01, out intCookie);
                _ILogox4ControlEvents_SinkHelper01.m_dwCookie = 
                    intCookie;
                // The viseme field gets the handler, so NotifyViseme calls on this sink invoke it.
                _ILogox4ControlEvents_SinkHelper01.
                    m_NotifyVisemeDelegate = handler;
                this.m_aEventSinkHelpers.Add(
                    _ILogox4ControlEvents_SinkHelper01);
                return;
            }
            finally
            {
                System.Threading.Monitor.Exit(this);
            }
        }
        public void remove_NotifyViseme(
            _ILogox4ControlEvents_NotifyVisemeEventHandler handler)
        {
            System.Threading.Monitor.Enter(this);
            try
            {
                // No list means nothing to remove, and the method returns without calling
                // Unadvise.
                if (this.m_aEventSinkHelpers != null)
                {
                    int intCounter = 0;
                    int intCountEventHelpers = 
                        this.m_aEventSinkHelpers.Count;
                    if (0 < intCountEventHelpers)
                    {
                        do
                        {
                            _ILogox4ControlEvents_SinkHelper 
                                _ILogox4ControlEvents_SinkHelper01 = 
                                    (_ILogox4ControlEvents_SinkHelper)this.
                                        m_aEventSinkHelpers[intCounter];
                            // Only sinks built by add_NotifyViseme have this field set, so only
                            // they can match.
                            if (_ILogox4ControlEvents_SinkHelper01.
                                    m_NotifyVisemeDelegate != null &&
                                _ILogox4ControlEvents_SinkHelper01.
                                    m_NotifyVisemeDelegate.Equals(handler))
                            {
                                this.m_aEventSinkHelpers.RemoveAt(intCounter);
                                this.m_ConnectionPoint.Unadvise(
                                    _ILogox4ControlEvents_SinkHelper01.m_dwCookie);
                                // This is the same last-sink rule as the other remove methods: the
                                // connection point is released only when the list held one entry.
                                if (intCountEventHelpers > 1)
                                {
                                    break;
                                }
                                System.Runtime.InteropServices.Marshal.
                                    ReleaseComObject(this.m_ConnectionPoint);
                                this.m_ConnectionPoint = null;
                                this.m_aEventSinkHelpers = null;
                                break;
                            }
                            intCounter = intCounter + 1;
                        }
                        while (intCounter < intCountEventHelpers);
                    }
                }
            }
            finally
            {
                System.Threading.Monitor.Exit(this);
            }
        }

        // Private helper methods
        private void Init()
        {
            // This is filled through the out parameter of FindConnectionPoint below.
            System.Runtime.InteropServices.ComTypes.
                IConnectionPoint cpInner = null;
            // The sixteen bytes form the interface id of the outgoing event interface. It is
            // passed by ref because FindConnectionPoint takes it that way.
            System.Guid guid = new System.Guid(
                new byte[] {
                    182, 239, 113, 233,
                    82, 44, 140, 75,
                    175, 211, 86, 99,
                    191, 44, 13, 196
                });
            // A failing result from the container surfaces as an exception. Neither field is
            // assigned, and the calling add method stops before Advise.
            this.m_ConnectionPointContainer.FindConnectionPoint(
                ref guid, out cpInner);
            this.m_ConnectionPoint = cpInner;
            // A new empty list goes with each new connection point, so no sink from an earlier
            // connection point is ever matched against it.
            this.m_aEventSinkHelpers = 
                new System.Collections.ArrayList();
            return;
        }

        /// <summary>
        /// Calls ReleaseSinks and then tells the runtime not to finalize this object.
        /// </summary>
        public void Dispose()
        {
            this.ReleaseSinks();
            System.GC.SuppressFinalize(this);
        }

        // Fields
        private System.Runtime.InteropServices.ComTypes.
            IConnectionPointContainer m_ConnectionPointContainer;
        /// <summary>
        /// Holds the sinks as plain objects, cast back to _ILogox4ControlEvents_SinkHelper when
        /// read. In the code shown it is non-null exactly when the connection point is non-null.
        /// </summary>
        private System.Collections.ArrayList m_aEventSinkHelpers;
        /// <summary>
        /// Set by Init and cleared by the remove that takes out the last sink. All Advise and
        /// Unadvise calls go through it.
        /// </summary>
        private System.Runtime.InteropServices.ComTypes.
            IConnectionPoint m_ConnectionPoint;
    }
}
