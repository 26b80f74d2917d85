/*
 * Wraps COM connection points as .NET events for graphics, line-graph and legend objects, and
 * declares several COM classes whose members the runtime forwards to COM. Each event provider
 * finds its connection point lazily on the first handler added, then registers one sink helper per
 * handler through Advise and keeps the returned cookie on that helper. When COM raises an event,
 * the sink helper's method calls the stored delegate. Removing a handler Unadvises its helper by
 * cookie, and removing the last one releases the connection point so a later add starts over with
 * a fresh Init. The ComImport classes contain no managed code; each extern member is dispatched to
 * the COM object by its DispId.
 */
namespace Components3
{
    using System;
    using System.Runtime.CompilerServices;
    using System.Runtime.InteropServices;
    using System.Runtime.InteropServices.ComTypes;

    internal sealed partial class IGraphicsEvents_EventProvider : Components3.IGraphicsEvents_Event, IDisposable
    {
        /// <summary>
        /// Source object supplied to the constructor; Init asks it for the connection point, so it
        /// must implement IConnectionPointContainer or the constructor's cast throws.
        /// </summary>
        private IConnectionPointContainer m_ConnectionPointContainer;
        /// <summary>
        /// One sink helper per added handler, kept so remove can find the matching helper and its
        /// cookie; null before the first add and again after the last helper is removed.
        /// </summary>
        private System.Collections.ArrayList m_aEventSinkHelpers;
        /// <summary>
        /// Lazily obtained connection point; null means Init has not run yet or everything was torn
        /// down, and add methods test this field to decide whether to call Init.
        /// </summary>
        private IConnectionPoint m_ConnectionPoint;

        /// <summary>
        /// Looks up the connection point for this provider's event interface and starts an empty
        /// helper list; it runs under the caller's lock and only when m_ConnectionPoint is null.
        /// </summary>
        private void Init()
        {
            IConnectionPoint point = null;
            // The event interface ID is built from a 16-byte array with the Guid(byte[])
            // constructor, which requires exactly 16 bytes.
            Guid iid = new Guid(new byte[] { 0x84, 0x7f, 0x57, 13, 0xe1, 0xed, 40, 0x4f, 0xae, 0x36, 0xca, 0x70, 0xe1, 0xea, 0x53, 0xa8 });
            // The out value is stored as is; if the container has no matching point, the next
            // Advise call fails.
            this.m_ConnectionPointContainer.FindConnectionPoint(ref iid, out point);
            this.m_ConnectionPoint = point;
            // Creating the list here, not in the constructor, means list and connection point are
            // always set up or torn down together.
            this.m_aEventSinkHelpers = new System.Collections.ArrayList();
        }

        /// <summary>
        /// Adds one handler by creating a dedicated sink helper and advising it, so each handler
        /// gets its own COM subscription and cookie; adding the same handler twice creates two
        /// helpers and two subscriptions.
        /// </summary>
        public void add_OnMouseEvent(IGraphicsEvents_OnMouseEventEventHandler handler)
        {
            lock (this)
            {
                // First add, or first add after the last remove, triggers the connection point
                // lookup.
                if (this.m_ConnectionPoint == null)
                {
                    this.Init();
                }
                // A fresh helper starts with a zero cookie and null delegates, so only the event
                // set just below ever fires through it.
                Components3.IGraphicsEvents_SinkHelper helper = new Components3.IGraphicsEvents_SinkHelper();
                int pdwCookie = 0;
                // Advise hands the helper to COM as the event sink and returns the cookie that
                // Unadvise later needs.
                this.m_ConnectionPoint.Advise(helper, out pdwCookie);
                helper.m_dwCookie = pdwCookie;
                // Combining with the helper's null delegate just yields the handler itself, so the
                // helper holds exactly this one handler.
                helper.m_OnMouseEventDelegate = (IGraphicsEvents_OnMouseEventEventHandler) System.Delegate.Combine(helper.m_OnMouseEventDelegate, handler);
                // The helper is listed only after Advise succeeds; if Advise throws, nothing is
                // added.
                this.m_aEventSinkHelpers.Add(helper);
            }
        }

        /// <summary>
        /// Finds the first helper whose stored delegate equals the handler, unsubscribes it from
        /// COM and drops it; a handler that was never added is ignored.
        /// </summary>
        public void remove_OnMouseEvent(IGraphicsEvents_OnMouseEventEventHandler handler)
        {
            lock (this)
            {
                // Null list means nothing is subscribed, so there is nothing to remove.
                if (this.m_aEventSinkHelpers != null)
                {
                    // Count is read before any removal; the loop breaks right after the one
                    // RemoveAt, so the stale bound is never used to index.
                    int count = this.m_aEventSinkHelpers.Count;
                    for (int i = 0; i < count; i++)
                    {
                        Components3.IGraphicsEvents_SinkHelper helper = (Components3.IGraphicsEvents_SinkHelper) this.m_aEventSinkHelpers[i];
                        // Helpers made for other events of this interface have a null delegate
                        // here and are skipped, while Equals compares the delegate's target and
                        // method.
                        if ((helper.m_OnMouseEventDelegate != null) && helper.m_OnMouseEventDelegate.Equals(handler))
                        {
                            // Removing from the list before Unadvise keeps the list from pointing
                            // at a helper whose subscription is being ended.
                            this.m_aEventSinkHelpers.RemoveAt(i);
                            // The cookie saved at add time tells the connection point which
                            // subscription to end.
                            this.m_ConnectionPoint.Unadvise(helper.m_dwCookie);
                            // Count holds the size before removal, so count <= 1 means the helper
                            // just removed was the last; e.g. with two helpers count is 2 and the
                            // connection point stays, with one it is 1 and everything is released.
                            if (count <= 1)
                            {
                                Marshal.ReleaseComObject(this.m_ConnectionPoint);
                                this.m_ConnectionPoint = null;
                                this.m_aEventSinkHelpers = null;
                            }
                            // Only one match is removed per call, so a handler added twice needs
                            // two removes.
                            break;
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Same add pattern as the mouse event, but the helper's zoom delegate is the one set, so
        /// only zoom events reach this handler.
        /// </summary>
        public void add_OnUserZoom(IGraphicsEvents_OnUserZoomEventHandler handler)
        {
            lock (this)
            {
                if (this.m_ConnectionPoint == null)
                {
                    this.Init();
                }
                Components3.IGraphicsEvents_SinkHelper helper = new Components3.IGraphicsEvents_SinkHelper();
                int pdwCookie = 0;
                this.m_ConnectionPoint.Advise(helper, out pdwCookie);
                helper.m_dwCookie = pdwCookie;
                helper.m_OnUserZoomDelegate = (IGraphicsEvents_OnUserZoomEventHandler) System.Delegate.Combine(helper.m_OnUserZoomDelegate, handler);
                this.m_aEventSinkHelpers.Add(helper);
            }
        }

        /// <summary>
        /// Matches only helpers whose zoom delegate equals the handler; helpers for the other
        /// events of this interface share the same list and are skipped.
        /// </summary>
        public void remove_OnUserZoom(IGraphicsEvents_OnUserZoomEventHandler handler)
        {
            lock (this)
            {
                if (this.m_aEventSinkHelpers != null)
                {
                    int count = this.m_aEventSinkHelpers.Count;
                    for (int i = 0; i < count; i++)
                    {
                        Components3.IGraphicsEvents_SinkHelper helper = (Components3.IGraphicsEvents_SinkHelper) this.m_aEventSinkHelpers[i];
                        if ((helper.m_OnUserZoomDelegate != null) && helper.m_OnUserZoomDelegate.Equals(handler))
                        {
                            this.m_aEventSinkHelpers.RemoveAt(i);
                            this.m_ConnectionPoint.Unadvise(helper.m_dwCookie);
                            if (count <= 1)
                            {
                                Marshal.ReleaseComObject(this.m_ConnectionPoint);
                                this.m_ConnectionPoint = null;
                                this.m_aEventSinkHelpers = null;
                            }
                            break;
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Same add pattern, storing the handler in the helper's scroll delegate slot.
        /// </summary>
        public void add_OnUserScroll(IGraphicsEvents_OnUserScrollEventHandler handler)
        {
            lock (this)
            {
                if (this.m_ConnectionPoint == null)
                {
                    this.Init();
                }
                Components3.IGraphicsEvents_SinkHelper helper = new Components3.IGraphicsEvents_SinkHelper();
                int pdwCookie = 0;
                this.m_ConnectionPoint.Advise(helper, out pdwCookie);
                helper.m_dwCookie = pdwCookie;
                helper.m_OnUserScrollDelegate = (IGraphicsEvents_OnUserScrollEventHandler) System.Delegate.Combine(helper.m_OnUserScrollDelegate, handler);
                this.m_aEventSinkHelpers.Add(helper);
            }
        }

        /// <summary>
        /// Same removal rules as the other events: first match only, and teardown when the removed
        /// helper was the last in the shared list.
        /// </summary>
        public void remove_OnUserScroll(IGraphicsEvents_OnUserScrollEventHandler handler)
        {
            lock (this)
            {
                if (this.m_aEventSinkHelpers != null)
                {
                    int count = this.m_aEventSinkHelpers.Count;
                    for (int i = 0; i < count; i++)
                    {
                        Components3.IGraphicsEvents_SinkHelper helper = (Components3.IGraphicsEvents_SinkHelper) this.m_aEventSinkHelpers[i];
                        if ((helper.m_OnUserScrollDelegate != null) && helper.m_OnUserScrollDelegate.Equals(handler))
                        {
                            this.m_aEventSinkHelpers.RemoveAt(i);
                            this.m_ConnectionPoint.Unadvise(helper.m_dwCookie);
                            if (count <= 1)
                            {
                                Marshal.ReleaseComObject(this.m_ConnectionPoint);
                                this.m_ConnectionPoint = null;
                                this.m_aEventSinkHelpers = null;
                            }
                            break;
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Same add pattern, storing the handler in the helper's limits-changed delegate slot.
        /// </summary>
        public void add_OnLimitsChanged(IGraphicsEvents_OnLimitsChangedEventHandler handler)
        {
            lock (this)
            {
                if (this.m_ConnectionPoint == null)
                {
                    this.Init();
                }
                Components3.IGraphicsEvents_SinkHelper helper = new Components3.IGraphicsEvents_SinkHelper();
                int pdwCookie = 0;
                this.m_ConnectionPoint.Advise(helper, out pdwCookie);
                helper.m_dwCookie = pdwCookie;
                helper.m_OnLimitsChangedDelegate = (IGraphicsEvents_OnLimitsChangedEventHandler) System.Delegate.Combine(helper.m_OnLimitsChangedDelegate, handler);
                this.m_aEventSinkHelpers.Add(helper);
            }
        }

        /// <summary>
        /// Removal for limits-changed handlers; teardown depends on the total helper count across
        /// all four events, not just this one.
        /// </summary>
        public void remove_OnLimitsChanged(IGraphicsEvents_OnLimitsChangedEventHandler handler)
        {
            lock (this)
            {
                if (this.m_aEventSinkHelpers != null)
                {
                    int count = this.m_aEventSinkHelpers.Count;
                    for (int i = 0; i < count; i++)
                    {
                        Components3.IGraphicsEvents_SinkHelper helper = (Components3.IGraphicsEvents_SinkHelper) this.m_aEventSinkHelpers[i];
                        if ((helper.m_OnLimitsChangedDelegate != null) && helper.m_OnLimitsChangedDelegate.Equals(handler))
                        {
                            this.m_aEventSinkHelpers.RemoveAt(i);
                            this.m_ConnectionPoint.Unadvise(helper.m_dwCookie);
                            if (count <= 1)
                            {
                                Marshal.ReleaseComObject(this.m_ConnectionPoint);
                                this.m_ConnectionPoint = null;
                                this.m_aEventSinkHelpers = null;
                            }
                            break;
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Only stores the container; no COM call happens until the first handler is added.
        /// </summary>
        public IGraphicsEvents_EventProvider(object container)
        {
            this.m_ConnectionPointContainer = (IConnectionPointContainer) container;
        }

        /// <summary>
        /// Runs the partial class's Finalize logic directly, then tells the GC not to run it again,
        /// so cleanup happens once.
        /// </summary>
        public void Dispose()
        {
            this.Finalize();
            System.GC.SuppressFinalize(this);
        }
    }

    /// <summary>
    /// Event sink object that COM calls back on; hidden from type-library browsing and exposing no
    /// class interface of its own.
    /// </summary>
    [TypeLibType(TypeLibTypeFlags.FHidden), ClassInterface(ClassInterfaceType.None)]
    public sealed class ILineGraphEvents_SinkHelper : ILineGraphEvents
    {
        /// <summary>
        /// Handler to invoke when COM raises the event; null until the provider assigns it.
        /// </summary>
        public ILineGraphEvents_OnDummyEventEventHandler m_OnDummyEventDelegate;
        /// <summary>
        /// Advise cookie identifying this helper's subscription, needed for Unadvise.
        /// </summary>
        public int m_dwCookie;

        /// <summary>
        /// Called by COM when the source raises the event; does nothing if no handler is set.
        /// </summary>
        public void OnDummyEvent()
        {
            if (this.m_OnDummyEventDelegate != null)
            {
                this.m_OnDummyEventDelegate();
            }
        }

        /// <summary>
        /// Internal constructor, so only code in this assembly such as the provider creates sinks.
        /// </summary>
        internal ILineGraphEvents_SinkHelper()
        {
            this.m_dwCookie = 0;
            this.m_OnDummyEventDelegate = null;
        }
    }

    internal sealed partial class ILineGraphEvents_EventProvider : Components3.ILineGraphEvents_Event, IDisposable
    {
        /// <summary>
        /// Same role as in the graphics provider: the source object queried for the connection
        /// point.
        /// </summary>
        private IConnectionPointContainer m_ConnectionPointContainer;
        /// <summary>
        /// One helper per added handler; null before the first add and after the last remove.
        /// </summary>
        private System.Collections.ArrayList m_aEventSinkHelpers;
        private IConnectionPoint m_ConnectionPoint;

        /// <summary>
        /// Same lazy lookup as the graphics provider, but for the line-graph event interface ID.
        /// </summary>
        private void Init()
        {
            IConnectionPoint point = null;
            // A different 16-byte interface ID selects this provider's event interface on the
            // container.
            Guid iid = new Guid(new byte[] { 0x81, 0x20, 0, 0x77, 0x41, 0x93, 0x1c, 70, 0x88, 230, 220, 0x84, 0x2d, 0x7c, 170, 0xf1 });
            this.m_ConnectionPointContainer.FindConnectionPoint(ref iid, out point);
            this.m_ConnectionPoint = point;
            this.m_aEventSinkHelpers = new System.Collections.ArrayList();
        }

        /// <summary>
        /// Advises a new sink helper for this single handler and records its cookie before listing
        /// it.
        /// </summary>
        public void add_OnDummyEvent(ILineGraphEvents_OnDummyEventEventHandler handler)
        {
            lock (this)
            {
                if (this.m_ConnectionPoint == null)
                {
                    this.Init();
                }
                Components3.ILineGraphEvents_SinkHelper helper = new Components3.ILineGraphEvents_SinkHelper();
                int pdwCookie = 0;
                this.m_ConnectionPoint.Advise(helper, out pdwCookie);
                helper.m_dwCookie = pdwCookie;
                helper.m_OnDummyEventDelegate = (ILineGraphEvents_OnDummyEventEventHandler) System.Delegate.Combine(helper.m_OnDummyEventDelegate, handler);
                this.m_aEventSinkHelpers.Add(helper);
            }
        }

        /// <summary>
        /// Removes the first helper whose delegate equals the handler and ends its COM
        /// subscription.
        /// </summary>
        public void remove_OnDummyEvent(ILineGraphEvents_OnDummyEventEventHandler handler)
        {
            lock (this)
            {
                if (this.m_aEventSinkHelpers != null)
                {
                    int count = this.m_aEventSinkHelpers.Count;
                    for (int i = 0; i < count; i++)
                    {
                        Components3.ILineGraphEvents_SinkHelper helper = (Components3.ILineGraphEvents_SinkHelper) this.m_aEventSinkHelpers[i];
                        if ((helper.m_OnDummyEventDelegate != null) && helper.m_OnDummyEventDelegate.Equals(handler))
                        {
                            this.m_aEventSinkHelpers.RemoveAt(i);
                            this.m_ConnectionPoint.Unadvise(helper.m_dwCookie);
                            // With only one event on this interface, count <= 1 means the last
                            // subscriber left, so the connection point is released and the next
                            // add runs Init again.
                            if (count <= 1)
                            {
                                Marshal.ReleaseComObject(this.m_ConnectionPoint);
                                this.m_ConnectionPoint = null;
                                this.m_aEventSinkHelpers = null;
                            }
                            break;
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Keeps the container; the cast throws if it is not a connection point container.
        /// </summary>
        public ILineGraphEvents_EventProvider(object container)
        {
            this.m_ConnectionPointContainer = (IConnectionPointContainer) container;
        }

        /// <summary>
        /// Runs Finalize once directly and suppresses the later GC call.
        /// </summary>
        public void Dispose()
        {
            this.Finalize();
            System.GC.SuppressFinalize(this);
        }
    }

    /// <summary>
    /// Sink object for legend events; COM calls OnLegendEvent on it after the provider advises it.
    /// </summary>
    [TypeLibType(TypeLibTypeFlags.FHidden), ClassInterface(ClassInterfaceType.None)]
    public sealed class IGraphicsLegendEvents_SinkHelper : IGraphicsLegendEvents
    {
        /// <summary>
        /// Handler receiving legend events; null until set by the provider.
        /// </summary>
        public IGraphicsLegendEvents_OnLegendEventEventHandler m_OnLegendEventDelegate;
        /// <summary>
        /// Cookie returned by Advise for this helper's subscription.
        /// </summary>
        public int m_dwCookie;

        /// <summary>
        /// Passes all six arguments from COM unchanged to the stored handler, if one is set.
        /// </summary>
        public void OnLegendEvent(GraphicsLegend wSender, int nItemNo, eMouseEvent eType, int nX, int nY, int nSequence)
        {
            if (this.m_OnLegendEventDelegate != null)
            {
                this.m_OnLegendEventDelegate(wSender, nItemNo, eType, nX, nY, nSequence);
            }
        }

        /// <summary>
        /// Starts with no cookie and no handler; the provider fills both after Advise.
        /// </summary>
        internal IGraphicsLegendEvents_SinkHelper()
        {
            this.m_dwCookie = 0;
            this.m_OnLegendEventDelegate = null;
        }
    }

    internal sealed partial class IGraphicsLegendEvents_EventProvider : Components3.IGraphicsLegendEvents_Event, IDisposable
    {
        private IConnectionPointContainer m_ConnectionPointContainer;
        private System.Collections.ArrayList m_aEventSinkHelpers;
        private IConnectionPoint m_ConnectionPoint;

        /// <summary>
        /// Lazily finds the legend event connection point and creates the helper list together.
        /// </summary>
        private void Init()
        {
            IConnectionPoint point = null;
            // The legend event interface ID, given as 16 bytes to the Guid(byte[]) constructor.
            Guid iid = new Guid(new byte[] { 0x90, 0xf7, 0xf1, 0x51, 0xcd, 0x26, 0xed, 0x45, 0x84, 0xd4, 0x7d, 0x5f, 0xe4, 0x3b, 0x8c, 0x6b });
            this.m_ConnectionPointContainer.FindConnectionPoint(ref iid, out point);
            this.m_ConnectionPoint = point;
            this.m_aEventSinkHelpers = new System.Collections.ArrayList();
        }

        /// <summary>
        /// One helper and one COM subscription per call, even for a handler already added.
        /// </summary>
        public void add_OnLegendEvent(IGraphicsLegendEvents_OnLegendEventEventHandler handler)
        {
            lock (this)
            {
                if (this.m_ConnectionPoint == null)
                {
                    this.Init();
                }
                Components3.IGraphicsLegendEvents_SinkHelper helper = new Components3.IGraphicsLegendEvents_SinkHelper();
                int pdwCookie = 0;
                this.m_ConnectionPoint.Advise(helper, out pdwCookie);
                helper.m_dwCookie = pdwCookie;
                helper.m_OnLegendEventDelegate = (IGraphicsLegendEvents_OnLegendEventEventHandler) System.Delegate.Combine(helper.m_OnLegendEventDelegate, handler);
                this.m_aEventSinkHelpers.Add(helper);
            }
        }

        /// <summary>
        /// Takes out one matching helper per call; removing the last one frees the connection point
        /// and clears the list.
        /// </summary>
        public void remove_OnLegendEvent(IGraphicsLegendEvents_OnLegendEventEventHandler handler)
        {
            lock (this)
            {
                if (this.m_aEventSinkHelpers != null)
                {
                    int count = this.m_aEventSinkHelpers.Count;
                    for (int i = 0; i < count; i++)
                    {
                        Components3.IGraphicsLegendEvents_SinkHelper helper = (Components3.IGraphicsLegendEvents_SinkHelper) this.m_aEventSinkHelpers[i];
                        if ((helper.m_OnLegendEventDelegate != null) && helper.m_OnLegendEventDelegate.Equals(handler))
                        {
                            this.m_aEventSinkHelpers.RemoveAt(i);
                            this.m_ConnectionPoint.Unadvise(helper.m_dwCookie);
                            // Count was taken before removal, so this is true only when the list
                            // held a single helper.
                            if (count <= 1)
                            {
                                Marshal.ReleaseComObject(this.m_ConnectionPoint);
                                this.m_ConnectionPoint = null;
                                this.m_aEventSinkHelpers = null;
                            }
                            break;
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Stores the container for the later lazy Init.
        /// </summary>
        public IGraphicsLegendEvents_EventProvider(object container)
        {
            this.m_ConnectionPointContainer = (IConnectionPointContainer) container;
        }

        /// <summary>
        /// Calls Finalize directly, then suppresses GC finalization to avoid running it twice.
        /// </summary>
        public void Dispose()
        {
            this.Finalize();
            System.GC.SuppressFinalize(this);
        }
    }

    /// <summary>
    /// COM class for text I/O; the runtime creates the COM object by the class Guid and forwards
    /// each extern method call to it.
    /// </summary>
    [ComImport, TypeLibType(TypeLibTypeFlags.FCanCreate), ClassInterface(ClassInterfaceType.None), Guid("6EE86C5C-2858-406C-8B9E-8CE602049F1A")]
    public class AsciiCommunicatorClass : IAsciiCommunicator, AsciiCommunicator
    {
        /// <summary>
        /// maxSize and the stop string are passed to COM as given; the ushort timeout caps the wait
        /// at 65535 ms.
        /// </summary>
        [MethodImpl(MethodImplOptions.InternalCall, MethodCodeType=MethodCodeType.Runtime), DispId(2)]
        [return: MarshalAs(UnmanagedType.BStr)]
        public virtual extern string ReadStringUntil([In] uint maxSize, [MarshalAs(UnmanagedType.BStr), In] string stopString, [In] ushort timeoutMs);
        /// <summary>
        /// Returns the COM result as bool; timeoutMs is ushort, so at most 65535 ms.
        /// </summary>
        [MethodImpl(MethodImplOptions.InternalCall, MethodCodeType=MethodCodeType.Runtime), DispId(3)]
        public virtual extern bool WaitForString([MarshalAs(UnmanagedType.BStr), In] string waitString, [In] ushort timeoutMs);
        [DispId(4), MethodImpl(MethodImplOptions.InternalCall, MethodCodeType=MethodCodeType.Runtime)]
        [return: MarshalAs(UnmanagedType.BStr)]
        public virtual extern string ReadString([In] uint maxSize, [In] ushort timeoutMs);
        [MethodImpl(MethodImplOptions.InternalCall, MethodCodeType=MethodCodeType.Runtime), DispId(5)]
        [return: MarshalAs(UnmanagedType.BStr)]
        public virtual extern string ReadLine([In] uint maxSize, [In] ushort timeoutMs);
        [MethodImpl(MethodImplOptions.InternalCall, MethodCodeType=MethodCodeType.Runtime), DispId(6)]
        [return: MarshalAs(UnmanagedType.BStr)]
        public virtual extern string ReadLineCrLf([In] uint maxSize, [In] ushort timeoutMs);
        /// <summary>
        /// Sends the text as a BSTR; the bool result comes from the COM object.
        /// </summary>
        [MethodImpl(MethodImplOptions.InternalCall, MethodCodeType=MethodCodeType.Runtime), DispId(11)]
        public virtual extern bool WriteLine([MarshalAs(UnmanagedType.BStr), In] string sLine);
        [MethodImpl(MethodImplOptions.InternalCall, MethodCodeType=MethodCodeType.Runtime), DispId(12)]
        public virtual extern bool WriteString([MarshalAs(UnmanagedType.BStr), In] string sText);
        /// <summary>
        /// Unlike the string readers, this timeout is uint, so it allows waits beyond 65535 ms.
        /// </summary>
        [MethodImpl(MethodImplOptions.InternalCall, MethodCodeType=MethodCodeType.Runtime), DispId(13)]
        public virtual extern int ReadByte([In] uint timeoutMs);
    }

    /// <summary>
    /// ComSourceInterfaces names IAxisEvents as the event source, which lets the runtime wire the
    /// three extern events to the COM object's connection point.
    /// </summary>
    [Guid("587E51EA-2019-4189-8121-FB47901075D4"), TypeLibType(TypeLibTypeFlags.FCanCreate), ClassInterface(ClassInterfaceType.None), ComSourceInterfaces("Components3.IAxisEvents\0\0"), ComImport]
    public class AxisClass : IAxis, Axis, Components3.IAxisEvents_Event
    {
        /// <summary>
        /// DispId values are hexadecimal here; each one selects the COM dispatch member the call
        /// goes to.
        /// </summary>
        [MethodImpl(MethodImplOptions.InternalCall, MethodCodeType=MethodCodeType.Runtime), DispId(0x15)]
        public virtual extern void Redraw();
        [MethodImpl(MethodImplOptions.InternalCall, MethodCodeType=MethodCodeType.Runtime), DispId(0x16)]
        public virtual extern void Render();
        /// <summary>
        /// Three doubles are passed by value to the COM object; the declaration places no limits on
        /// their values.
        /// </summary>
        [MethodImpl(MethodImplOptions.InternalCall, MethodCodeType=MethodCodeType.Runtime), DispId(0x17)]
        public virtual extern void SetParams([In] double dStartValue, [In] double dEndValue, [In] double dStep);
        /// <summary>
        /// Extern events have no managed body; adding or removing handlers goes through the
        /// runtime's COM event support.
        /// </summary>
        public virtual extern event IAxisEvents_OnMouseEventEventHandler OnMouseEvent;
        public virtual extern event IAxisEvents_OnViewChangedEventHandler OnViewChanged;
        public virtual extern event IAxisEvents_OnLoadCustomLabelsEventHandler OnLoadCustomLabels;
    }

    /// <summary>
    /// COM class whose four members are forwarded by DispId; no managed state or logic is declared
    /// here.
    /// </summary>
    [ClassInterface(ClassInterfaceType.None), Guid("0E80BCDE-67A4-4D93-AE99-3151F590C3BE"), ComImport, TypeLibType(TypeLibTypeFlags.FCanCreate)]
    public class BeamCheckClass : IBeamCheck, BeamCheck
    {
        /// <summary>
        /// Takes a YcpMaster marshalled as a COM interface pointer.
        /// </summary>
        [DispId(1), MethodImpl(MethodImplOptions.InternalCall, MethodCodeType=MethodCodeType.Runtime)]
        public virtual extern void Init([MarshalAs(UnmanagedType.Interface), In] YcpMaster pycp);
        [MethodImpl(MethodImplOptions.InternalCall, MethodCodeType=MethodCodeType.Runtime), DispId(13)]
        public virtual extern bool Start();
        /// <summary>
        /// The returned object is marshalled as a COM interface and wrapped as PeldetroFixedValue.
        /// </summary>
        [MethodImpl(MethodImplOptions.InternalCall, MethodCodeType=MethodCodeType.Runtime), DispId(20)]
        [return: MarshalAs(UnmanagedType.Interface)]
        public virtual extern PeldetroFixedValue ReadSample();
        [MethodImpl(MethodImplOptions.InternalCall, MethodCodeType=MethodCodeType.Runtime), DispId(0x17)]
        public virtual extern bool Stop();
    }
}
