/*
 * Bridges COM connection-point events to .NET delegates. Each EventProvider wraps a source object
 * seen as an IConnectionPointContainer. On the first add_* call it looks up one connection point
 * by a fixed interface GUID, and each add_* then creates a fresh SinkHelper, registers it with
 * Advise, and records the returned cookie and the one handler it carries. The COM source calls the
 * sink's interface methods, which forward their arguments to that handler when it is set. A
 * remove_* call finds the first sink holding an equal handler and unadvises it; when that sink was
 * the last one, it releases the connection point so the next add starts over.
 */
namespace Components3
{


    using System;
    using System.Runtime.InteropServices;
    using System.Collections;
    using System.Runtime.InteropServices.ComTypes;

    /// <summary>
    /// COM-visible sink object passed to IConnectionPoint.Advise. ClassInterfaceType.None exposes
    /// only the implemented ISonScriptSymbolSessionEvents interface to COM. Each callback forwards
    /// to its matching delegate field and does nothing when that field is null.
    /// </summary>
    [System.Runtime.InteropServices.TypeLibTypeAttribute(System.Runtime.InteropServices.TypeLibTypeFlags.FHidden)]
    [System.Runtime.InteropServices.ClassInterfaceAttribute(System.Runtime.InteropServices.ClassInterfaceType.None)]
    public sealed class ISonScriptSymbolSessionEvents_SinkHelper : object, ISonScriptSymbolSessionEvents
    {

        /// <summary>
        /// Handler for OnFileListChanged. The provider fills in only the field for the event being
        /// subscribed, so a sink created by add_OnFileChanged leaves this null and ignores
        /// file-list notifications.
        /// </summary>
        public ISonScriptSymbolSessionEvents_OnFileListChangedEventHandler m_OnFileListChangedDelegate;

        /// <summary>
        /// Handler for OnFileChanged. remove_OnFileChanged compares it with Equals to decide which
        /// sink to disconnect.
        /// </summary>
        public ISonScriptSymbolSessionEvents_OnFileChangedEventHandler m_OnFileChangedDelegate;

        /// <summary>
        /// Handler for OnCurrentFileChanged. Like the other delegate fields it is public, so the
        /// provider can set it after constructing the sink.
        /// </summary>
        public ISonScriptSymbolSessionEvents_OnCurrentFileChangedEventHandler m_OnCurrentFileChangedDelegate;

        /// <summary>
        /// Connection cookie returned by Advise. The matching remove_* method passes it to
        /// Unadvise, which drops this one connection and leaves the other sinks on the same
        /// connection point alone.
        /// </summary>
        public int m_dwCookie;

        /// <summary>
        /// Called by the COM event source. With no handler attached the call simply returns, as it
        /// does for every sink that was registered for one of the other two events.
        /// </summary>
        public void OnFileListChanged()
        {
            if ((m_OnFileListChangedDelegate != null))
            {
                // The delegate runs synchronously inside the COM call, before this method returns
                // to the event source.
                m_OnFileListChangedDelegate();
                return;
            }
        }

        /// <summary>
        /// Passes the SonScriptFile supplied by the source to the OnFileChanged handler unchanged;
        /// a null file is passed through as is.
        /// </summary>
        public void OnFileChanged(SonScriptFile @var)
        {
            if ((m_OnFileChangedDelegate != null))
            {
                m_OnFileChangedDelegate(@var);
                return;
            }
        }

        /// <summary>
        /// Forwards the same way as OnFileChanged, but uses its own delegate field, so the two
        /// notifications can have different subscribers.
        /// </summary>
        public void OnCurrentFileChanged(SonScriptFile @var)
        {
            if ((m_OnCurrentFileChangedDelegate != null))
            {
                m_OnCurrentFileChangedDelegate(@var);
                return;
            }
        }

        /// <summary>
        /// Internal, so only code in this assembly, such as the provider's add_* methods, creates
        /// sinks. The sink starts with cookie 0 and no handlers; the provider stores the real
        /// cookie after Advise returns.
        /// </summary>
        internal ISonScriptSymbolSessionEvents_SinkHelper()
        {
            m_dwCookie = 0;
            m_OnFileListChangedDelegate = null;
            m_OnFileChangedDelegate = null;
            m_OnCurrentFileChangedDelegate = null;
        }
    }

    internal sealed partial class ISonScriptSymbolSessionEvents_EventProvider : object, ISonScriptSymbolSessionEvents_Event, System.IDisposable
    {

        /// <summary>
        /// Source object, used by Init each time the connection point has to be looked up,
        /// including after a full release.
        /// </summary>
        private IConnectionPointContainer m_ConnectionPointContainer;

        /// <summary>
        /// Live sinks in subscription order, one per successful add_* call across all three events.
        /// It is null before the first add and again after the last remove, which is why remove_*
        /// checks it before use.
        /// </summary>
        private ArrayList m_aEventSinkHelpers;

        /// <summary>
        /// Connection point for the event interface. Null means it was never looked up or was
        /// released after the last sink was removed; add_* runs Init in either case.
        /// </summary>
        private IConnectionPoint m_ConnectionPoint;

        /// <summary>
        /// Looks up the connection point for the interface identified by the GUID built from the
        /// fixed 16-byte array, then starts an empty sink list. If FindConnectionPoint throws,
        /// m_ConnectionPoint stays null, so the next add_* calls Init again.
        /// </summary>
        private void Init()
        {
            IConnectionPoint pCP = null;
            // System.Guid(byte[]) needs exactly 16 bytes, and the result must match the interface
            // ID the source advertises, or the lookup fails.
            System.Guid g = new System.Guid(new byte[] { 85, 117, 112, 41, 27, 38, 227, 75, 161, 51, 72, 246, 207, 58, 167, 169 });
            m_ConnectionPointContainer.FindConnectionPoint(ref g, out pCP);
            m_ConnectionPoint = ((IConnectionPoint)(pCP));
            // A fresh list replaces any earlier one, so sinks from before a full release are never
            // mixed with the new connection point.
            m_aEventSinkHelpers = new ArrayList();
        }

        /// <summary>
        /// Subscribes one handler. Each call creates a new sink and a new COM connection even if
        /// the same delegate was added before, so a handler added twice runs twice per event and
        /// needs two removes.
        /// </summary>
        public void add_OnFileListChanged(ISonScriptSymbolSessionEvents_OnFileListChangedEventHandler value)
        {
            ISonScriptSymbolSessionEvents_SinkHelper eventSinkHelper;
            int cookie;
            // Locking the provider instance makes the null check, Init, Advise and the list append
            // happen as one step relative to the other add_* and remove_* calls on this provider.
            System.Threading.Monitor.Enter(this);
            try
            {
                if ((m_ConnectionPoint == null))
                {
                    // Lazy setup: nothing touches COM until the first subscription. Setup runs
                    // again after a remove has released the connection point.
                    Init();
                }
                eventSinkHelper = new ISonScriptSymbolSessionEvents_SinkHelper();
                cookie = 0;
                // Advise connects the sink to the source and returns the cookie. If it throws, the
                // sink is never stored, and the finally block still releases the lock.
                m_ConnectionPoint.Advise(eventSinkHelper, out cookie);
                eventSinkHelper.m_dwCookie = cookie;
                // The handler is attached after Advise. An event raised between the two lines
                // reaches a sink whose delegate is still null and is dropped.
                eventSinkHelper.m_OnFileListChangedDelegate = value;
                // The list holds a managed reference to the sink for as long as it is subscribed,
                // and remove_* can only find sinks that are in this list.
                m_aEventSinkHelpers.Add(eventSinkHelper);
            }
            finally
            {
                System.Threading.Monitor.Exit(this);
            }
        }

        /// <summary>
        /// Unsubscribes by scanning the sinks in order for the first whose OnFileListChanged
        /// delegate equals value. Delegate equality compares target and method, so a new delegate
        /// for the same method on the same object matches. A null value, an empty list or a null
        /// list removes nothing.
        /// </summary>
        public void remove_OnFileListChanged(ISonScriptSymbolSessionEvents_OnFileListChangedEventHandler value)
        {
            int cookie;
            int index;
            ISonScriptSymbolSessionEvents_SinkHelper eventSinkHelper;
            // Takes the same lock as the add_* methods, so the list and the connection point
            // cannot change during the search.
            System.Threading.Monitor.Enter(this);
            try
            {
                if ((m_aEventSinkHelpers != null))
                {
                    // Despite its name, this holds the list count taken before any removal. It
                    // serves as the loop bound and also tells whether the sink being removed is
                    // the last one.
                    cookie = m_aEventSinkHelpers.Count;
                    index = 0;
                    if ((0 < cookie))
                    {
                        for (
                        ; (index < cookie); 
                        index = (index + 1))
                        {
                            eventSinkHelper = ((ISonScriptSymbolSessionEvents_SinkHelper)(m_aEventSinkHelpers[index]));
                            // Sinks for the other two events have this field null and are skipped,
                            // so only a sink created by add_OnFileListChanged can match.
                            if (((eventSinkHelper.m_OnFileListChangedDelegate != null) 
                                        && (eventSinkHelper.m_OnFileListChangedDelegate.Equals(value) == true)))
                            {
                                // The sink leaves the list before Unadvise. If Unadvise throws,
                                // the exception leaves the method with the entry already gone and
                                // the connection point still held.
                                m_aEventSinkHelpers.RemoveAt(index);
                                m_ConnectionPoint.Unadvise(eventSinkHelper.m_dwCookie);
                                // With two or more sinks before removal, others still depend on
                                // the connection point, so only this connection is dropped. For
                                // example, a count of 3 becomes 2 and the method exits here.
                                if ((cookie > 1))
                                {
                                    break;
                                }
                                // The count was 1, so this was the last sink. The runtime callable
                                // wrapper for the connection point is released and both fields are
                                // cleared, which returns the provider to its state before the
                                // first add. The container reference is kept.
                                System.Runtime.InteropServices.Marshal.ReleaseComObject(m_ConnectionPoint);
                                m_ConnectionPoint = null;
                                // Nulling the list makes later remove_* calls return at once until
                                // an add runs Init again.
                                m_aEventSinkHelpers = null;
                                break;
                            }
                        }
                    }
                }
            }
            finally
            {
                System.Threading.Monitor.Exit(this);
            }
        }

        /// <summary>
        /// Same steps as add_OnFileListChanged, but the new sink carries only an OnFileChanged
        /// handler. It shares the connection point and list with the other two events.
        /// </summary>
        public void add_OnFileChanged(ISonScriptSymbolSessionEvents_OnFileChangedEventHandler value)
        {
            ISonScriptSymbolSessionEvents_SinkHelper eventSinkHelper;
            int cookie;
            System.Threading.Monitor.Enter(this);
            try
            {
                if ((m_ConnectionPoint == null))
                {
                    Init();
                }
                eventSinkHelper = new ISonScriptSymbolSessionEvents_SinkHelper();
                cookie = 0;
                m_ConnectionPoint.Advise(eventSinkHelper, out cookie);
                eventSinkHelper.m_dwCookie = cookie;
                // This is the only delegate set on this sink, so the sink reacts to OnFileChanged
                // alone.
                eventSinkHelper.m_OnFileChangedDelegate = value;
                m_aEventSinkHelpers.Add(eventSinkHelper);
            }
            finally
            {
                System.Threading.Monitor.Exit(this);
            }
        }

        /// <summary>
        /// Mirrors remove_OnFileListChanged but matches on the OnFileChanged field. The count
        /// covers sinks for all three events, so removing the last sink of any kind releases the
        /// shared connection point.
        /// </summary>
        public void remove_OnFileChanged(ISonScriptSymbolSessionEvents_OnFileChangedEventHandler value)
        {
            int cookie;
            int index;
            ISonScriptSymbolSessionEvents_SinkHelper eventSinkHelper;
            System.Threading.Monitor.Enter(this);
            try
            {
                if ((m_aEventSinkHelpers != null))
                {
                    cookie = m_aEventSinkHelpers.Count;
                    index = 0;
                    if ((0 < cookie))
                    {
                        for (
                        ; (index < cookie); 
                        index = (index + 1))
                        {
                            eventSinkHelper = ((ISonScriptSymbolSessionEvents_SinkHelper)(m_aEventSinkHelpers[index]));
                            if (((eventSinkHelper.m_OnFileChangedDelegate != null) 
                                        && (eventSinkHelper.m_OnFileChangedDelegate.Equals(value) == true)))
                            {
                                m_aEventSinkHelpers.RemoveAt(index);
                                m_ConnectionPoint.Unadvise(eventSinkHelper.m_dwCookie);
                                // Example: one OnFileListChanged sink plus one OnFileChanged sink
                                // give a count of 2. Removing the OnFileChanged sink breaks here
                                // and keeps the connection point for the other.
                                if ((cookie > 1))
                                {
                                    break;
                                }
                                System.Runtime.InteropServices.Marshal.ReleaseComObject(m_ConnectionPoint);
                                m_ConnectionPoint = null;
                                m_aEventSinkHelpers = null;
                                break;
                            }
                        }
                    }
                }
            }
            finally
            {
                System.Threading.Monitor.Exit(this);
            }
        }

        /// <summary>
        /// Subscribes an OnCurrentFileChanged handler through its own sink and cookie. It
        /// initializes the shared connection point if this is the first subscription of any kind.
        /// </summary>
        public void add_OnCurrentFileChanged(ISonScriptSymbolSessionEvents_OnCurrentFileChangedEventHandler value)
        {
            ISonScriptSymbolSessionEvents_SinkHelper eventSinkHelper;
            int cookie;
            System.Threading.Monitor.Enter(this);
            try
            {
                if ((m_ConnectionPoint == null))
                {
                    Init();
                }
                eventSinkHelper = new ISonScriptSymbolSessionEvents_SinkHelper();
                cookie = 0;
                m_ConnectionPoint.Advise(eventSinkHelper, out cookie);
                eventSinkHelper.m_dwCookie = cookie;
                // Only the current-file delegate is set; the sink ignores the other two callbacks.
                eventSinkHelper.m_OnCurrentFileChangedDelegate = value;
                m_aEventSinkHelpers.Add(eventSinkHelper);
            }
            finally
            {
                System.Threading.Monitor.Exit(this);
            }
        }

        /// <summary>
        /// Removes one OnCurrentFileChanged subscription, matching the first sink whose delegate
        /// equals value.
        /// </summary>
        public void remove_OnCurrentFileChanged(ISonScriptSymbolSessionEvents_OnCurrentFileChangedEventHandler value)
        {
            int cookie;
            int index;
            ISonScriptSymbolSessionEvents_SinkHelper eventSinkHelper;
            System.Threading.Monitor.Enter(this);
            try
            {
                if ((m_aEventSinkHelpers != null))
                {
                    cookie = m_aEventSinkHelpers.Count;
                    index = 0;
                    if ((0 < cookie))
                    {
                        for (
                        ; (index < cookie); 
                        index = (index + 1))
                        {
                            eventSinkHelper = ((ISonScriptSymbolSessionEvents_SinkHelper)(m_aEventSinkHelpers[index]));
                            // The null check comes first, so sinks created for the other events
                            // are skipped without calling Equals on them.
                            if (((eventSinkHelper.m_OnCurrentFileChangedDelegate != null) 
                                        && (eventSinkHelper.m_OnCurrentFileChangedDelegate.Equals(value) == true)))
                            {
                                m_aEventSinkHelpers.RemoveAt(index);
                                m_ConnectionPoint.Unadvise(eventSinkHelper.m_dwCookie);
                                if ((cookie > 1))
                                {
                                    break;
                                }
                                // Reached only when this provider held one sink in total,
                                // whichever event it served.
                                System.Runtime.InteropServices.Marshal.ReleaseComObject(m_ConnectionPoint);
                                m_ConnectionPoint = null;
                                m_aEventSinkHelpers = null;
                                break;
                            }
                        }
                    }
                }
            }
            finally
            {
                System.Threading.Monitor.Exit(this);
            }
        }

        /// <summary>
        /// Stores the container without any COM call. The cast throws InvalidCastException when
        /// pContainer does not implement IConnectionPointContainer. A null container passes the
        /// cast and only fails when Init calls FindConnectionPoint.
        /// </summary>
        public ISonScriptSymbolSessionEvents_EventProvider(object pContainer)
        {
            m_ConnectionPointContainer = ((IConnectionPointContainer)(pContainer));
        }

        /// <summary>
        /// Calls Finalize directly, then tells the GC not to finalize the object again, so that
        /// cleanup does not run a second time.
        /// </summary>
        public void Dispose()
        {
            Finalize();
            System.GC.SuppressFinalize(this);
        }
    }

    /// <summary>
    /// Sink for IScriptEvents with a single handler. COM calls OnScriptError on it, and the call is
    /// forwarded only when the handler is set.
    /// </summary>
    [System.Runtime.InteropServices.TypeLibTypeAttribute(System.Runtime.InteropServices.TypeLibTypeFlags.FHidden)]
    [System.Runtime.InteropServices.ClassInterfaceAttribute(System.Runtime.InteropServices.ClassInterfaceType.None)]
    public sealed class IScriptEvents_SinkHelper : object, IScriptEvents
    {
        /// <summary>
        /// Set by add_OnScriptError right after Advise and compared with Equals in
        /// remove_OnScriptError.
        /// </summary>
        public IScriptEvents_OnScriptErrorEventHandler m_OnScriptErrorDelegate;

        /// <summary>
        /// Cookie from Advise, handed to Unadvise when this sink's handler is removed.
        /// </summary>
        public int m_dwCookie;

        /// <summary>
        /// Passes all four arguments, including the one named dum, to the handler unchanged.
        /// </summary>
        public void OnScriptError(string key, int lineNum, string message, string dum)
        {
            if ((m_OnScriptErrorDelegate != null))
            {
                m_OnScriptErrorDelegate(key, lineNum, message, dum);
                return;
            }
        }

        /// <summary>
        /// Starts with cookie 0 and no handler; the provider fills in both after a successful
        /// Advise.
        /// </summary>
        internal IScriptEvents_SinkHelper()
        {
            m_dwCookie = 0;
            m_OnScriptErrorDelegate = null;
        }
    }

    internal sealed partial class IScriptEvents_EventProvider : object, IScriptEvents_Event, System.IDisposable
    {

        /// <summary>
        /// Source whose connection point Init looks up; it is cast once in the constructor.
        /// </summary>
        private IConnectionPointContainer m_ConnectionPointContainer;

        /// <summary>
        /// Every entry here is an OnScriptError sink, because this provider serves only that event.
        /// </summary>
        private ArrayList m_aEventSinkHelpers;

        private IConnectionPoint m_ConnectionPoint;

        /// <summary>
        /// Same lookup as the other providers, but with this interface's own GUID bytes. The list
        /// is created only after FindConnectionPoint succeeds.
        /// </summary>
        private void Init()
        {
            IConnectionPoint pCP = null;
            System.Guid g = new System.Guid(new byte[] { 93, 195, 17, 35, 37, 145, 26, 70, 160, 177, 178, 104, 208, 245, 84, 231 });
            m_ConnectionPointContainer.FindConnectionPoint(ref g, out pCP);
            m_ConnectionPoint = ((IConnectionPoint)(pCP));
            m_aEventSinkHelpers = new ArrayList();
        }

        /// <summary>
        /// Each call opens a separate connection with its own sink and cookie, so N subscriptions
        /// mean N Advise calls on the source.
        /// </summary>
        public void add_OnScriptError(IScriptEvents_OnScriptErrorEventHandler value)
        {
            IScriptEvents_SinkHelper eventSinkHelper;
            int cookie;
            System.Threading.Monitor.Enter(this);
            try
            {
                if ((m_ConnectionPoint == null))
                {
                    Init();
                }
                eventSinkHelper = new IScriptEvents_SinkHelper();
                cookie = 0;
                // If Advise throws, the sink is discarded and the lock is still released by the
                // finally block.
                m_ConnectionPoint.Advise(eventSinkHelper, out cookie);
                eventSinkHelper.m_dwCookie = cookie;
                eventSinkHelper.m_OnScriptErrorDelegate = value;
                m_aEventSinkHelpers.Add(eventSinkHelper);
            }
            finally
            {
                System.Threading.Monitor.Exit(this);
            }
        }

        /// <summary>
        /// Removes the first sink whose handler equals value. If nothing matches, the list and the
        /// connection point stay as they are.
        /// </summary>
        public void remove_OnScriptError(IScriptEvents_OnScriptErrorEventHandler value)
        {
            int cookie;
            int index;
            IScriptEvents_SinkHelper eventSinkHelper;
            System.Threading.Monitor.Enter(this);
            try
            {
                if ((m_aEventSinkHelpers != null))
                {
                    cookie = m_aEventSinkHelpers.Count;
                    index = 0;
                    if ((0 < cookie))
                    {
                        for (
                        ; (index < cookie); 
                        index = (index + 1))
                        {
                            eventSinkHelper = ((IScriptEvents_SinkHelper)(m_aEventSinkHelpers[index]));
                            if (((eventSinkHelper.m_OnScriptErrorDelegate != null) 
                                        && (eventSinkHelper.m_OnScriptErrorDelegate.Equals(value) == true)))
                            {
                                m_aEventSinkHelpers.RemoveAt(index);
                                m_ConnectionPoint.Unadvise(eventSinkHelper.m_dwCookie);
                                // Example: after two subscriptions the count is 2, so removing one
                                // breaks here. Removing the second then sees a count of 1 and
                                // releases the connection point.
                                if ((cookie > 1))
                                {
                                    break;
                                }
                                // Releases the wrapper and clears both fields, so the next
                                // add_OnScriptError calls Init and looks the connection point up
                                // again.
                                System.Runtime.InteropServices.Marshal.ReleaseComObject(m_ConnectionPoint);
                                m_ConnectionPoint = null;
                                m_aEventSinkHelpers = null;
                                break;
                            }
                        }
                    }
                }
            }
            finally
            {
                System.Threading.Monitor.Exit(this);
            }
        }

        /// <summary>
        /// Stores the container only; the first add_OnScriptError triggers the COM lookup.
        /// </summary>
        public IScriptEvents_EventProvider(object pContainer)
        {
            m_ConnectionPointContainer = ((IConnectionPointContainer)(pContainer));
        }

        /// <summary>
        /// Runs Finalize and then suppresses the finalizer, so cleanup does not repeat when the GC
        /// collects the object.
        /// </summary>
        public void Dispose()
        {
            Finalize();
            System.GC.SuppressFinalize(this);
        }
    }

    /// <summary>
    /// Sink for IMouseInputManagerEvents with two independent handlers. Each sink that the provider
    /// creates has exactly one of them set.
    /// </summary>
    [System.Runtime.InteropServices.TypeLibTypeAttribute(System.Runtime.InteropServices.TypeLibTypeFlags.FHidden)]
    [System.Runtime.InteropServices.ClassInterfaceAttribute(System.Runtime.InteropServices.ClassInterfaceType.None)]
    public sealed class IMouseInputManagerEvents_SinkHelper : object, IMouseInputManagerEvents
    {
        /// <summary>
        /// Handler for OnDragCommand, set only on sinks created by add_OnDragCommand.
        /// </summary>
        public IMouseInputManagerEvents_OnDragCommandEventHandler m_OnDragCommandDelegate;

        /// <summary>
        /// Handler for OnDragRightClick, set only on sinks created by add_OnDragRightClick.
        /// </summary>
        public IMouseInputManagerEvents_OnDragRightClickEventHandler m_OnDragRightClickDelegate;

        /// <summary>
        /// Cookie used to unadvise this particular sink.
        /// </summary>
        public int m_dwCookie;

        /// <summary>
        /// Forwards the command string and two double coordinate pairs as received; no conversion
        /// or validation takes place.
        /// </summary>
        public void OnDragCommand(string cmd, double x1, double y1, double x2, double y2)
        {
            if ((m_OnDragCommandDelegate != null))
            {
                m_OnDragCommandDelegate(cmd, x1, y1, x2, y2);
                return;
            }
        }

        /// <summary>
        /// The right-click variant receives integer coordinates, unlike OnDragCommand, and passes
        /// them through unchanged.
        /// </summary>
        public void OnDragRightClick(string cmd, int x1, int y1)
        {
            if ((m_OnDragRightClickDelegate != null))
            {
                m_OnDragRightClickDelegate(cmd, x1, y1);
                return;
            }
        }

        /// <summary>
        /// Starts with no handlers, so an event arriving before the provider assigns one is
        /// ignored.
        /// </summary>
        internal IMouseInputManagerEvents_SinkHelper()
        {
            m_dwCookie = 0;
            m_OnDragCommandDelegate = null;
            m_OnDragRightClickDelegate = null;
        }
    }

    internal sealed partial class IMouseInputManagerEvents_EventProvider : object, IMouseInputManagerEvents_Event, System.IDisposable
    {

        /// <summary>
        /// Source object; Init asks it for the mouse-input event connection point.
        /// </summary>
        private IConnectionPointContainer m_ConnectionPointContainer;

        /// <summary>
        /// Sinks for both drag events share this list, so its count decides when the shared
        /// connection point is released.
        /// </summary>
        private ArrayList m_aEventSinkHelpers;

        /// <summary>
        /// Null until the first add and after the last remove.
        /// </summary>
        private IConnectionPoint m_ConnectionPoint;

        /// <summary>
        /// Finds the connection point for this interface's GUID and starts an empty sink list. It
        /// runs under the caller's lock.
        /// </summary>
        private void Init()
        {
            IConnectionPoint pCP = null;
            System.Guid g = new System.Guid(new byte[] { 168, 126, 126, 28, 213, 215, 93, 79, 151, 232, 129, 204, 171, 53, 245, 134 });
            m_ConnectionPointContainer.FindConnectionPoint(ref g, out pCP);
            m_ConnectionPoint = ((IConnectionPoint)(pCP));
            m_aEventSinkHelpers = new ArrayList();
        }

        /// <summary>
        /// Adds a drag-command handler through a new sink and connection. Adding the same delegate
        /// twice creates two connections.
        /// </summary>
        public void add_OnDragCommand(IMouseInputManagerEvents_OnDragCommandEventHandler value)
        {
            IMouseInputManagerEvents_SinkHelper eventSinkHelper;
            int cookie;
            System.Threading.Monitor.Enter(this);
            try
            {
                if ((m_ConnectionPoint == null))
                {
                    Init();
                }
                eventSinkHelper = new IMouseInputManagerEvents_SinkHelper();
                cookie = 0;
                m_ConnectionPoint.Advise(eventSinkHelper, out cookie);
                eventSinkHelper.m_dwCookie = cookie;
                // Only the drag-command delegate is set; right-click callbacks on this sink do
                // nothing.
                eventSinkHelper.m_OnDragCommandDelegate = value;
                m_aEventSinkHelpers.Add(eventSinkHelper);
            }
            finally
            {
                System.Threading.Monitor.Exit(this);
            }
        }

        /// <summary>
        /// Removes the first sink whose OnDragCommand delegate equals value. Sinks holding only a
        /// right-click handler never match.
        /// </summary>
        public void remove_OnDragCommand(IMouseInputManagerEvents_OnDragCommandEventHandler value)
        {
            int cookie;
            int index;
            IMouseInputManagerEvents_SinkHelper eventSinkHelper;
            System.Threading.Monitor.Enter(this);
            try
            {
                if ((m_aEventSinkHelpers != null))
                {
                    cookie = m_aEventSinkHelpers.Count;
                    index = 0;
                    if ((0 < cookie))
                    {
                        for (
                        ; (index < cookie); 
                        index = (index + 1))
                        {
                            eventSinkHelper = ((IMouseInputManagerEvents_SinkHelper)(m_aEventSinkHelpers[index]));
                            if (((eventSinkHelper.m_OnDragCommandDelegate != null) 
                                        && (eventSinkHelper.m_OnDragCommandDelegate.Equals(value) == true)))
                            {
                                m_aEventSinkHelpers.RemoveAt(index);
                                m_ConnectionPoint.Unadvise(eventSinkHelper.m_dwCookie);
                                // Example: one drag-command sink and one right-click sink give a
                                // count of 2, so removing either keeps the connection point for
                                // the other.
                                if ((cookie > 1))
                                {
                                    break;
                                }
                                System.Runtime.InteropServices.Marshal.ReleaseComObject(m_ConnectionPoint);
                                m_ConnectionPoint = null;
                                m_aEventSinkHelpers = null;
                                break;
                            }
                        }
                    }
                }
            }
            finally
            {
                System.Threading.Monitor.Exit(this);
            }
        }

        /// <summary>
        /// Adds a right-click handler. It shares the connection point with drag-command sinks and
        /// initializes it if neither kind is subscribed yet.
        /// </summary>
        public void add_OnDragRightClick(IMouseInputManagerEvents_OnDragRightClickEventHandler value)
        {
            IMouseInputManagerEvents_SinkHelper eventSinkHelper;
            int cookie;
            System.Threading.Monitor.Enter(this);
            try
            {
                if ((m_ConnectionPoint == null))
                {
                    Init();
                }
                eventSinkHelper = new IMouseInputManagerEvents_SinkHelper();
                cookie = 0;
                m_ConnectionPoint.Advise(eventSinkHelper, out cookie);
                eventSinkHelper.m_dwCookie = cookie;
                eventSinkHelper.m_OnDragRightClickDelegate = value;
                m_aEventSinkHelpers.Add(eventSinkHelper);
            }
            finally
            {
                System.Threading.Monitor.Exit(this);
            }
        }

        /// <summary>
        /// Removes the first right-click subscription equal to value; it does nothing when the list
        /// is null or has no match.
        /// </summary>
        public void remove_OnDragRightClick(IMouseInputManagerEvents_OnDragRightClickEventHandler value)
        {
            int cookie;
            int index;
            IMouseInputManagerEvents_SinkHelper eventSinkHelper;
            System.Threading.Monitor.Enter(this);
            try
            {
                if ((m_aEventSinkHelpers != null))
                {
                    cookie = m_aEventSinkHelpers.Count;
                    index = 0;
                    if ((0 < cookie))
                    {
                        for (
                        ; (index < cookie); 
                        index = (index + 1))
                        {
                            eventSinkHelper = ((IMouseInputManagerEvents_SinkHelper)(m_aEventSinkHelpers[index]));
                            if (((eventSinkHelper.m_OnDragRightClickDelegate != null) 
                                        && (eventSinkHelper.m_OnDragRightClickDelegate.Equals(value) == true)))
                            {
                                m_aEventSinkHelpers.RemoveAt(index);
                                m_ConnectionPoint.Unadvise(eventSinkHelper.m_dwCookie);
                                if ((cookie > 1))
                                {
                                    break;
                                }
                                // Last sink of either kind: releases the connection point and
                                // resets the provider to its unsubscribed state.
                                System.Runtime.InteropServices.Marshal.ReleaseComObject(m_ConnectionPoint);
                                m_ConnectionPoint = null;
                                m_aEventSinkHelpers = null;
                                break;
                            }
                        }
                    }
                }
            }
            finally
            {
                System.Threading.Monitor.Exit(this);
            }
        }

        /// <summary>
        /// Only stores the container; the cast fails at once if pContainer does not support
        /// IConnectionPointContainer.
        /// </summary>
        public IMouseInputManagerEvents_EventProvider(object pContainer)
        {
            m_ConnectionPointContainer = ((IConnectionPointContainer)(pContainer));
        }

        /// <summary>
        /// Runs Finalize once and suppresses the GC's later finalizer call.
        /// </summary>
        public void Dispose()
        {
            Finalize();
            System.GC.SuppressFinalize(this);
        }
    }

    /// <summary>
    /// Sink for IAxisEvents with three handlers. The provider sets only the one matching the
    /// subscribed event.
    /// </summary>
    [System.Runtime.InteropServices.TypeLibTypeAttribute(System.Runtime.InteropServices.TypeLibTypeFlags.FHidden)]
    [System.Runtime.InteropServices.ClassInterfaceAttribute(System.Runtime.InteropServices.ClassInterfaceType.None)]
    public sealed class IAxisEvents_SinkHelper : object, IAxisEvents
    {
        /// <summary>
        /// Handler for OnMouseEvent, comparing equal to the delegate passed to remove_OnMouseEvent
        /// when it is the same method on the same target.
        /// </summary>
        public IAxisEvents_OnMouseEventEventHandler m_OnMouseEventDelegate;

        /// <summary>
        /// Handler for OnViewChanged, which carries no arguments.
        /// </summary>
        public IAxisEvents_OnViewChangedEventHandler m_OnViewChangedDelegate;

        /// <summary>
        /// Handler for OnLoadCustomLabels.
        /// </summary>
        public IAxisEvents_OnLoadCustomLabelsEventHandler m_OnLoadCustomLabelsDelegate;

        /// <summary>
        /// Cookie for Unadvise, valid only after Advise has returned it.
        /// </summary>
        public int m_dwCookie;

        /// <summary>
        /// Passes the eMouseEvent code, coordinates and flags to the handler unchanged.
        /// </summary>
        public void OnMouseEvent(eMouseEvent eventCode, int x, int y, int flags)
        {
            if ((m_OnMouseEventDelegate != null))
            {
                m_OnMouseEventDelegate(eventCode, x, y, flags);
                return;
            }
        }

        /// <summary>
        /// Parameterless notification, forwarded only when a view-changed handler is attached.
        /// </summary>
        public void OnViewChanged()
        {
            if ((m_OnViewChangedDelegate != null))
            {
                m_OnViewChangedDelegate();
                return;
            }
        }

        /// <summary>
        /// Forwards the object reference and the three doubles exactly as the source supplied them.
        /// </summary>
        public void OnLoadCustomLabels(object pThis, double iMajor, double subInterval, double v)
        {
            if ((m_OnLoadCustomLabelsDelegate != null))
            {
                m_OnLoadCustomLabelsDelegate(pThis, iMajor, subInterval, v);
                return;
            }
        }

        /// <summary>
        /// All three handlers start null and the cookie starts at 0 until the provider stores the
        /// real one.
        /// </summary>
        internal IAxisEvents_SinkHelper()
        {
            m_dwCookie = 0;
            m_OnMouseEventDelegate = null;
            m_OnViewChangedDelegate = null;
            m_OnLoadCustomLabelsDelegate = null;
        }
    }

    internal sealed partial class IAxisEvents_EventProvider : object, IAxisEvents_Event, System.IDisposable
    {

        /// <summary>
        /// Source object whose connection point Init looks up.
        /// </summary>
        private IConnectionPointContainer m_ConnectionPointContainer;

        /// <summary>
        /// Sinks for all three axis events, so removing the last sink of any kind releases the
        /// connection point.
        /// </summary>
        private ArrayList m_aEventSinkHelpers;

        /// <summary>
        /// Shared by every sink of this provider; null means it must be looked up again before the
        /// next Advise.
        /// </summary>
        private IConnectionPoint m_ConnectionPoint;

        /// <summary>
        /// Looks up the axis-event connection point by its GUID and creates an empty sink list.
        /// add_* calls it only when m_ConnectionPoint is null.
        /// </summary>
        private void Init()
        {
            IConnectionPoint pCP = null;
            System.Guid g = new System.Guid(new byte[] { 29, 79, 32, 3, 239, 164, 26, 69, 140, 22, 105, 199, 184, 43, 103, 248 });
            m_ConnectionPointContainer.FindConnectionPoint(ref g, out pCP);
            m_ConnectionPoint = ((IConnectionPoint)(pCP));
            m_aEventSinkHelpers = new ArrayList();
        }

        /// <summary>
        /// Subscribes a mouse-event handler with its own sink and cookie, initializing the
        /// connection point on first use.
        /// </summary>
        public void add_OnMouseEvent(IAxisEvents_OnMouseEventEventHandler value)
        {
            IAxisEvents_SinkHelper eventSinkHelper;
            int cookie;
            System.Threading.Monitor.Enter(this);
            try
            {
                if ((m_ConnectionPoint == null))
                {
                    Init();
                }
                eventSinkHelper = new IAxisEvents_SinkHelper();
                cookie = 0;
                m_ConnectionPoint.Advise(eventSinkHelper, out cookie);
                eventSinkHelper.m_dwCookie = cookie;
                eventSinkHelper.m_OnMouseEventDelegate = value;
                m_aEventSinkHelpers.Add(eventSinkHelper);
            }
            finally
            {
                System.Threading.Monitor.Exit(this);
            }
        }

        /// <summary>
        /// Removes the first mouse-event sink whose delegate equals value. Sinks for view or label
        /// events have a null field here and are skipped.
        /// </summary>
        public void remove_OnMouseEvent(IAxisEvents_OnMouseEventEventHandler value)
        {
            int cookie;
            int index;
            IAxisEvents_SinkHelper eventSinkHelper;
            System.Threading.Monitor.Enter(this);
            try
            {
                if ((m_aEventSinkHelpers != null))
                {
                    cookie = m_aEventSinkHelpers.Count;
                    index = 0;
                    if ((0 < cookie))
                    {
                        for (
                        ; (index < cookie); 
                        index = (index + 1))
                        {
                            eventSinkHelper = ((IAxisEvents_SinkHelper)(m_aEventSinkHelpers[index]));
                            if (((eventSinkHelper.m_OnMouseEventDelegate != null) 
                                        && (eventSinkHelper.m_OnMouseEventDelegate.Equals(value) == true)))
                            {
                                m_aEventSinkHelpers.RemoveAt(index);
                                m_ConnectionPoint.Unadvise(eventSinkHelper.m_dwCookie);
                                // Example: with a mouse-event sink and a view-changed sink the
                                // count is 2, so removing the mouse sink keeps the connection
                                // alive for the other.
                                if ((cookie > 1))
                                {
                                    break;
                                }
                                System.Runtime.InteropServices.Marshal.ReleaseComObject(m_ConnectionPoint);
                                m_ConnectionPoint = null;
                                m_aEventSinkHelpers = null;
                                break;
                            }
                        }
                    }
                }
            }
            finally
            {
                System.Threading.Monitor.Exit(this);
            }
        }

        /// <summary>
        /// Subscribes a view-changed handler. A second add of the same delegate creates a second
        /// connection, and the handler runs once per connection.
        /// </summary>
        public void add_OnViewChanged(IAxisEvents_OnViewChangedEventHandler value)
        {
            IAxisEvents_SinkHelper eventSinkHelper;
            int cookie;
            System.Threading.Monitor.Enter(this);
            try
            {
                if ((m_ConnectionPoint == null))
                {
                    Init();
                }
                eventSinkHelper = new IAxisEvents_SinkHelper();
                cookie = 0;
                m_ConnectionPoint.Advise(eventSinkHelper, out cookie);
                eventSinkHelper.m_dwCookie = cookie;
                eventSinkHelper.m_OnViewChangedDelegate = value;
                m_aEventSinkHelpers.Add(eventSinkHelper);
            }
            finally
            {
                System.Threading.Monitor.Exit(this);
            }
        }

        /// <summary>
        /// Removes one view-changed subscription. The scan stops at the first match, so a handler
        /// added twice needs two calls.
        /// </summary>
        public void remove_OnViewChanged(IAxisEvents_OnViewChangedEventHandler value)
        {
            int cookie;
            int index;
            IAxisEvents_SinkHelper eventSinkHelper;
            System.Threading.Monitor.Enter(this);
            try
            {
                if ((m_aEventSinkHelpers != null))
                {
                    cookie = m_aEventSinkHelpers.Count;
                    index = 0;
                    if ((0 < cookie))
                    {
                        for (
                        ; (index < cookie); 
                        index = (index + 1))
                        {
                            eventSinkHelper = ((IAxisEvents_SinkHelper)(m_aEventSinkHelpers[index]));
                            if (((eventSinkHelper.m_OnViewChangedDelegate != null) 
                                        && (eventSinkHelper.m_OnViewChangedDelegate.Equals(value) == true)))
                            {
                                m_aEventSinkHelpers.RemoveAt(index);
                                m_ConnectionPoint.Unadvise(eventSinkHelper.m_dwCookie);
                                if ((cookie > 1))
                                {
                                    break;
                                }
                                System.Runtime.InteropServices.Marshal.ReleaseComObject(m_ConnectionPoint);
                                m_ConnectionPoint = null;
                                m_aEventSinkHelpers = null;
                                break;
                            }
                        }
                    }
                }
            }
            finally
            {
                System.Threading.Monitor.Exit(this);
            }
        }

        /// <summary>
        /// Subscribes a custom-label handler through a new sink on the shared connection point.
        /// </summary>
        public void add_OnLoadCustomLabels(IAxisEvents_OnLoadCustomLabelsEventHandler value)
        {
            IAxisEvents_SinkHelper eventSinkHelper;
            int cookie;
            System.Threading.Monitor.Enter(this);
            try
            {
                if ((m_ConnectionPoint == null))
                {
                    Init();
                }
                eventSinkHelper = new IAxisEvents_SinkHelper();
                cookie = 0;
                m_ConnectionPoint.Advise(eventSinkHelper, out cookie);
                eventSinkHelper.m_dwCookie = cookie;
                eventSinkHelper.m_OnLoadCustomLabelsDelegate = value;
                m_aEventSinkHelpers.Add(eventSinkHelper);
            }
            finally
            {
                System.Threading.Monitor.Exit(this);
            }
        }

        /// <summary>
        /// Removes one custom-label subscription, matched by delegate equality in list order.
        /// </summary>
        public void remove_OnLoadCustomLabels(IAxisEvents_OnLoadCustomLabelsEventHandler value)
        {
            int cookie;
            int index;
            IAxisEvents_SinkHelper eventSinkHelper;
            System.Threading.Monitor.Enter(this);
            try
            {
                if ((m_aEventSinkHelpers != null))
                {
                    cookie = m_aEventSinkHelpers.Count;
                    index = 0;
                    if ((0 < cookie))
                    {
                        for (
                        ; (index < cookie); 
                        index = (index + 1))
                        {
                            eventSinkHelper = ((IAxisEvents_SinkHelper)(m_aEventSinkHelpers[index]));
                            if (((eventSinkHelper.m_OnLoadCustomLabelsDelegate != null) 
                                        && (eventSinkHelper.m_OnLoadCustomLabelsDelegate.Equals(value) == true)))
                            {
                                m_aEventSinkHelpers.RemoveAt(index);
                                m_ConnectionPoint.Unadvise(eventSinkHelper.m_dwCookie);
                                if ((cookie > 1))
                                {
                                    break;
                                }
                                // Count was 1, so no sink of any axis event remains. The wrapper
                                // is released and both fields are cleared.
                                System.Runtime.InteropServices.Marshal.ReleaseComObject(m_ConnectionPoint);
                                m_ConnectionPoint = null;
                                m_aEventSinkHelpers = null;
                                break;
                            }
                        }
                    }
                }
            }
            finally
            {
                System.Threading.Monitor.Exit(this);
            }
        }

        /// <summary>
        /// Stores the container; nothing is looked up until the first add_* call.
        /// </summary>
        public IAxisEvents_EventProvider(object pContainer)
        {
            m_ConnectionPointContainer = ((IConnectionPointContainer)(pContainer));
        }

        /// <summary>
        /// Calls Finalize directly, then suppresses finalization so the cleanup runs only once.
        /// </summary>
        public void Dispose()
        {
            Finalize();
            System.GC.SuppressFinalize(this);
        }
    }

    /// <summary>
    /// Sink for IGraphicsEvents with four handlers. Each callback receives the GraphicsContainer
    /// that raised it as pThis, so one handler can serve several containers.
    /// </summary>
    [System.Runtime.InteropServices.TypeLibTypeAttribute(System.Runtime.InteropServices.TypeLibTypeFlags.FHidden)]
    [System.Runtime.InteropServices.ClassInterfaceAttribute(System.Runtime.InteropServices.ClassInterfaceType.None)]
    public sealed class IGraphicsEvents_SinkHelper : object, IGraphicsEvents
    {
        /// <summary>
        /// Handler for OnMouseEvent. Unlike the axis version, it also receives the raising
        /// container.
        /// </summary>
        public IGraphicsEvents_OnMouseEventEventHandler m_OnMouseEventDelegate;

        /// <summary>
        /// Handler for OnUserZoom, given only the container.
        /// </summary>
        public IGraphicsEvents_OnUserZoomEventHandler m_OnUserZoomDelegate;

        /// <summary>
        /// Handler for OnUserScroll, given only the container.
        /// </summary>
        public IGraphicsEvents_OnUserScrollEventHandler m_OnUserScrollDelegate;

        /// <summary>
        /// Handler for OnLimitsChanged, which also receives two flags reporting whether the X and Y
        /// limits were hit.
        /// </summary>
        public IGraphicsEvents_OnLimitsChangedEventHandler m_OnLimitsChangedDelegate;

        /// <summary>
        /// Cookie from Advise, stored by whichever code connects this sink so it can later unadvise
        /// it.
        /// </summary>
        public int m_dwCookie;

        /// <summary>
        /// Passes the container, event code, coordinates and flags through unchanged.
        /// </summary>
        public void OnMouseEvent(GraphicsContainer pThis, eMouseEvent eventCode, int x, int y, int flags)
        {
            if ((m_OnMouseEventDelegate != null))
            {
                m_OnMouseEventDelegate(pThis, eventCode, x, y, flags);
                return;
            }
        }

        /// <summary>
        /// Forwards the zoom notification only when a handler is attached.
        /// </summary>
        public void OnUserZoom(GraphicsContainer pThis)
        {
            if ((m_OnUserZoomDelegate != null))
            {
                m_OnUserZoomDelegate(pThis);
                return;
            }
        }

        /// <summary>
        /// Forwards the scroll notification only when a handler is attached.
        /// </summary>
        public void OnUserScroll(GraphicsContainer pThis)
        {
            if ((m_OnUserScrollDelegate != null))
            {
                m_OnUserScrollDelegate(pThis);
                return;
            }
        }

        /// <summary>
        /// Forwards both limit flags as received, so a handler can tell an X-only, Y-only or
        /// combined limit hit apart.
        /// </summary>
        public void OnLimitsChanged(GraphicsContainer pThis, bool hitXLimit, bool hitYLimit)
        {
            if ((m_OnLimitsChangedDelegate != null))
            {
                m_OnLimitsChangedDelegate(pThis, hitXLimit, hitYLimit);
                return;
            }
        }

        /// <summary>
        /// Starts with cookie 0 and all four handlers null, so every callback does nothing until a
        /// handler is assigned.
        /// </summary>
        internal IGraphicsEvents_SinkHelper()
        {
            m_dwCookie = 0;
            m_OnMouseEventDelegate = null;
            m_OnUserZoomDelegate = null;
            m_OnUserScrollDelegate = null;
            m_OnLimitsChangedDelegate = null;
        }
    }
}
