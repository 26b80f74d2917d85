// Event source interfaces the sink helpers implement, their delegates, the _Event interfaces the
// coclasses list, and the rest of each event provider. Source interface Guids are the connection
// point IIDs the providers' Init methods ask for.
#pragma warning disable 0465 // Finalize here is the provider's own cleanup method that Dispose calls
namespace Components3
{
    using System;
    using System.Runtime.CompilerServices;
    using System.Runtime.InteropServices;

    /// <summary>
    /// ComEventInterface ties these events to the IAxisEvents source and to
    /// IAxisEvents_EventProvider. When a handler is added through an Axis, the runtime creates that
    /// provider and calls its accessors. FHidden and ComVisible(false) keep the interface out of
    /// type library browsers and away from COM clients.
    /// </summary>
    [ComEventInterface(typeof(IAxisEvents), typeof(IAxisEvents_EventProvider)), TypeLibType(TypeLibTypeFlags.FHidden), ComVisible(false)]
    public interface IAxisEvents_Event
    {
        /// <summary>
        /// Each event's type is its own delegate, so this OnMouseEvent and the one on
        /// IGraphicsEvents_Event take different handler types.
        /// </summary>
        event IAxisEvents_OnMouseEventEventHandler OnMouseEvent;
        event IAxisEvents_OnViewChangedEventHandler OnViewChanged;
        event IAxisEvents_OnLoadCustomLabelsEventHandler OnLoadCustomLabels;
    }

    internal sealed partial class IAxisEvents_EventProvider
    {
        /// <summary>
        /// An explicit implementation, reachable only through IAxisEvents_Event. Both accessors
        /// forward to the provider's add_ and remove_ methods of the same event.
        /// </summary>
        event IAxisEvents_OnMouseEventEventHandler IAxisEvents_Event.OnMouseEvent
        {
            add { add_OnMouseEvent(value); }
            remove { remove_OnMouseEvent(value); }
        }

        event IAxisEvents_OnViewChangedEventHandler IAxisEvents_Event.OnViewChanged
        {
            add { add_OnViewChanged(value); }
            remove { remove_OnViewChanged(value); }
        }

        event IAxisEvents_OnLoadCustomLabelsEventHandler IAxisEvents_Event.OnLoadCustomLabels
        {
            add { add_OnLoadCustomLabels(value); }
            remove { remove_OnLoadCustomLabels(value); }
        }

        /// <summary>
        /// Called by Dispose: unadvises every sink still connected and releases the connection point.
        /// </summary>
        public void Finalize()
        {
            // Locks on the provider object itself. The try/finally releases the lock even when an
            // Unadvise call throws, although the fields below then stay set.
            System.Threading.Monitor.Enter(this);
            try
            {
                // A null connection point makes the whole method a no-op, which is what a second
                // call finds after the assignments below.
                if (m_ConnectionPoint != null)
                {
                    foreach (IAxisEvents_SinkHelper helper in m_aEventSinkHelpers)
                    {
                        // Each helper holds its own cookie. Unadvising with it stops the source
                        // from calling that helper.
                        m_ConnectionPoint.Unadvise(helper.m_dwCookie);
                    }
                    // Drops the runtime wrapper's reference to the connection point now rather
                    // than when the garbage collector gets to it.
                    Marshal.ReleaseComObject(m_ConnectionPoint);
                    m_ConnectionPoint = null;
                    // Cleared together with the connection point, so the foreach above never runs
                    // on a list after cleanup.
                    m_aEventSinkHelpers = null;
                }
            }
            finally
            {
                System.Threading.Monitor.Exit(this);
            }
        }
    }

    /// <summary>
    /// Links GraphicsContainer's events to IGraphicsEvents through IGraphicsEvents_EventProvider,
    /// in the same way as the axis events above.
    /// </summary>
    [ComEventInterface(typeof(IGraphicsEvents), typeof(IGraphicsEvents_EventProvider)), TypeLibType(TypeLibTypeFlags.FHidden), ComVisible(false)]
    public interface IGraphicsEvents_Event
    {
        event IGraphicsEvents_OnMouseEventEventHandler OnMouseEvent;
        event IGraphicsEvents_OnUserZoomEventHandler OnUserZoom;
        event IGraphicsEvents_OnUserScrollEventHandler OnUserScroll;
        event IGraphicsEvents_OnLimitsChangedEventHandler OnLimitsChanged;
    }

    internal sealed partial class IGraphicsEvents_EventProvider
    {
        /// <summary>
        /// Like every accessor pair in this provider, this one forwards to the matching add_ or
        /// remove_ method.
        /// </summary>
        event IGraphicsEvents_OnMouseEventEventHandler IGraphicsEvents_Event.OnMouseEvent
        {
            add { add_OnMouseEvent(value); }
            remove { remove_OnMouseEvent(value); }
        }

        event IGraphicsEvents_OnUserZoomEventHandler IGraphicsEvents_Event.OnUserZoom
        {
            add { add_OnUserZoom(value); }
            remove { remove_OnUserZoom(value); }
        }

        event IGraphicsEvents_OnUserScrollEventHandler IGraphicsEvents_Event.OnUserScroll
        {
            add { add_OnUserScroll(value); }
            remove { remove_OnUserScroll(value); }
        }

        event IGraphicsEvents_OnLimitsChangedEventHandler IGraphicsEvents_Event.OnLimitsChanged
        {
            add { add_OnLimitsChanged(value); }
            remove { remove_OnLimitsChanged(value); }
        }

        /// <summary>
        /// Called by Dispose: unadvises every sink still connected and releases the connection point.
        /// </summary>
        public void Finalize()
        {
            // The same cleanup order as the axis provider: unadvise every helper, release the
            // connection point, then clear both fields under the lock.
            System.Threading.Monitor.Enter(this);
            try
            {
                if (m_ConnectionPoint != null)
                {
                    foreach (IGraphicsEvents_SinkHelper helper in m_aEventSinkHelpers)
                    {
                        m_ConnectionPoint.Unadvise(helper.m_dwCookie);
                    }
                    Marshal.ReleaseComObject(m_ConnectionPoint);
                    m_ConnectionPoint = null;
                    m_aEventSinkHelpers = null;
                }
            }
            finally
            {
                System.Threading.Monitor.Exit(this);
            }
        }
    }

    /// <summary>
    /// A dispatch-only source interface, so the source calls the sink through IDispatch rather than
    /// through a vtable.
    /// </summary>
    [ComImport, Guid("51F1F790-26CD-45ED-84D4-7D5FE43B8C6B"), InterfaceType(ComInterfaceType.InterfaceIsIDispatch), TypeLibType(TypeLibTypeFlags.FDispatchable)]
    public interface IGraphicsLegendEvents
    {
        /// <summary>
        /// InternalCall with MethodCodeType.Runtime gives the method no managed body; the runtime
        /// supplies the call.
        /// </summary>
        [MethodImpl(MethodImplOptions.PreserveSig | MethodImplOptions.InternalCall, MethodCodeType = MethodCodeType.Runtime)]
        void OnLegendEvent([In, MarshalAs(UnmanagedType.Interface)] GraphicsLegend wSender, [In] int nItemNo, [In] eMouseEvent eType, [In] int nX, [In] int nY, [In] int nSequence);
    }

    /// <summary>
    /// Has the same parameters as OnLegendEvent, so a handler receives the legend, item number,
    /// mouse event type, coordinates and sequence exactly as the source sends them.
    /// </summary>
    [ComVisible(false)]
    public delegate void IGraphicsLegendEvents_OnLegendEventEventHandler([In, MarshalAs(UnmanagedType.Interface)] GraphicsLegend wSender, [In] int nItemNo, [In] eMouseEvent eType, [In] int nX, [In] int nY, [In] int nSequence);

    /// <summary>
    /// The only event interface here whose source interface is declared just above it in this file.
    /// </summary>
    [ComEventInterface(typeof(IGraphicsLegendEvents), typeof(IGraphicsLegendEvents_EventProvider)), TypeLibType(TypeLibTypeFlags.FHidden), ComVisible(false)]
    public interface IGraphicsLegendEvents_Event
    {
        event IGraphicsLegendEvents_OnLegendEventEventHandler OnLegendEvent;
    }

    internal sealed partial class IGraphicsLegendEvents_EventProvider
    {
        /// <summary>
        /// Adding or removing OnLegendEvent goes to add_OnLegendEvent or remove_OnLegendEvent.
        /// </summary>
        event IGraphicsLegendEvents_OnLegendEventEventHandler IGraphicsLegendEvents_Event.OnLegendEvent
        {
            add { add_OnLegendEvent(value); }
            remove { remove_OnLegendEvent(value); }
        }

        /// <summary>
        /// Called by Dispose: unadvises every sink still connected and releases the connection point.
        /// </summary>
        public void Finalize()
        {
            // The lock is held across all Unadvise calls, so other code locking this provider
            // waits until cleanup ends.
            System.Threading.Monitor.Enter(this);
            try
            {
                if (m_ConnectionPoint != null)
                {
                    // The cast in the foreach expects each element of m_aEventSinkHelpers to be an
                    // IGraphicsLegendEvents_SinkHelper.
                    foreach (IGraphicsLegendEvents_SinkHelper helper in m_aEventSinkHelpers)
                    {
                        m_ConnectionPoint.Unadvise(helper.m_dwCookie);
                    }
                    Marshal.ReleaseComObject(m_ConnectionPoint);
                    m_ConnectionPoint = null;
                    m_aEventSinkHelpers = null;
                }
            }
            finally
            {
                System.Threading.Monitor.Exit(this);
            }
        }
    }

    /// <summary>
    /// A dispatch source interface with a single parameterless method.
    /// </summary>
    [ComImport, Guid("77002081-9341-461C-88E6-DC842D7CAAF1"), InterfaceType(ComInterfaceType.InterfaceIsIDispatch), TypeLibType(TypeLibTypeFlags.FDispatchable)]
    public interface ILineGraphEvents
    {
        [MethodImpl(MethodImplOptions.PreserveSig | MethodImplOptions.InternalCall, MethodCodeType = MethodCodeType.Runtime)]
        void OnDummyEvent();
    }

    /// <summary>
    /// Takes no parameters, matching OnDummyEvent.
    /// </summary>
    [ComVisible(false)]
    public delegate void ILineGraphEvents_OnDummyEventEventHandler();

    /// <summary>
    /// Routes OnDummyEvent through ILineGraphEvents_EventProvider.
    /// </summary>
    [ComEventInterface(typeof(ILineGraphEvents), typeof(ILineGraphEvents_EventProvider)), TypeLibType(TypeLibTypeFlags.FHidden), ComVisible(false)]
    public interface ILineGraphEvents_Event
    {
        event ILineGraphEvents_OnDummyEventEventHandler OnDummyEvent;
    }

    internal sealed partial class ILineGraphEvents_EventProvider
    {
        /// <summary>
        /// Forwards to add_OnDummyEvent and remove_OnDummyEvent.
        /// </summary>
        event ILineGraphEvents_OnDummyEventEventHandler ILineGraphEvents_Event.OnDummyEvent
        {
            add { add_OnDummyEvent(value); }
            remove { remove_OnDummyEvent(value); }
        }

        /// <summary>
        /// Called by Dispose: unadvises every sink still connected and releases the connection point.
        /// </summary>
        public void Finalize()
        {
            System.Threading.Monitor.Enter(this);
            try
            {
                if (m_ConnectionPoint != null)
                {
                    // The list is walked under the provider's lock, so it is read in one pass with
                    // no other holder of that lock in between.
                    foreach (ILineGraphEvents_SinkHelper helper in m_aEventSinkHelpers)
                    {
                        m_ConnectionPoint.Unadvise(helper.m_dwCookie);
                    }
                    Marshal.ReleaseComObject(m_ConnectionPoint);
                    m_ConnectionPoint = null;
                    m_aEventSinkHelpers = null;
                }
            }
            finally
            {
                System.Threading.Monitor.Exit(this);
            }
        }
    }

    /// <summary>
    /// Ties MouseInputManager's two drag events to IMouseInputManagerEvents_EventProvider.
    /// </summary>
    [ComEventInterface(typeof(IMouseInputManagerEvents), typeof(IMouseInputManagerEvents_EventProvider)), TypeLibType(TypeLibTypeFlags.FHidden), ComVisible(false)]
    public interface IMouseInputManagerEvents_Event
    {
        event IMouseInputManagerEvents_OnDragCommandEventHandler OnDragCommand;
        event IMouseInputManagerEvents_OnDragRightClickEventHandler OnDragRightClick;
    }

    internal sealed partial class IMouseInputManagerEvents_EventProvider
    {
        /// <summary>
        /// Forwards to add_OnDragCommand and remove_OnDragCommand.
        /// </summary>
        event IMouseInputManagerEvents_OnDragCommandEventHandler IMouseInputManagerEvents_Event.OnDragCommand
        {
            add { add_OnDragCommand(value); }
            remove { remove_OnDragCommand(value); }
        }

        /// <summary>
        /// Forwards to add_OnDragRightClick and remove_OnDragRightClick.
        /// </summary>
        event IMouseInputManagerEvents_OnDragRightClickEventHandler IMouseInputManagerEvents_Event.OnDragRightClick
        {
            add { add_OnDragRightClick(value); }
            remove { remove_OnDragRightClick(value); }
        }

        /// <summary>
        /// Called by Dispose: unadvises every sink still connected and releases the connection point.
        /// </summary>
        public void Finalize()
        {
            System.Threading.Monitor.Enter(this);
            try
            {
                if (m_ConnectionPoint != null)
                {
                    foreach (IMouseInputManagerEvents_SinkHelper helper in m_aEventSinkHelpers)
                    {
                        m_ConnectionPoint.Unadvise(helper.m_dwCookie);
                    }
                    // After this call the connection point must not be used through the old
                    // wrapper, which is why the field is nulled next.
                    Marshal.ReleaseComObject(m_ConnectionPoint);
                    m_ConnectionPoint = null;
                    m_aEventSinkHelpers = null;
                }
            }
            finally
            {
                System.Threading.Monitor.Exit(this);
            }
        }
    }

    /// <summary>
    /// A dispatch source interface whose one method passes three strings and an int.
    /// </summary>
    [ComImport, Guid("2311C35D-9125-461A-A0B1-B268D0F554E7"), InterfaceType(ComInterfaceType.InterfaceIsIDispatch), TypeLibType(TypeLibTypeFlags.FDispatchable)]
    public interface IScriptEvents
    {
        /// <summary>
        /// The three string parameters arrive as BSTRs and reach the handler as .NET strings.
        /// lineNum is passed as a plain int.
        /// </summary>
        [MethodImpl(MethodImplOptions.PreserveSig | MethodImplOptions.InternalCall, MethodCodeType = MethodCodeType.Runtime)]
        void OnScriptError([In, MarshalAs(UnmanagedType.BStr)] string key, [In] int lineNum, [In, MarshalAs(UnmanagedType.BStr)] string message, [In, MarshalAs(UnmanagedType.BStr)] string dum);
    }

    /// <summary>
    /// Mirrors OnScriptError parameter for parameter, with the same BSTR marshaling.
    /// </summary>
    [ComVisible(false)]
    public delegate void IScriptEvents_OnScriptErrorEventHandler([In, MarshalAs(UnmanagedType.BStr)] string key, [In] int lineNum, [In, MarshalAs(UnmanagedType.BStr)] string message, [In, MarshalAs(UnmanagedType.BStr)] string dum);

    /// <summary>
    /// Routes OnScriptError through IScriptEvents_EventProvider.
    /// </summary>
    [ComEventInterface(typeof(IScriptEvents), typeof(IScriptEvents_EventProvider)), TypeLibType(TypeLibTypeFlags.FHidden), ComVisible(false)]
    public interface IScriptEvents_Event
    {
        event IScriptEvents_OnScriptErrorEventHandler OnScriptError;
    }

    internal sealed partial class IScriptEvents_EventProvider
    {
        /// <summary>
        /// Forwards to add_OnScriptError and remove_OnScriptError.
        /// </summary>
        event IScriptEvents_OnScriptErrorEventHandler IScriptEvents_Event.OnScriptError
        {
            add { add_OnScriptError(value); }
            remove { remove_OnScriptError(value); }
        }

        /// <summary>
        /// Called by Dispose: unadvises every sink still connected and releases the connection point.
        /// </summary>
        public void Finalize()
        {
            System.Threading.Monitor.Enter(this);
            try
            {
                if (m_ConnectionPoint != null)
                {
                    foreach (IScriptEvents_SinkHelper helper in m_aEventSinkHelpers)
                    {
                        m_ConnectionPoint.Unadvise(helper.m_dwCookie);
                    }
                    Marshal.ReleaseComObject(m_ConnectionPoint);
                    m_ConnectionPoint = null;
                    m_aEventSinkHelpers = null;
                }
            }
            finally
            {
                System.Threading.Monitor.Exit(this);
            }
        }
    }

    /// <summary>
    /// A dispatch source interface with three methods. Two of them pass a SonScriptFile interface
    /// pointer.
    /// </summary>
    [ComImport, Guid("29707555-261B-4BE3-A133-48F6CF3AA7A9"), InterfaceType(ComInterfaceType.InterfaceIsIDispatch), TypeLibType(TypeLibTypeFlags.FDispatchable)]
    public interface ISonScriptSymbolSessionEvents
    {
        /// <summary>
        /// Carries no arguments, so a handler learns only that the event happened.
        /// </summary>
        [MethodImpl(MethodImplOptions.PreserveSig | MethodImplOptions.InternalCall, MethodCodeType = MethodCodeType.Runtime)]
        void OnFileListChanged();
        /// <summary>
        /// The @ before var only marks the identifier; the parameter is named var.
        /// </summary>
        [MethodImpl(MethodImplOptions.PreserveSig | MethodImplOptions.InternalCall, MethodCodeType = MethodCodeType.Runtime)]
        void OnFileChanged([In, MarshalAs(UnmanagedType.Interface)] SonScriptFile @var);
        [MethodImpl(MethodImplOptions.PreserveSig | MethodImplOptions.InternalCall, MethodCodeType = MethodCodeType.Runtime)]
        void OnCurrentFileChanged([In, MarshalAs(UnmanagedType.Interface)] SonScriptFile @var);
    }

    /// <summary>
    /// Has no parameters, matching OnFileListChanged.
    /// </summary>
    [ComVisible(false)]
    public delegate void ISonScriptSymbolSessionEvents_OnFileListChangedEventHandler();

    /// <summary>
    /// Receives the same SonScriptFile that the source passes to OnFileChanged.
    /// </summary>
    [ComVisible(false)]
    public delegate void ISonScriptSymbolSessionEvents_OnFileChangedEventHandler([In, MarshalAs(UnmanagedType.Interface)] SonScriptFile @var);

    /// <summary>
    /// Same signature as the OnFileChanged handler, but a separate delegate type, so the two events
    /// cannot share a handler variable.
    /// </summary>
    [ComVisible(false)]
    public delegate void ISonScriptSymbolSessionEvents_OnCurrentFileChangedEventHandler([In, MarshalAs(UnmanagedType.Interface)] SonScriptFile @var);

    /// <summary>
    /// Ties the three session events to ISonScriptSymbolSessionEvents_EventProvider.
    /// </summary>
    [ComEventInterface(typeof(ISonScriptSymbolSessionEvents), typeof(ISonScriptSymbolSessionEvents_EventProvider)), TypeLibType(TypeLibTypeFlags.FHidden), ComVisible(false)]
    public interface ISonScriptSymbolSessionEvents_Event
    {
        event ISonScriptSymbolSessionEvents_OnFileListChangedEventHandler OnFileListChanged;
        event ISonScriptSymbolSessionEvents_OnFileChangedEventHandler OnFileChanged;
        event ISonScriptSymbolSessionEvents_OnCurrentFileChangedEventHandler OnCurrentFileChanged;
    }

    internal sealed partial class ISonScriptSymbolSessionEvents_EventProvider
    {
        /// <summary>
        /// Forwards to add_OnFileListChanged and remove_OnFileListChanged.
        /// </summary>
        event ISonScriptSymbolSessionEvents_OnFileListChangedEventHandler ISonScriptSymbolSessionEvents_Event.OnFileListChanged
        {
            add { add_OnFileListChanged(value); }
            remove { remove_OnFileListChanged(value); }
        }

        /// <summary>
        /// Forwards to add_OnFileChanged and remove_OnFileChanged.
        /// </summary>
        event ISonScriptSymbolSessionEvents_OnFileChangedEventHandler ISonScriptSymbolSessionEvents_Event.OnFileChanged
        {
            add { add_OnFileChanged(value); }
            remove { remove_OnFileChanged(value); }
        }

        /// <summary>
        /// Forwards to add_OnCurrentFileChanged and remove_OnCurrentFileChanged.
        /// </summary>
        event ISonScriptSymbolSessionEvents_OnCurrentFileChangedEventHandler ISonScriptSymbolSessionEvents_Event.OnCurrentFileChanged
        {
            add { add_OnCurrentFileChanged(value); }
            remove { remove_OnCurrentFileChanged(value); }
        }

        /// <summary>
        /// Called by Dispose: unadvises every sink still connected and releases the connection point.
        /// </summary>
        public void Finalize()
        {
            // One cleanup covers all three events, because their helpers share the single
            // m_aEventSinkHelpers list and connection point.
            System.Threading.Monitor.Enter(this);
            try
            {
                if (m_ConnectionPoint != null)
                {
                    foreach (ISonScriptSymbolSessionEvents_SinkHelper helper in m_aEventSinkHelpers)
                    {
                        m_ConnectionPoint.Unadvise(helper.m_dwCookie);
                    }
                    // Released only after every helper has been unadvised, because Unadvise is
                    // called on this connection point.
                    Marshal.ReleaseComObject(m_ConnectionPoint);
                    m_ConnectionPoint = null;
                    m_aEventSinkHelpers = null;
                }
            }
            finally
            {
                // Runs whether or not the cleanup above threw, so the provider's monitor is never
                // left held.
                System.Threading.Monitor.Exit(this);
            }
        }
    }
}
