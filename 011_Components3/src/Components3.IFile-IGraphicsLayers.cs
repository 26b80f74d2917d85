/*
 * Declares managed views of COM interfaces that native components implement: file I/O on a
 * BinaryBuffer, a firmware loader, a file-system recorder, and a layered graphics container with
 * its elements, layers and event callbacks. None of these types carries managed code. Every member
 * is InternalCall on a ComImport interface, so the runtime routes each call into the native
 * object. The dual interfaces can be called through their vtable, where a method's slot follows
 * its declaration order, or through IDispatch by its DispId. IGraphicsContainer hands out a
 * GraphicsLayers collection, which takes IGraphicsLayer objects by name, and IGraphicsEvents
 * describes the callbacks that report user actions on the container.
 */
namespace Components3
{
    using System;
    using System.Runtime.CompilerServices;
    using System.Runtime.InteropServices;

    /// <summary>
    /// Declaration order sets the vtable slots of this dual interface. Inserting, removing or
    /// reordering members shifts every later slot and sends calls to the wrong native method. The
    /// Guid is the IID the runtime asks the native object for, so it must match the native
    /// interface.
    /// </summary>
    [Guid("EFD1C118-867D-452F-AEE5-FB6E452285EA"), InterfaceType(ComInterfaceType.InterfaceIsDual), TypeLibType(TypeLibTypeFlags.FDual | TypeLibTypeFlags.FDispatchable)]
    [ComImport]
    public interface IFile
    {
        /// <summary>
        /// The signature does not preserve the native HRESULT, so the bool here is the native
        /// out-retval value, and a failing HRESULT surfaces as a COMException rather than as a
        /// false return. Bools on COM interfaces marshal as VARIANT_BOOL by default, so true
        /// travels as -1 and false as 0.
        /// </summary>
        [DispId(1)]
        [MethodImpl(MethodImplOptions.InternalCall)]
        bool Open([In, MarshalAs(UnmanagedType.BStr)] string szPath, [In] bool bForRead);
        [DispId(2)]
        [MethodImpl(MethodImplOptions.InternalCall)]
        void Close();
        /// <summary>
        /// The dispatch numbering jumps from 2 to 5. Late-bound callers find each method by these
        /// numbers, so renumbering breaks those calls even when vtable calls keep working. The
        /// buffer crosses as an interface pointer, and len is an unsigned 32-bit count, so a
        /// negative length cannot be expressed.
        /// </summary>
        [DispId(5)]
        [MethodImpl(MethodImplOptions.InternalCall)]
        uint ReadBuffer([In, MarshalAs(UnmanagedType.Interface)] BinaryBuffer pBuffer, [In] uint len);
        [DispId(6)]
        [MethodImpl(MethodImplOptions.InternalCall)]
        bool WriteBuffer([In, MarshalAs(UnmanagedType.Interface)] BinaryBuffer pBuffer, [In] uint len);
    }

    /// <summary>
    /// DispIds fall in groups of ten (1, 11–13, 21, 24, 31–34, 41–43, 51–53), and the gaps between
    /// them hold no members. Most operations report their outcome as a bool. The three RxMon calls
    /// return a YcpSystemInfo interface instead, and GetDeviceNames returns a VARIANT.
    /// </summary>
    [Guid("919B04DF-FBC9-402A-9BB4-87550C971383"), InterfaceType(ComInterfaceType.InterfaceIsDual), TypeLibType(TypeLibTypeFlags.FDual | TypeLibTypeFlags.FDispatchable)]
    [ComImport]
    public interface IFirmwareLoader
    {
        [DispId(1)]
        [MethodImpl(MethodImplOptions.InternalCall)]
        void Init([In, MarshalAs(UnmanagedType.Interface)] YcpMaster pycp);
        [DispId(11)]
        [MethodImpl(MethodImplOptions.InternalCall)]
        bool ResetTarget();
        [DispId(12)]
        [MethodImpl(MethodImplOptions.InternalCall)]
        bool ChangeDefaultBaud([In] uint newBaud);
        [DispId(13)]
        [MethodImpl(MethodImplOptions.InternalCall)]
        bool EnterLoaderMode();
        [DispId(21)]
        [MethodImpl(MethodImplOptions.InternalCall)]
        bool ReadFirmwareInfo();
        [DispId(24)]
        [MethodImpl(MethodImplOptions.InternalCall)]
        bool SetAutoRun([In] bool newVal);
        [DispId(31)]
        [MethodImpl(MethodImplOptions.InternalCall)]
        bool WriteFirmware([In, MarshalAs(UnmanagedType.BStr)] string szPath);
        [DispId(32)]
        [MethodImpl(MethodImplOptions.InternalCall)]
        bool VerifyFirmware([In, MarshalAs(UnmanagedType.BStr)] string szPath);
        [MethodImpl(MethodImplOptions.InternalCall)]
        [DispId(33)]
        bool RunFirmware();
        [MethodImpl(MethodImplOptions.InternalCall)]
        [DispId(34)]
        bool ReadFirmware([In, MarshalAs(UnmanagedType.BStr)] string szPath);
        /// <summary>
        /// Each RxMon call takes a baud rate as a uint and returns an interface pointer, which the
        /// runtime wraps in a managed YcpSystemInfo object on return.
        /// </summary>
        [DispId(41)]
        [MethodImpl(MethodImplOptions.InternalCall)]
        [return: MarshalAs(UnmanagedType.Interface)]
        YcpSystemInfo RxMonAttention([In] uint baud);
        [MethodImpl(MethodImplOptions.InternalCall)]
        [DispId(42)]
        [return: MarshalAs(UnmanagedType.Interface)]
        YcpSystemInfo RxMonReset([In] uint baud);
        [DispId(43)]
        [MethodImpl(MethodImplOptions.InternalCall)]
        [return: MarshalAs(UnmanagedType.Interface)]
        YcpSystemInfo RxMonForceLoaderMode([In] uint baud);
        /// <summary>
        /// The result is marshaled as a VARIANT and arrives as a plain object, so callers must test
        /// its runtime type before casting it.
        /// </summary>
        [DispId(51)]
        [MethodImpl(MethodImplOptions.InternalCall)]
        [return: MarshalAs(UnmanagedType.Struct)]
        object GetDeviceNames();
        [DispId(52)]
        [MethodImpl(MethodImplOptions.InternalCall)]
        bool WriteFirmware2([In, MarshalAs(UnmanagedType.BStr)] string szPath, [In, MarshalAs(UnmanagedType.BStr)] string sDeviceName);
        [DispId(53)]
        [MethodImpl(MethodImplOptions.InternalCall)]
        bool ProgramDevice([In, MarshalAs(UnmanagedType.BStr)] string sDeviceName);
        /// <summary>
        /// This property is write-only. With no getter, a handler assigned here cannot be read back
        /// through this interface, unlike IFsRecorder's StatusHandler, which declares both
        /// accessors.
        /// </summary>
        IStatusHandler StatusHandler
        {
            [MethodImpl(MethodImplOptions.InternalCall, MethodCodeType = MethodCodeType.Runtime)]
            [param: In, MarshalAs(UnmanagedType.Interface)]
            set;
        }
    }

    /// <summary>
    /// Besides its bool-returning operations, the recorder exposes read-only properties: a folder
    /// name, file and folder counts, per-index file and folder entries, and volume space as 64-bit
    /// unsigned values.
    /// </summary>
    [Guid("C01CD7D6-C77E-4AD6-82CA-AC3430DECD7F"), InterfaceType(ComInterfaceType.InterfaceIsDual), TypeLibType(TypeLibTypeFlags.FDual | TypeLibTypeFlags.FDispatchable)]
    [ComImport]
    public interface IFsRecorder
    {
        /// <summary>
        /// Both accessors carry DispId 2, as a property get and put do under IDispatch, where the
        /// invoke flags tell them apart.
        /// </summary>
        [DispId(2)]
        IStatusHandler StatusHandler { [MethodImpl(MethodImplOptions.InternalCall), DispId(2)] [return: MarshalAs(UnmanagedType.Interface)] get; [DispId(2), MethodImpl(MethodImplOptions.InternalCall)] [param: In, MarshalAs(UnmanagedType.Interface)] set; }
        [DispId(3)]
        [MethodImpl(MethodImplOptions.InternalCall)]
        bool EnumFiles([In, MarshalAs(UnmanagedType.BStr)] string folder);
        [MethodImpl(MethodImplOptions.InternalCall)]
        [DispId(4)]
        bool FormatVolume();
        [MethodImpl(MethodImplOptions.InternalCall)]
        [DispId(5)]
        bool UploadFile([In, MarshalAs(UnmanagedType.BStr)] string szPath);
        [MethodImpl(MethodImplOptions.InternalCall)]
        [DispId(6)]
        bool DownloadFile([In, MarshalAs(UnmanagedType.BStr)] string szName, [In, MarshalAs(UnmanagedType.BStr)] string targetPath, [In] bool resume);
        [DispId(10)]
        string FolderName { [MethodImpl(MethodImplOptions.InternalCall), DispId(10)] [return: MarshalAs(UnmanagedType.BStr)] get; }
        [DispId(11)]
        uint FileCount { [MethodImpl(MethodImplOptions.InternalCall), DispId(11)] get; }
        /// <summary>
        /// IndexerName makes this C# indexer compile to a get_Files accessor, so COM and reflection
        /// see a property named Files while C# callers write recorder[i]. The uint index rules out
        /// negative positions.
        /// </summary>
        [DispId(12), IndexerName("Files")]
        YfsFileInfo this[[In] uint index] { [MethodImpl(MethodImplOptions.InternalCall), DispId(12)] [return: MarshalAs(UnmanagedType.Interface)] get; }
        /// <summary>
        /// FreeSpace and TotalSpace are ulong, so they hold sizes beyond what a uint could, such as
        /// 8,589,934,592 for 8 GiB, against a uint limit of 4,294,967,295.
        /// </summary>
        [DispId(13)]
        ulong FreeSpace { [DispId(13), MethodImpl(MethodImplOptions.InternalCall)] get; }
        [DispId(14)]
        ulong TotalSpace { [MethodImpl(MethodImplOptions.InternalCall), DispId(14)] get; }
        [DispId(15)]
        uint FolderCount { [DispId(15), MethodImpl(MethodImplOptions.InternalCall)] get; }
        /// <summary>
        /// This is written as a plain SpecialName method because C# cannot declare a second named
        /// indexed property. 0x10 is DispId 16, which continues after FolderCount's 15.
        /// </summary>
        [DispId(0x10)]
        [MethodImpl(MethodImplOptions.InternalCall), SpecialName]
        [return: MarshalAs(UnmanagedType.BStr)]
        string get_Folders([In] uint index);
    }

    /// <summary>
    /// The container's methods use DispIds 39–44 and 47–51, written partly in hex: 0x27 is 39 and
    /// 0x2f is 47. Its properties take 1–17. Both ranges are what dispatch callers invoke by, so
    /// none may be renumbered.
    /// </summary>
    [Guid("D8D04C3B-8B4E-4386-8162-E22E37004F4B"), InterfaceType(ComInterfaceType.InterfaceIsDual), TypeLibType(TypeLibTypeFlags.FDual | TypeLibTypeFlags.FDispatchable)]
    [ComImport]
    public interface IGraphicsContainer
    {
        [DispId(0x27), MethodImpl(MethodImplOptions.InternalCall)]
        void Redraw();
        [DispId(40), MethodImpl(MethodImplOptions.InternalCall)]
        void RedrawLayer([In, MarshalAs(UnmanagedType.Struct)] object vIndex);
        [MethodImpl(MethodImplOptions.InternalCall)]
        [DispId(0x29)]
        void RenderArea([In] double XMin, [In] double XMax);
        [DispId(0x2a)]
        [MethodImpl(MethodImplOptions.InternalCall)]
        void Render([In] bool bRegenerate);
        [DispId(0x2b), MethodImpl(MethodImplOptions.InternalCall)]
        void MoveAndRender([In] double xMove, [In] double xExtraUpdateWidth);
        [DispId(0x2c), MethodImpl(MethodImplOptions.InternalCall)]
        void RenderLayerNow([In, MarshalAs(UnmanagedType.Struct)] object vIndex);
        /// <summary>
        /// SetExtents takes the four limits as doubles in the same order that GetExtents returns
        /// them: XMin, XMax, YMin, YMax.
        /// </summary>
        [DispId(0x2f), MethodImpl(MethodImplOptions.InternalCall)]
        void SetExtents([In] double XMin, [In] double XMax, [In] double YMin, [In] double YMax);
        [MethodImpl(MethodImplOptions.InternalCall)]
        [DispId(0x30)]
        void GetExtents(out double XMin, out double XMax, out double YMin, out double YMax);
        /// <summary>
        /// ScreenToLogical maps integer screen coordinates to double logical ones. LogicalToScreen
        /// goes the other way and returns ints, so its results carry no fractional part.
        /// </summary>
        [MethodImpl(MethodImplOptions.InternalCall)]
        [DispId(0x31)]
        void ScreenToLogical([In] int lx, [In] int ly, out double px, out double py);
        [DispId(50), MethodImpl(MethodImplOptions.InternalCall)]
        void LogicalToScreen([In] double x, [In] double y, out int px, out int py);
        [DispId(0x33), MethodImpl(MethodImplOptions.InternalCall)]
        void RedrawTopmostAndLegend();
        /// <summary>
        /// Layers, View, MouseInput, Grid, Legend and RightLegend return interface pointers and
        /// have getters only. Callers work through the returned objects, and this interface offers
        /// no way to replace them.
        /// </summary>
        [DispId(1)]
        GraphicsLayers Layers
        {
            [MethodImpl(MethodImplOptions.InternalCall, MethodCodeType = MethodCodeType.Runtime)]
            [return: MarshalAs(UnmanagedType.Interface)]
            get;
        }
        [DispId(2)]
        GraphicsView View
        {
            [MethodImpl(MethodImplOptions.InternalCall, MethodCodeType = MethodCodeType.Runtime)]
            [return: MarshalAs(UnmanagedType.Interface)]
            get;
        }
        /// <summary>
        /// The window handle is exposed as a read-only 32-bit uint.
        /// </summary>
        [DispId(5)]
        uint hwnd
        {
            [MethodImpl(MethodImplOptions.InternalCall, MethodCodeType = MethodCodeType.Runtime)]
            get;
        }
        [DispId(6)]
        bool AutoZoom
        {
            [MethodImpl(MethodImplOptions.InternalCall, MethodCodeType = MethodCodeType.Runtime)]
            get;
            [MethodImpl(MethodImplOptions.InternalCall, MethodCodeType = MethodCodeType.Runtime)]
            [param: In]
            set;
        }
        [DispId(7)]
        double MinZoomX
        {
            [MethodImpl(MethodImplOptions.InternalCall, MethodCodeType = MethodCodeType.Runtime)]
            get;
            [MethodImpl(MethodImplOptions.InternalCall, MethodCodeType = MethodCodeType.Runtime)]
            [param: In]
            set;
        }
        [DispId(8)]
        double MinZoomY
        {
            [MethodImpl(MethodImplOptions.InternalCall, MethodCodeType = MethodCodeType.Runtime)]
            get;
            [MethodImpl(MethodImplOptions.InternalCall, MethodCodeType = MethodCodeType.Runtime)]
            [param: In]
            set;
        }
        [DispId(9)]
        bool AllowYZoom
        {
            [MethodImpl(MethodImplOptions.InternalCall, MethodCodeType = MethodCodeType.Runtime)]
            get;
            [MethodImpl(MethodImplOptions.InternalCall, MethodCodeType = MethodCodeType.Runtime)]
            [param: In]
            set;
        }
        [DispId(11)]
        MouseInputManager MouseInput
        {
            [MethodImpl(MethodImplOptions.InternalCall, MethodCodeType = MethodCodeType.Runtime)]
            [return: MarshalAs(UnmanagedType.Interface)]
            get;
        }
        [DispId(12)]
        bool ShowScrollBar
        {
            [MethodImpl(MethodImplOptions.InternalCall, MethodCodeType = MethodCodeType.Runtime)]
            get;
            [MethodImpl(MethodImplOptions.InternalCall, MethodCodeType = MethodCodeType.Runtime)]
            [param: In]
            set;
        }
        [DispId(13)]
        uint ScrollBarHeight
        {
            [MethodImpl(MethodImplOptions.InternalCall, MethodCodeType = MethodCodeType.Runtime)]
            get;
        }
        /// <summary>
        /// ComAliasName only records in type information that this uint is an OLE_COLOR. The value
        /// itself crosses as a plain 32-bit number, so converting to and from System.Drawing.Color,
        /// for example with ColorTranslator, is left to the caller.
        /// </summary>
        [DispId(14)]
        uint BackColor
        {
            [MethodImpl(MethodImplOptions.InternalCall, MethodCodeType = MethodCodeType.Runtime)]
            [return: ComAliasName("stdole.OLE_COLOR")]
            get;
            [MethodImpl(MethodImplOptions.InternalCall, MethodCodeType = MethodCodeType.Runtime)]
            [param: In, ComAliasName("stdole.OLE_COLOR")]
            set;
        }
        [DispId(15)]
        GraphicsGrid Grid
        {
            [MethodImpl(MethodImplOptions.InternalCall, MethodCodeType = MethodCodeType.Runtime)]
            [return: MarshalAs(UnmanagedType.Interface)]
            get;
        }
        [DispId(16)]
        GraphicsLegend Legend
        {
            [MethodImpl(MethodImplOptions.InternalCall, MethodCodeType = MethodCodeType.Runtime)]
            [return: MarshalAs(UnmanagedType.Interface)]
            get;
        }
        [DispId(17)]
        GraphicsLegend RightLegend
        {
            [MethodImpl(MethodImplOptions.InternalCall, MethodCodeType = MethodCodeType.Runtime)]
            [return: MarshalAs(UnmanagedType.Interface)]
            get;
        }
    }

    /// <summary>
    /// These members set style and visibility for drawable items. DrawStyle and TextStyle are read
    /// and replaced as whole interface objects, and Visible is a bool. Each pair of accessors
    /// shares one DispId, from 0x65 to 0x67, which is 101 to 103.
    /// </summary>
    [Guid("0204E3C9-3C53-41F5-97C1-9F06C289ED77"), InterfaceType(ComInterfaceType.InterfaceIsDual), TypeLibType(TypeLibTypeFlags.FDual | TypeLibTypeFlags.FDispatchable)]
    [ComImport]
    public interface IGraphicsElement
    {
        [DispId(0x65)]
        DrawStyle DrawStyle { [MethodImpl(MethodImplOptions.InternalCall), DispId(0x65)] [return: MarshalAs(UnmanagedType.Interface)] get; [MethodImpl(MethodImplOptions.InternalCall), DispId(0x65)] [param: In, MarshalAs(UnmanagedType.Interface)] set; }
        [DispId(0x66)]
        TextStyle TextStyle { [MethodImpl(MethodImplOptions.InternalCall), DispId(0x66)] [return: MarshalAs(UnmanagedType.Interface)] get; [param: In, MarshalAs(UnmanagedType.Interface)] [DispId(0x66), MethodImpl(MethodImplOptions.InternalCall)] set; }
        [DispId(0x67)]
        bool Visible { [MethodImpl(MethodImplOptions.InternalCall), DispId(0x67)] get; [param: In] [DispId(0x67), MethodImpl(MethodImplOptions.InternalCall)] set; }
    }

    /// <summary>
    /// This callback interface is IDispatch-only, so its methods are reached solely through Invoke
    /// with DispIds 1, 3, 4 and 11. Declaration order plays no part in reaching them.
    /// </summary>
    [Guid("0D577F84-EDE1-4F28-AE36-CA70E1EA53A8"), InterfaceType(ComInterfaceType.InterfaceIsIDispatch), TypeLibType(TypeLibTypeFlags.FDispatchable)]
    [ComImport]
    public interface IGraphicsEvents
    {
        /// <summary>
        /// PreserveSig takes the managed signature as the native one, so the runtime neither checks
        /// an HRESULT nor turns a failure into an exception for these calls. Each callback passes
        /// the raising GraphicsContainer as sender. OnMouseEvent also passes the event kind, the
        /// button and the screen coordinates as ints.
        /// </summary>
        [DispId(1)]
        [MethodImpl(MethodImplOptions.PreserveSig | MethodImplOptions.InternalCall)]
        void OnMouseEvent([In, MarshalAs(UnmanagedType.Interface)] GraphicsContainer sender, [In] eMouseEvent nEvent, [In] int nButton, [In] int screenX, [In] int screenY);
        [MethodImpl(MethodImplOptions.PreserveSig | MethodImplOptions.InternalCall)]
        [DispId(3)]
        void OnUserZoom([In, MarshalAs(UnmanagedType.Interface)] GraphicsContainer sender);
        [DispId(4)]
        [MethodImpl(MethodImplOptions.PreserveSig | MethodImplOptions.InternalCall)]
        void OnUserScroll([In, MarshalAs(UnmanagedType.Interface)] GraphicsContainer sender);
        [MethodImpl(MethodImplOptions.PreserveSig | MethodImplOptions.InternalCall)]
        [DispId(11)]
        void OnLimitsChanged([In, MarshalAs(UnmanagedType.Interface)] GraphicsContainer sender, [In] bool bXChanged, [In] bool bYChanged);
    }

    /// <summary>
    /// Each of these four delegates has the same parameter list as the like-named IGraphicsEvents
    /// method, argument for argument, so a callback's arguments can be passed straight to a
    /// handler. ComVisible(false) keeps them out of COM type export.
    /// </summary>
    [ComVisible(false)]
    public delegate void IGraphicsEvents_OnLimitsChangedEventHandler([In, MarshalAs(UnmanagedType.Interface)] GraphicsContainer sender, [In] bool bXChanged, [In] bool bYChanged);

    [ComVisible(false)]
    public delegate void IGraphicsEvents_OnMouseEventEventHandler([In, MarshalAs(UnmanagedType.Interface)] GraphicsContainer sender, [In] eMouseEvent nEvent, [In] int nButton, [In] int screenX, [In] int screenY);

    [ComVisible(false)]
    public delegate void IGraphicsEvents_OnUserScrollEventHandler([In, MarshalAs(UnmanagedType.Interface)] GraphicsContainer sender);

    [ComVisible(false)]
    public delegate void IGraphicsEvents_OnUserZoomEventHandler([In, MarshalAs(UnmanagedType.Interface)] GraphicsContainer sender);

    /// <summary>
    /// IGraphicsLayers.Add takes its layer as this interface. Its DispIds, 0x3e8 and 0x44d, are
    /// 1000 and 1101.
    /// </summary>
    [Guid("7C0AA4B6-C21F-4745-9494-DF1EC7C06CED"), InterfaceType(ComInterfaceType.InterfaceIsDual), TypeLibType(TypeLibTypeFlags.FDual | TypeLibTypeFlags.FDispatchable)]
    [ComImport]
    public interface IGraphicsLayer
    {
        [DispId(0x3e8)]
        [MethodImpl(MethodImplOptions.InternalCall)]
        void Redraw([In] ref GraphicsDrawInfo pDrawInfo);
        /// <summary>
        /// The window handle is typed uint but tagged ULONG_PTR in type information. ptClient is a
        /// tagPOINT passed by value. The bool result is the native out-retval value, returned only
        /// when the HRESULT succeeds.
        /// </summary>
        [MethodImpl(MethodImplOptions.InternalCall)]
        [DispId(0x44d)]
        bool OnMouseEvent([In, ComAliasName("Components3.ULONG_PTR")] uint hwndGraphics, [In] eMouseEvent nEvent, [In] int nButton, [In] tagPOINT ptClient);
    }

    /// <summary>
    /// A layer's index can be looked up from its name through get_index, and a layer's name from
    /// its uint index through get_Name. Most other members take the layer as a VARIANT, so a single
    /// method serves whatever index types the native collection accepts.
    /// </summary>
    [Guid("63FBDB0C-E1F4-44D4-AFBD-8783CA1070EC"), InterfaceType(ComInterfaceType.InterfaceIsDual), TypeLibType(TypeLibTypeFlags.FDual | TypeLibTypeFlags.FDispatchable)]
    [ComImport]
    public interface IGraphicsLayers
    {
        /// <summary>
        /// C# cannot declare indexed properties other than this[], so each get_/set_ pair is
        /// written as SpecialName methods. get_LayerVisibility and set_LayerVisibility share DispId
        /// 4, as the pairs on 5 and 6 do, and IDispatch tells get from put by invoke flags.
        /// </summary>
        [MethodImpl(MethodImplOptions.InternalCall), DispId(1), SpecialName]
        int get_index([In, MarshalAs(UnmanagedType.BStr)] string index);
        [MethodImpl(MethodImplOptions.InternalCall), SpecialName, DispId(2)] [return: MarshalAs(UnmanagedType.BStr)]
        string get_Name([In] uint index);
        /// <summary>
        /// The object index is marshaled as a VARIANT whose type follows the boxed value. An int
        /// becomes VT_I4 and a string becomes VT_BSTR.
        /// </summary>
        [SpecialName, MethodImpl(MethodImplOptions.InternalCall), DispId(4)]
        bool get_LayerVisibility([In, MarshalAs(UnmanagedType.Struct)] object index);
        [MethodImpl(MethodImplOptions.InternalCall), DispId(4), SpecialName]
        void set_LayerVisibility([In, MarshalAs(UnmanagedType.Struct)] object index, [In] bool pVal);
        [SpecialName, DispId(5), MethodImpl(MethodImplOptions.InternalCall)]
        bool get_LayerTopmost([In, MarshalAs(UnmanagedType.Struct)] object index);
        [SpecialName, MethodImpl(MethodImplOptions.InternalCall), DispId(5)]
        void set_LayerTopmost([In, MarshalAs(UnmanagedType.Struct)] object index, [In] bool pVal);
        [DispId(6), SpecialName, MethodImpl(MethodImplOptions.InternalCall)]
        bool get_LayerRightYAxis([In, MarshalAs(UnmanagedType.Struct)] object index);
        [SpecialName, DispId(6), MethodImpl(MethodImplOptions.InternalCall)]
        void set_LayerRightYAxis([In, MarshalAs(UnmanagedType.Struct)] object index, [In] bool pVal);
        /// <summary>
        /// Add takes the name and the layer interface in one call, so every layer is named as it
        /// enters the collection, and the call returns a uint.
        /// </summary>
        [MethodImpl(MethodImplOptions.InternalCall), DispId(11)]
        uint Add([In, MarshalAs(UnmanagedType.BStr)] string sName, [In, MarshalAs(UnmanagedType.Interface)] IGraphicsLayer pLayer);
        /// <summary>
        /// Remove reports a bool, while RemoveAll, MoveToTop and MoveToBottom return nothing. Only
        /// Remove gives the caller a result to check.
        /// </summary>
        [MethodImpl(MethodImplOptions.InternalCall), DispId(12)]
        bool Remove([In, MarshalAs(UnmanagedType.Struct)] object vIndex);
        [DispId(13), MethodImpl(MethodImplOptions.InternalCall)]
        void RemoveAll();
        [MethodImpl(MethodImplOptions.InternalCall), DispId(14)]
        void MoveToTop([In, MarshalAs(UnmanagedType.Struct)] object vIndex);
        [DispId(15), MethodImpl(MethodImplOptions.InternalCall)]
        void MoveToBottom([In, MarshalAs(UnmanagedType.Struct)] object vIndex);
    }
}
