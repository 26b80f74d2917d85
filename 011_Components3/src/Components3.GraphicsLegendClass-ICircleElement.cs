/*
 * Declares managed bindings to a COM component library: two creatable classes, a graphics legend
 * and a graphics view, plus interfaces for abort checks, ASCII and raw stream I/O, axes and their
 * events, a beam check, a binary buffer, a scanner and a circle element. No member has a managed
 * body. ComImport together with MethodImplOptions.InternalCall makes the runtime forward each call
 * to the underlying COM object and marshal arguments as the MarshalAs attributes say. Without
 * PreserveSig, a failing HRESULT becomes an exception. Dual interfaces are called through vtable
 * slots in declaration order, while dispatch-only ones are matched by DispId, so both the member
 * order and the DispIds must agree with what the component exposes. The delegates mirror the event
 * interface methods one for one, so managed handlers can subscribe to those callbacks.
 */
namespace Components3 {
    using System.Runtime.CompilerServices;
    using System.Runtime.InteropServices;
    
    
    /// <summary>
    /// ComImport with this Guid makes new GraphicsLegendClass() ask COM to create the object
    /// registered under that class ID, and a missing registration surfaces as a COMException.
    /// ClassInterfaceType.None (the 0) means no class interface is generated, so callers work
    /// through the implemented interfaces. TypeLibType 2 is FCanCreate. ComSourceInterfaces names
    /// the outgoing interface behind OnLegendEvent; its string is a null-separated list that ends
    /// in a double null.
    /// </summary>
    [System.Runtime.InteropServices.ComImportAttribute()]
    [System.Runtime.InteropServices.ClassInterfaceAttribute(((short)(0)))]
    [System.Runtime.InteropServices.TypeLibTypeAttribute(((short)(2)))]
    [System.Runtime.InteropServices.ComSourceInterfacesAttribute("Components3.IGraphicsLegendEvents\0\0")]
    [System.Runtime.InteropServices.Guid("CF35407F-A3D1-4436-882C-54060BE8AE49")]
    public class GraphicsLegendClass : IGraphicsLegend, GraphicsLegend, IGraphicsLegendEvents_Event {
        
        /// <summary>
        /// Takes the entry text plus separate color, line, point and fill values. szText crosses as
        /// a BSTR. clrColor is an OLE_COLOR carried as a plain uint, so the ComAliasName only
        /// labels the type and does not change how it is marshaled.
        /// </summary>
        [System.Runtime.InteropServices.DispIdAttribute(13)]
        [System.Runtime.CompilerServices.MethodImplAttribute(System.Runtime.CompilerServices.MethodImplOptions.InternalCall)]
        public virtual extern void AddItem([System.Runtime.InteropServices.InAttribute()] [System.Runtime.InteropServices.MarshalAsAttribute(System.Runtime.InteropServices.UnmanagedType.BStr)] string szText, [System.Runtime.InteropServices.InAttribute()] [System.Runtime.InteropServices.ComAliasNameAttribute("stdole.OLE_COLOR")] uint clrColor, [System.Runtime.InteropServices.InAttribute()] Components3.eLineStyle nLineStyle, [System.Runtime.InteropServices.InAttribute()] Components3.ePointStyle nPointStyle, [System.Runtime.InteropServices.InAttribute()] Components3.eFillStyle nFillStyle);
        
        /// <summary>
        /// Takes a Components3.Line marshaled as an interface pointer (UnmanagedType.Interface)
        /// instead of the separate style values that AddItem takes, so the component receives the
        /// Line object's own interface.
        /// </summary>
        [System.Runtime.InteropServices.DispIdAttribute(14)]
        [System.Runtime.CompilerServices.MethodImplAttribute(System.Runtime.CompilerServices.MethodImplOptions.InternalCall)]
        public virtual extern void AddItemFromLine([System.Runtime.InteropServices.InAttribute()] [System.Runtime.InteropServices.MarshalAsAttribute(System.Runtime.InteropServices.UnmanagedType.BStr)] string szText, [System.Runtime.InteropServices.InAttribute()] [System.Runtime.InteropServices.MarshalAsAttribute(System.Runtime.InteropServices.UnmanagedType.Interface)] Components3.Line pLine);
        
        /// <summary>
        /// Takes no arguments and returns nothing, so the only way failure shows is an exception
        /// raised from a failing HRESULT.
        /// </summary>
        [System.Runtime.InteropServices.DispIdAttribute(15)]
        [System.Runtime.CompilerServices.MethodImplAttribute(System.Runtime.CompilerServices.MethodImplOptions.InternalCall)]
        public virtual extern void RemoveAllItems();
        
        /// <summary>
        /// hDC is a device-context handle typed as uint through the ULONG_PTR alias. pWindowRect is
        /// passed by ref, so the native side receives a pointer to a tagRECT, and [In] marks it as
        /// input-only for marshaling.
        /// </summary>
        [System.Runtime.InteropServices.DispIdAttribute(16)]
        [System.Runtime.CompilerServices.MethodImplAttribute(System.Runtime.CompilerServices.MethodImplOptions.InternalCall)]
        public virtual extern void DrawOnDc([System.Runtime.InteropServices.InAttribute()] [System.Runtime.InteropServices.ComAliasNameAttribute("Components3.ULONG_PTR")] uint hDC, [System.Runtime.InteropServices.InAttribute()] ref Components3.tagRECT pWindowRect);
        
        /// <summary>
        /// ColorMap goes across as an interface pointer, while minVal and maxVal are plain doubles.
        /// Nothing in this declaration checks that minVal is below maxVal, so any such rule lies in
        /// the component.
        /// </summary>
        [System.Runtime.InteropServices.DispIdAttribute(17)]
        [System.Runtime.CompilerServices.MethodImplAttribute(System.Runtime.CompilerServices.MethodImplOptions.InternalCall)]
        public virtual extern void AddItemColorMap([System.Runtime.InteropServices.InAttribute()] [System.Runtime.InteropServices.MarshalAsAttribute(System.Runtime.InteropServices.UnmanagedType.BStr)] string szText, [System.Runtime.InteropServices.InAttribute()] [System.Runtime.InteropServices.MarshalAsAttribute(System.Runtime.InteropServices.UnmanagedType.Interface)] Components3.ColorMap ColorMap, [System.Runtime.InteropServices.InAttribute()] double minVal, [System.Runtime.InteropServices.InAttribute()] double maxVal);
        /// <summary>
        /// Declared extern like the methods, so its add and remove accessors have no managed body.
        /// COM interop supplies them and ties subscribed handlers to the IGraphicsLegendEvents
        /// source named on the class.
        /// </summary>
        public virtual extern event Components3.IGraphicsLegendEvents_OnLegendEventEventHandler OnLegendEvent;
    }
    
    /// <summary>
    /// Creatable the same way as the legend class, through ComImport, its Guid and
    /// ClassInterfaceType.None, but it names no event source, so it exposes no events.
    /// </summary>
    [System.Runtime.InteropServices.ComImportAttribute()]
    [System.Runtime.InteropServices.ClassInterfaceAttribute(((short)(0)))]
    [System.Runtime.InteropServices.GuidAttribute("5BC3F49E-C38E-4303-9CB5-C0D31D5E2822")]
    public class GraphicsViewClass : IGraphicsView, GraphicsView {
        
        /// <summary>
        /// Takes the four bounds as separate doubles in the order X-min, X-max, Y-min, Y-max.
        /// GetLimits returns them in the same order, so keep the arguments aligned between the two
        /// calls.
        /// </summary>
        [System.Runtime.InteropServices.DispIdAttribute(21)]
        [System.Runtime.CompilerServices.MethodImplAttribute(System.Runtime.CompilerServices.MethodImplOptions.InternalCall)]
        public virtual extern void SetLimits([System.Runtime.InteropServices.InAttribute()] double XMin, [System.Runtime.InteropServices.InAttribute()] double XMax, [System.Runtime.InteropServices.InAttribute()] double YMin, [System.Runtime.InteropServices.InAttribute()] double YMax);
        
        /// <summary>
        /// The four out parameters receive the bounds in the same order that SetLimits takes them.
        /// A failing HRESULT throws instead of returning.
        /// </summary>
        [System.Runtime.InteropServices.DispIdAttribute(22)]
        [System.Runtime.CompilerServices.MethodImplAttribute(System.Runtime.CompilerServices.MethodImplOptions.InternalCall)]
        public virtual extern void GetLimits(out double XMin, out double XMax, out double YMin, out double YMax);
        
        /// <summary>
        /// Maps integer screen coordinates to logical doubles. The bool comes back as the method's
        /// return value, separate from the HRESULT, which instead turns into an exception on
        /// failure.
        /// </summary>
        [System.Runtime.InteropServices.DispIdAttribute(31)]
        [System.Runtime.CompilerServices.MethodImplAttribute(System.Runtime.CompilerServices.MethodImplOptions.InternalCall)]
        public virtual extern bool ScreenToLogical([System.Runtime.InteropServices.InAttribute()] int lx, [System.Runtime.InteropServices.InAttribute()] int ly, out double px, out double py);
        
        /// <summary>
        /// Works in the opposite direction to ScreenToLogical: doubles go in and ints come out. A
        /// round trip can therefore drop the fractional part of a logical position. For example, a
        /// logical point that maps to pixel 10.6 must come back as a whole int.
        /// </summary>
        [System.Runtime.InteropServices.DispIdAttribute(32)]
        [System.Runtime.CompilerServices.MethodImplAttribute(System.Runtime.CompilerServices.MethodImplOptions.InternalCall)]
        public virtual extern bool LogicalToScreen([System.Runtime.InteropServices.InAttribute()] double x, [System.Runtime.InteropServices.InAttribute()] double y, out int px, out int py);
    }
    
    /// <summary>
    /// TypeLibType 4160 combines FDual (64) and FDispatchable (4096). The interface is dual, so
    /// early-bound calls use vtable slots in declaration order while late-bound clients use the
    /// DispIds. Every interface below carries the same flags, except IAxisEvents.
    /// </summary>
    [System.Runtime.InteropServices.ComImportAttribute()]
    [System.Runtime.InteropServices.GuidAttribute("980FD828-2F7A-4550-8F90-6D2BDBEBF2A4")]
    [System.Runtime.InteropServices.TypeLibTypeAttribute(((short)(4160)))]
    public interface IAbortHandler {
        
        /// <summary>
        /// dwMilliseconds is unsigned, so a negative wait cannot be expressed. The bool is the
        /// method's return value.
        /// </summary>
        [System.Runtime.InteropServices.DispIdAttribute(101)]
        [System.Runtime.CompilerServices.MethodImplAttribute(System.Runtime.CompilerServices.MethodImplOptions.InternalCall)]
        bool CheckAbort([System.Runtime.InteropServices.InAttribute()] uint dwMilliseconds);
    }
    
    /// <summary>
    /// The read methods take a maxSize cap and a timeout, and the timeout widths differ. Every
    /// method except ReadByte takes a ushort timeout, which caps it at 65535 ms, while ReadByte
    /// takes a uint.
    /// </summary>
    [System.Runtime.InteropServices.ComImportAttribute()]
    [System.Runtime.InteropServices.GuidAttribute("55789001-B758-4AE7-BDBA-64B8696C2191")]
    [System.Runtime.InteropServices.TypeLibTypeAttribute(((short)(4160)))]
    public interface IAsciiCommunicator {
        
        /// <summary>
        /// stopString and the result both cross as BSTRs. Because timeoutMs is a ushort, a
        /// 70-second wait does not fit: 70000 is above 65535, so the caller has to clamp the value
        /// before casting it.
        /// </summary>
        [System.Runtime.InteropServices.DispIdAttribute(2)]
        [System.Runtime.CompilerServices.MethodImplAttribute(System.Runtime.CompilerServices.MethodImplOptions.InternalCall)]
        [return: System.Runtime.InteropServices.MarshalAsAttribute(System.Runtime.InteropServices.UnmanagedType.BStr)]
        string ReadStringUntil([System.Runtime.InteropServices.InAttribute()] uint maxSize, [System.Runtime.InteropServices.InAttribute()] [System.Runtime.InteropServices.MarshalAsAttribute(System.Runtime.InteropServices.UnmanagedType.BStr)] string stopString, [System.Runtime.InteropServices.InAttribute()] ushort timeoutMs);
        
        /// <summary>
        /// Unlike the Read methods, this returns only a bool and not the text it received.
        /// </summary>
        [System.Runtime.InteropServices.DispIdAttribute(3)]
        [System.Runtime.CompilerServices.MethodImplAttribute(System.Runtime.CompilerServices.MethodImplOptions.InternalCall)]
        bool WaitForString([System.Runtime.InteropServices.InAttribute()] [System.Runtime.InteropServices.MarshalAsAttribute(System.Runtime.InteropServices.UnmanagedType.BStr)] string waitString, [System.Runtime.InteropServices.InAttribute()] ushort timeoutMs);
        
        /// <summary>
        /// ReadString, ReadLine and ReadLineCrLf share the (maxSize, timeoutMs) shape and differ
        /// only in name and in DispIds 4, 5 and 6. Because the interface is dual, reordering them
        /// would send calls to the wrong native slot.
        /// </summary>
        [System.Runtime.InteropServices.DispIdAttribute(4)]
        [System.Runtime.CompilerServices.MethodImplAttribute(System.Runtime.CompilerServices.MethodImplOptions.InternalCall)]
        [return: System.Runtime.InteropServices.MarshalAsAttribute(System.Runtime.InteropServices.UnmanagedType.BStr)]
        string ReadString([System.Runtime.InteropServices.InAttribute()] uint maxSize, [System.Runtime.InteropServices.InAttribute()] ushort timeoutMs);
        
        [System.Runtime.InteropServices.DispIdAttribute(5)]
        [System.Runtime.CompilerServices.MethodImplAttribute(System.Runtime.CompilerServices.MethodImplOptions.InternalCall)]
        [return: System.Runtime.InteropServices.MarshalAsAttribute(System.Runtime.InteropServices.UnmanagedType.BStr)]
        string ReadLine([System.Runtime.InteropServices.InAttribute()] uint maxSize, [System.Runtime.InteropServices.InAttribute()] ushort timeoutMs);
        
        [System.Runtime.InteropServices.DispIdAttribute(6)]
        [System.Runtime.CompilerServices.MethodImplAttribute(System.Runtime.CompilerServices.MethodImplOptions.InternalCall)]
        [return: System.Runtime.InteropServices.MarshalAsAttribute(System.Runtime.InteropServices.UnmanagedType.BStr)]
        string ReadLineCrLf([System.Runtime.InteropServices.InAttribute()] uint maxSize, [System.Runtime.InteropServices.InAttribute()] ushort timeoutMs);
        
        /// <summary>
        /// WriteLine and WriteString each take one BSTR and return a bool. They differ only by name
        /// and by DispId 11 versus 12.
        /// </summary>
        [System.Runtime.InteropServices.DispIdAttribute(11)]
        [System.Runtime.CompilerServices.MethodImplAttribute(System.Runtime.CompilerServices.MethodImplOptions.InternalCall)]
        bool WriteLine([System.Runtime.InteropServices.InAttribute()] [System.Runtime.InteropServices.MarshalAsAttribute(System.Runtime.InteropServices.UnmanagedType.BStr)] string sLine);
        
        [System.Runtime.InteropServices.DispIdAttribute(12)]
        [System.Runtime.CompilerServices.MethodImplAttribute(System.Runtime.CompilerServices.MethodImplOptions.InternalCall)]
        bool WriteString([System.Runtime.InteropServices.InAttribute()] [System.Runtime.InteropServices.MarshalAsAttribute(System.Runtime.InteropServices.UnmanagedType.BStr)] string sText);
        
        /// <summary>
        /// Returns int rather than byte, which leaves room for values outside 0 to 255. Casting the
        /// result straight to byte would throw away the upper bits.
        /// </summary>
        [System.Runtime.InteropServices.DispIdAttribute(13)]
        [System.Runtime.CompilerServices.MethodImplAttribute(System.Runtime.CompilerServices.MethodImplOptions.InternalCall)]
        int ReadByte([System.Runtime.InteropServices.InAttribute()] uint timeoutMs);
    }
    
    /// <summary>
    /// Declares three dual-interface members at DispIds 21 to 23. Their vtable order must stay
    /// Redraw, Render, SetParams.
    /// </summary>
    [System.Runtime.InteropServices.ComImportAttribute()]
    [System.Runtime.InteropServices.TypeLibTypeAttribute(((short)(4160)))]
    [System.Runtime.InteropServices.GuidAttribute("B3417373-1167-45A9-96DF-9809DF388953")]
    public interface IAxis {
        
        /// <summary>
        /// Redraw and Render take no arguments and return nothing, so a failing HRESULT, surfacing
        /// as an exception, is the only failure signal.
        /// </summary>
        [System.Runtime.InteropServices.DispIdAttribute(21)]
        [System.Runtime.CompilerServices.MethodImplAttribute(System.Runtime.CompilerServices.MethodImplOptions.InternalCall)]
        void Redraw();
        
        [System.Runtime.InteropServices.DispIdAttribute(22)]
        [System.Runtime.CompilerServices.MethodImplAttribute(System.Runtime.CompilerServices.MethodImplOptions.InternalCall)]
        void Render();
        
        /// <summary>
        /// The three values arrive as plain doubles. Nothing in the declaration rejects a zero step
        /// or an end value below the start, so any such check belongs to the component.
        /// </summary>
        [System.Runtime.InteropServices.DispIdAttribute(23)]
        [System.Runtime.CompilerServices.MethodImplAttribute(System.Runtime.CompilerServices.MethodImplOptions.InternalCall)]
        void SetParams([System.Runtime.InteropServices.InAttribute()] double dStartValue, [System.Runtime.InteropServices.InAttribute()] double dEndValue, [System.Runtime.InteropServices.InAttribute()] double dStep);
    }
    
    /// <summary>
    /// Handler shape for IAxisEvents.OnMouseEvent, with the same parameters in the same order.
    /// ComVisible(false) keeps the delegate type hidden from COM clients.
    /// </summary>
    [System.Runtime.InteropServices.ComVisibleAttribute(false)]
    public delegate void IAxisEvents_OnMouseEventEventHandler([System.Runtime.InteropServices.InAttribute()] Components3.eMouseEvent nEvent, [System.Runtime.InteropServices.InAttribute()] int nButton, [System.Runtime.InteropServices.InAttribute()] int screenX, [System.Runtime.InteropServices.InAttribute()] int screenY);
    
    /// <summary>
    /// Matches IAxisEvents.OnViewChanged, which has no arguments.
    /// </summary>
    [System.Runtime.InteropServices.ComVisibleAttribute(false)]
    public delegate void IAxisEvents_OnViewChangedEventHandler();
    
    /// <summary>
    /// Matches IAxisEvents.OnLoadCustomLabels. pAxis crosses as an IDispatch pointer and reaches
    /// the handler as object, so the handler must cast it before using any axis interface.
    /// </summary>
    [System.Runtime.InteropServices.ComVisibleAttribute(false)]
    public delegate void IAxisEvents_OnLoadCustomLabelsEventHandler([System.Runtime.InteropServices.InAttribute()] [System.Runtime.InteropServices.MarshalAsAttribute(System.Runtime.InteropServices.UnmanagedType.IDispatch)] object pAxis, [System.Runtime.InteropServices.InAttribute()] double nStart, [System.Runtime.InteropServices.InAttribute()] double nStep, [System.Runtime.InteropServices.InAttribute()] double nEndValue);
    
    /// <summary>
    /// InterfaceType 2 is InterfaceIsIDispatch, and TypeLibType 4096 is FDispatchable. Calls on
    /// this interface go through IDispatch::Invoke and are matched by DispIds 1, 2 and 3 rather
    /// than by declaration order, so those IDs must stay unique.
    /// </summary>
    [System.Runtime.InteropServices.ComImportAttribute()]
    [System.Runtime.InteropServices.GuidAttribute("03204F1D-A4EF-451A-8C16-69C7B82B67F8")]
    [System.Runtime.InteropServices.TypeLibTypeAttribute(((short)(4096)))]
    [System.Runtime.InteropServices.InterfaceTypeAttribute(((short)(2)))]
    public interface IAxisEvents {
        
        /// <summary>
        /// nButton is a plain int that arrives alongside the eMouseEvent kind. screenX and screenY
        /// are ints, the same type that GraphicsViewClass.ScreenToLogical accepts.
        /// </summary>
        [System.Runtime.InteropServices.DispIdAttribute(1)]
        [System.Runtime.CompilerServices.MethodImplAttribute(System.Runtime.CompilerServices.MethodImplOptions.PreserveSig | System.Runtime.CompilerServices.MethodImplOptions.InternalCall)]
        void OnMouseEvent([System.Runtime.InteropServices.InAttribute()] Components3.eMouseEvent nEvent, [System.Runtime.InteropServices.InAttribute()] int nButton, [System.Runtime.InteropServices.InAttribute()] int screenX, [System.Runtime.InteropServices.InAttribute()] int screenY);
        
        /// <summary>
        /// Carries no arguments, so a handler must read any state it needs from objects it already
        /// holds.
        /// </summary>
        [System.Runtime.InteropServices.DispIdAttribute(2)]
        [System.Runtime.CompilerServices.MethodImplAttribute(System.Runtime.CompilerServices.MethodImplOptions.PreserveSig | System.Runtime.CompilerServices.MethodImplOptions.InternalCall)]
        void OnViewChanged();
        
        /// <summary>
        /// nStart, nStep and nEndValue are doubles, so fractional steps such as 0.5 arrive intact.
        /// pAxis is marshaled as IDispatch, the same as in the matching delegate.
        /// </summary>
        [System.Runtime.InteropServices.DispIdAttribute(3)]
        [System.Runtime.CompilerServices.MethodImplAttribute(System.Runtime.CompilerServices.MethodImplOptions.PreserveSig | System.Runtime.CompilerServices.MethodImplOptions.InternalCall)]
        void OnLoadCustomLabels([System.Runtime.InteropServices.InAttribute()] [System.Runtime.InteropServices.MarshalAsAttribute(System.Runtime.InteropServices.UnmanagedType.IDispatch)] object pAxis, [System.Runtime.InteropServices.InAttribute()] double nStart, [System.Runtime.InteropServices.InAttribute()] double nStep, [System.Runtime.InteropServices.InAttribute()] double nEndValue);
    }
    
    /// <summary>
    /// Every member reports its result as a bool except ReadByteArray and ReadByte. Buffers come in
    /// two forms: a byte reference with an explicit nSize, and an array wrapped in a VARIANT.
    /// </summary>
    [System.Runtime.InteropServices.ComImportAttribute()]
    [System.Runtime.InteropServices.GuidAttribute("27410666-A12B-420E-AE04-6D47E4D37AF1")]
    [System.Runtime.InteropServices.TypeLibTypeAttribute(((short)(4160)))]
    public interface IBaseStream {
        
        /// <summary>
        /// buf is an out reference to a byte. nSize goes in as an unsigned count, and pRead comes
        /// back as an unsigned count next to the bool result.
        /// </summary>
        [System.Runtime.InteropServices.DispIdAttribute(101)]
        [System.Runtime.CompilerServices.MethodImplAttribute(System.Runtime.CompilerServices.MethodImplOptions.InternalCall)]
        bool ReadBuffer(out byte buf, [System.Runtime.InteropServices.InAttribute()] uint nSize, out uint pRead);
        
        /// <summary>
        /// buf is passed by ref and marked [In], so the callee gets a pointer to the caller's byte
        /// and nSize as the count to write.
        /// </summary>
        [System.Runtime.InteropServices.DispIdAttribute(102)]
        [System.Runtime.CompilerServices.MethodImplAttribute(System.Runtime.CompilerServices.MethodImplOptions.InternalCall)]
        bool WriteBuffer([System.Runtime.InteropServices.InAttribute()] ref byte buf, [System.Runtime.InteropServices.InAttribute()] uint nSize);
        
        /// <summary>
        /// UnmanagedType.Struct on an object return means a VARIANT is converted into a managed
        /// object. The caller receives object and must cast it, and with no bool result the only
        /// failure signal is an exception.
        /// </summary>
        [System.Runtime.InteropServices.DispIdAttribute(103)]
        [System.Runtime.CompilerServices.MethodImplAttribute(System.Runtime.CompilerServices.MethodImplOptions.InternalCall)]
        [return: System.Runtime.InteropServices.MarshalAsAttribute(System.Runtime.InteropServices.UnmanagedType.Struct)]
        object ReadByteArray([System.Runtime.InteropServices.InAttribute()] uint nSize);
        
        /// <summary>
        /// byteArray is wrapped in a VARIANT by the runtime's standard conversion. For example, a
        /// managed byte[] becomes a SAFEARRAY of VT_UI1.
        /// </summary>
        [System.Runtime.InteropServices.DispIdAttribute(104)]
        [System.Runtime.CompilerServices.MethodImplAttribute(System.Runtime.CompilerServices.MethodImplOptions.InternalCall)]
        bool WriteByteArray([System.Runtime.InteropServices.InAttribute()] [System.Runtime.InteropServices.MarshalAsAttribute(System.Runtime.InteropServices.UnmanagedType.Struct)] object byteArray);
        
        /// <summary>
        /// Returns int, like IAsciiCommunicator.ReadByte, but takes no timeout.
        /// </summary>
        [System.Runtime.InteropServices.DispIdAttribute(105)]
        [System.Runtime.CompilerServices.MethodImplAttribute(System.Runtime.CompilerServices.MethodImplOptions.InternalCall)]
        int ReadByte();
        
        /// <summary>
        /// Takes a real byte, so the compiler limits the value to 0 to 255, unlike the int that
        /// ReadByte returns.
        /// </summary>
        [System.Runtime.InteropServices.DispIdAttribute(106)]
        [System.Runtime.CompilerServices.MethodImplAttribute(System.Runtime.CompilerServices.MethodImplOptions.InternalCall)]
        bool WriteByte([System.Runtime.InteropServices.InAttribute()] byte val);
    }
    
    /// <summary>
    /// The members, in DispId order, are Init (1), Start (13), ReadSample (20) and Stop (23).
    /// Nothing here enforces calling Init before Start or Start before ReadSample, so any required
    /// order is kept by the component.
    /// </summary>
    [System.Runtime.InteropServices.ComImportAttribute()]
    [System.Runtime.InteropServices.GuidAttribute("1C56F466-31A2-4333-946D-8EA264BEA60F")]
    [System.Runtime.InteropServices.TypeLibTypeAttribute(((short)(4160)))]
    public interface IBeamCheck {
        
        /// <summary>
        /// pycp is a YcpMaster passed as an interface pointer.
        /// </summary>
        [System.Runtime.InteropServices.DispIdAttribute(1)]
        [System.Runtime.CompilerServices.MethodImplAttribute(System.Runtime.CompilerServices.MethodImplOptions.InternalCall)]
        void Init([System.Runtime.InteropServices.InAttribute()] [System.Runtime.InteropServices.MarshalAsAttribute(System.Runtime.InteropServices.UnmanagedType.Interface)] YcpMaster pycp);
        
        [System.Runtime.InteropServices.DispIdAttribute(13)]
        [System.Runtime.CompilerServices.MethodImplAttribute(System.Runtime.CompilerServices.MethodImplOptions.InternalCall)]
        bool Start();
        
        /// <summary>
        /// Returns a PeldetroFixedValue interface pointer. With no bool result, a failing read
        /// shows up only as an exception.
        /// </summary>
        [System.Runtime.InteropServices.DispIdAttribute(20)]
        [System.Runtime.CompilerServices.MethodImplAttribute(System.Runtime.CompilerServices.MethodImplOptions.InternalCall)]
        [return: System.Runtime.InteropServices.MarshalAsAttribute(System.Runtime.InteropServices.UnmanagedType.Interface)]
        PeldetroFixedValue ReadSample();
        
        [System.Runtime.InteropServices.DispIdAttribute(23)]
        [System.Runtime.CompilerServices.MethodImplAttribute(System.Runtime.CompilerServices.MethodImplOptions.InternalCall)]
        bool Stop();
    }
    
    /// <summary>
    /// Each WriteX returns a bool and each ReadX returns its value directly, paired by C# type
    /// width. Char and Byte are 1 byte; Short and Word are 2; Long, Dword and Float are 4; Int64,
    /// Qword and Double are 8.
    /// </summary>
    [System.Runtime.InteropServices.ComImportAttribute()]
    [System.Runtime.InteropServices.GuidAttribute("69DA2F26-54D3-4DDD-BDBD-6A0004DC4469")]
    [System.Runtime.InteropServices.TypeLibTypeAttribute(((short)(4160)))]
    [System.Runtime.InteropServices.ComConversionLossAttribute()]
    public interface IBinaryBuffer {
        
        [System.Runtime.InteropServices.DispIdAttribute(9)]
        [System.Runtime.CompilerServices.MethodImplAttribute(System.Runtime.CompilerServices.MethodImplOptions.InternalCall)]
        void Reset();
        
        /// <summary>
        /// WriteChar/ReadChar use sbyte and WriteByte/ReadByte use byte. A value of 200 therefore
        /// fits WriteByte but not WriteChar, whose range is -128 to 127.
        /// </summary>
        [System.Runtime.InteropServices.DispIdAttribute(10)]
        [System.Runtime.CompilerServices.MethodImplAttribute(System.Runtime.CompilerServices.MethodImplOptions.InternalCall)]
        bool WriteChar([System.Runtime.InteropServices.InAttribute()] sbyte val);
        
        [System.Runtime.InteropServices.DispIdAttribute(11)]
        [System.Runtime.CompilerServices.MethodImplAttribute(System.Runtime.CompilerServices.MethodImplOptions.InternalCall)]
        bool WriteByte([System.Runtime.InteropServices.InAttribute()] byte val);
        
        [System.Runtime.InteropServices.DispIdAttribute(12)]
        [System.Runtime.CompilerServices.MethodImplAttribute(System.Runtime.CompilerServices.MethodImplOptions.InternalCall)]
        bool WriteShort([System.Runtime.InteropServices.InAttribute()] short val);
        
        [System.Runtime.InteropServices.DispIdAttribute(13)]
        [System.Runtime.CompilerServices.MethodImplAttribute(System.Runtime.CompilerServices.MethodImplOptions.InternalCall)]
        bool WriteWord([System.Runtime.InteropServices.InAttribute()] ushort val);
        
        /// <summary>
        /// WriteLong takes a 32-bit int with range -2147483648 to 2147483647. A C# long must go
        /// through WriteInt64.
        /// </summary>
        [System.Runtime.InteropServices.DispIdAttribute(14)]
        [System.Runtime.CompilerServices.MethodImplAttribute(System.Runtime.CompilerServices.MethodImplOptions.InternalCall)]
        bool WriteLong([System.Runtime.InteropServices.InAttribute()] int val);
        
        [System.Runtime.InteropServices.DispIdAttribute(15)]
        [System.Runtime.CompilerServices.MethodImplAttribute(System.Runtime.CompilerServices.MethodImplOptions.InternalCall)]
        bool WriteDword([System.Runtime.InteropServices.InAttribute()] uint val);
        
        [System.Runtime.InteropServices.DispIdAttribute(16)]
        [System.Runtime.CompilerServices.MethodImplAttribute(System.Runtime.CompilerServices.MethodImplOptions.InternalCall)]
        bool WriteInt64([System.Runtime.InteropServices.InAttribute()] long val);
        
        [System.Runtime.InteropServices.DispIdAttribute(17)]
        [System.Runtime.CompilerServices.MethodImplAttribute(System.Runtime.CompilerServices.MethodImplOptions.InternalCall)]
        bool WriteQword([System.Runtime.InteropServices.InAttribute()] ulong val);
        
        [System.Runtime.InteropServices.DispIdAttribute(18)]
        [System.Runtime.CompilerServices.MethodImplAttribute(System.Runtime.CompilerServices.MethodImplOptions.InternalCall)]
        bool WriteFloat([System.Runtime.InteropServices.InAttribute()] float val);
        
        [System.Runtime.InteropServices.DispIdAttribute(19)]
        [System.Runtime.CompilerServices.MethodImplAttribute(System.Runtime.CompilerServices.MethodImplOptions.InternalCall)]
        bool WriteDouble([System.Runtime.InteropServices.InAttribute()] double val);
        
        /// <summary>
        /// len is a ushort, so the fixed length is at most 65535. The declaration does not say how
        /// a string longer or shorter than len is handled.
        /// </summary>
        [System.Runtime.InteropServices.DispIdAttribute(20)]
        [System.Runtime.CompilerServices.MethodImplAttribute(System.Runtime.CompilerServices.MethodImplOptions.InternalCall)]
        bool WriteFixedString([System.Runtime.InteropServices.InAttribute()] [System.Runtime.InteropServices.MarshalAsAttribute(System.Runtime.InteropServices.UnmanagedType.BStr)] string val, [System.Runtime.InteropServices.InAttribute()] ushort len);
        
        /// <summary>
        /// Unlike the other writes, this returns void and reports its outcome through ref bool
        /// pbResult. C# requires that bool to be assigned before the call, and the outcome is read
        /// from it afterwards. The source is another BinaryBuffer passed as an interface pointer,
        /// with len as the count.
        /// </summary>
        [System.Runtime.InteropServices.DispIdAttribute(22)]
        [System.Runtime.CompilerServices.MethodImplAttribute(System.Runtime.CompilerServices.MethodImplOptions.InternalCall)]
        void WriteBuffer([System.Runtime.InteropServices.InAttribute()] [System.Runtime.InteropServices.MarshalAsAttribute(System.Runtime.InteropServices.UnmanagedType.Interface)] Components3.BinaryBuffer pBuffer, [System.Runtime.InteropServices.InAttribute()] uint len, [System.Runtime.InteropServices.InAttribute()] ref bool pbResult);
        
        [System.Runtime.InteropServices.DispIdAttribute(30)]
        [System.Runtime.CompilerServices.MethodImplAttribute(System.Runtime.CompilerServices.MethodImplOptions.InternalCall)]
        sbyte ReadChar();
        
        [System.Runtime.InteropServices.DispIdAttribute(31)]
        [System.Runtime.CompilerServices.MethodImplAttribute(System.Runtime.CompilerServices.MethodImplOptions.InternalCall)]
        byte ReadByte();
        
        [System.Runtime.InteropServices.DispIdAttribute(32)]
        [System.Runtime.CompilerServices.MethodImplAttribute(System.Runtime.CompilerServices.MethodImplOptions.InternalCall)]
        short ReadShort();
        
        [System.Runtime.InteropServices.DispIdAttribute(33)]
        [System.Runtime.CompilerServices.MethodImplAttribute(System.Runtime.CompilerServices.MethodImplOptions.InternalCall)]
        ushort ReadWord();
        
        /// <summary>
        /// Returns a 32-bit int, matching the width of WriteLong.
        /// </summary>
        [System.Runtime.InteropServices.DispIdAttribute(34)]
        [System.Runtime.CompilerServices.MethodImplAttribute(System.Runtime.CompilerServices.MethodImplOptions.InternalCall)]
        int ReadLong();
        
        [System.Runtime.InteropServices.DispIdAttribute(35)]
        [System.Runtime.CompilerServices.MethodImplAttribute(System.Runtime.CompilerServices.MethodImplOptions.InternalCall)]
        uint ReadDword();
        
        [System.Runtime.InteropServices.DispIdAttribute(36)]
        [System.Runtime.CompilerServices.MethodImplAttribute(System.Runtime.CompilerServices.MethodImplOptions.InternalCall)]
        long ReadInt64();
        
        [System.Runtime.InteropServices.DispIdAttribute(37)]
        [System.Runtime.CompilerServices.MethodImplAttribute(System.Runtime.CompilerServices.MethodImplOptions.InternalCall)]
        ulong ReadQword();
        
        [System.Runtime.InteropServices.DispIdAttribute(38)]
        [System.Runtime.CompilerServices.MethodImplAttribute(System.Runtime.CompilerServices.MethodImplOptions.InternalCall)]
        float ReadFloat();
        
        [System.Runtime.InteropServices.DispIdAttribute(39)]
        [System.Runtime.CompilerServices.MethodImplAttribute(System.Runtime.CompilerServices.MethodImplOptions.InternalCall)]
        double ReadDouble();
        
        /// <summary>
        /// Counterpart of WriteFixedString, taking the same ushort length type.
        /// </summary>
        [System.Runtime.InteropServices.DispIdAttribute(40)]
        [System.Runtime.CompilerServices.MethodImplAttribute(System.Runtime.CompilerServices.MethodImplOptions.InternalCall)]
        [return: System.Runtime.InteropServices.MarshalAsAttribute(System.Runtime.InteropServices.UnmanagedType.BStr)]
        string ReadFixedString([System.Runtime.InteropServices.InAttribute()] ushort len);
        
        /// <summary>
        /// Returns a BinaryBuffer interface pointer rather than raw bytes. It pairs with
        /// WriteBuffer, which takes a BinaryBuffer as its source.
        /// </summary>
        [System.Runtime.InteropServices.DispIdAttribute(42)]
        [System.Runtime.CompilerServices.MethodImplAttribute(System.Runtime.CompilerServices.MethodImplOptions.InternalCall)]
        [return: System.Runtime.InteropServices.MarshalAsAttribute(System.Runtime.InteropServices.UnmanagedType.Interface)]
        Components3.BinaryBuffer ReadBuffer([System.Runtime.InteropServices.InAttribute()] uint len);
        
        /// <summary>
        /// Takes only the string, with no length argument, unlike WriteFixedString. ReadLpString
        /// likewise takes no length.
        /// </summary>
        [System.Runtime.InteropServices.DispIdAttribute(50)]
        [System.Runtime.CompilerServices.MethodImplAttribute(System.Runtime.CompilerServices.MethodImplOptions.InternalCall)]
        bool WriteLpString([System.Runtime.InteropServices.InAttribute()] [System.Runtime.InteropServices.MarshalAsAttribute(System.Runtime.InteropServices.UnmanagedType.BStr)] string val);
        
        [System.Runtime.InteropServices.DispIdAttribute(51)]
        [System.Runtime.CompilerServices.MethodImplAttribute(System.Runtime.CompilerServices.MethodImplOptions.InternalCall)]
        [return: System.Runtime.InteropServices.MarshalAsAttribute(System.Runtime.InteropServices.UnmanagedType.BStr)]
        string ReadLpString();
    }
    
    /// <summary>
    /// StartSingleScan (21) returns a bool, GetScanData (22) returns a ConnectionScanData, and
    /// AbortScan (23) returns nothing. Nothing here ties GetScanData to a finished scan, so the
    /// call order is left to the component.
    /// </summary>
    [System.Runtime.InteropServices.ComImportAttribute()]
    [System.Runtime.InteropServices.TypeLibTypeAttribute(((short)(4160)))]
    [System.Runtime.InteropServices.GuidAttribute("F1C6FF03-2558-4178-BE94-7A4AD93080A6")]
    public interface IBtScanner {
        
        [System.Runtime.InteropServices.DispIdAttribute(21)]
        [System.Runtime.CompilerServices.MethodImplAttribute(System.Runtime.CompilerServices.MethodImplOptions.InternalCall)]
        bool StartSingleScan();
        
        [System.Runtime.InteropServices.DispIdAttribute(22)]
        [System.Runtime.CompilerServices.MethodImplAttribute(System.Runtime.CompilerServices.MethodImplOptions.InternalCall)]
        [return: System.Runtime.InteropServices.MarshalAsAttribute(System.Runtime.InteropServices.UnmanagedType.Interface)]
        Components3.ConnectionScanData GetScanData();
        
        [System.Runtime.InteropServices.DispIdAttribute(23)]
        [System.Runtime.CompilerServices.MethodImplAttribute(System.Runtime.CompilerServices.MethodImplOptions.InternalCall)]
        void AbortScan();
        
        /// <summary>
        /// There are two resolve forms. This one takes a ConnectionInfo interface and returns a
        /// bool; ResolveSerialPortService2 takes a BSTR and returns a ushort.
        /// </summary>
        [System.Runtime.InteropServices.DispIdAttribute(31)]
        [System.Runtime.CompilerServices.MethodImplAttribute(System.Runtime.CompilerServices.MethodImplOptions.InternalCall)]
        bool ResolveSerialPortService([System.Runtime.InteropServices.InAttribute()] [System.Runtime.InteropServices.MarshalAsAttribute(System.Runtime.InteropServices.UnmanagedType.Interface)] Components3.ConnectionInfo pConnectionInfo);
        
        /// <summary>
        /// The ushort result spans 0 to 65535. The declaration sets aside no special value, so the
        /// signature alone cannot tell a failure from a valid result.
        /// </summary>
        [System.Runtime.InteropServices.DispIdAttribute(32)]
        [System.Runtime.CompilerServices.MethodImplAttribute(System.Runtime.CompilerServices.MethodImplOptions.InternalCall)]
        ushort ResolveSerialPortService2([System.Runtime.InteropServices.InAttribute()] [System.Runtime.InteropServices.MarshalAsAttribute(System.Runtime.InteropServices.UnmanagedType.BStr)] string btDeviceAddress);
    }
    
    /// <summary>
    /// Adds the single member Set to what IGraphicsElement declares, at DispId 5.
    /// </summary>
    [System.Runtime.InteropServices.ComImportAttribute()]
    [System.Runtime.InteropServices.TypeLibTypeAttribute(((short)(4160)))]
    [System.Runtime.InteropServices.GuidAttribute("CFE10501-6AC6-4569-BD17-75B74D862EE3")]
    public interface ICircleElement : Components3.IGraphicsElement {
        
        /// <summary>
        /// x, y and Radius are three plain doubles. Nothing in the declaration rejects a zero or
        /// negative Radius.
        /// </summary>
        [System.Runtime.InteropServices.DispIdAttribute(5)]
        [System.Runtime.CompilerServices.MethodImplAttribute(System.Runtime.CompilerServices.MethodImplOptions.InternalCall)]
        void Set([System.Runtime.InteropServices.InAttribute()] double x, [System.Runtime.InteropServices.InAttribute()] double y, [System.Runtime.InteropServices.InAttribute()] double Radius);
    }
}
