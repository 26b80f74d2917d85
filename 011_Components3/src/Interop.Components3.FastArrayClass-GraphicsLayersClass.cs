/*
 * Declares managed wrappers for COM classes from the Components3 type library: a multi-dimensional
 * numeric array, a file, a firmware loader, a graphics container with its layer collection, and
 * one draw-info struct. No member has a managed body; each is an extern InternalCall, so the
 * runtime forwards the call to the COM object through the interface the class implements. Strings
 * travel as BSTR, object parameters as VARIANT, and interface-typed parameters as COM interface
 * pointers. The classes link only through their signatures: FastArray methods write into other
 * FastArray or DoubleArray objects, FileClass moves data through BinaryBuffer, FirmwareLoader is
 * handed a YcpMaster by Init, and GraphicsContainer returns its GraphicsLayers collection from
 * Layers. Nothing in this code enforces a call order; any such rule belongs to the COM server.
 */
using System;
using System.Runtime.CompilerServices;
using System.Runtime.InteropServices;

namespace Components3
{
	/// <summary>
	/// ClassInterfaceType.None means no class interface is generated, so COM clients reach these
	/// members only through IFastArray. FCanCreate marks the coclass as creatable, which lets
	/// managed code instantiate it with new through its Guid.
	/// </summary>
	[ClassInterface(ClassInterfaceType.None)]
	[Guid("8C43390A-5CE1-4471-B5C6-A3A3F5C29229")]
	[ComImport]
	[TypeLibType(TypeLibTypeFlags.FCanCreate)]
	public class FastArrayClass : IFastArray, FastArray
	{
		/// <summary>
		/// Both arguments are marshaled as VARIANT, so saData can carry a SAFEARRAY and BadValue
		/// any variant value. The bool result comes back through COM's default boolean marshaling.
		/// </summary>
		[MethodImpl(MethodImplOptions.InternalCall)]
		[DispId(10)]
		public virtual extern bool InitFromArray([In] [MarshalAs(UnmanagedType.Struct)] object saData, [In] [MarshalAs(UnmanagedType.Struct)] object BadValue);

		/// <summary>
		/// Each dimension is set separately and peldetroType picks the element type for the whole array.
		/// </summary>
		[MethodImpl(MethodImplOptions.InternalCall)]
		[DispId(11)]
		public virtual extern bool Init([In] uint dim1, [In] uint dim2, [In] uint dim3, [In] byte peldetroType, [In] [MarshalAs(UnmanagedType.Struct)] object BadValue);

		/// <summary>
		/// Takes a single dimension count, unlike Init, which takes three. How this changes the
		/// array is decided by the COM object.
		/// </summary>
		[MethodImpl(MethodImplOptions.InternalCall)]
		[DispId(12)]
		public virtual extern bool Add([In] uint dim1);

		[MethodImpl(MethodImplOptions.InternalCall)]
		[DispId(13)]
		public virtual extern void Reset();

		[MethodImpl(MethodImplOptions.InternalCall)]
		[DispId(14)]
		public virtual extern void NormalizeLastDim();

		[MethodImpl(MethodImplOptions.InternalCall)]
		[DispId(15)]
		public virtual extern void ExpandLastDim();

		/// <summary>
		/// The two extremes come back through out parameters, so the caller supplies two double
		/// variables and no return value is involved.
		/// </summary>
		[MethodImpl(MethodImplOptions.InternalCall)]
		[DispId(101)]
		public virtual extern void MinMax(out double pMin, out double pMax);

		[MethodImpl(MethodImplOptions.InternalCall)]
		[DispId(102)]
		public virtual extern void MulAddD([In] double nMul, [In] double nOff);

		[MethodImpl(MethodImplOptions.InternalCall)]
		[DispId(103)]
		public virtual extern void MulAddF([In] float nMul, [In] float nOff);

		/// <summary>
		/// The result goes into a caller-supplied FastArray passed as an interface pointer, not
		/// into a new array. The bool return is the only success signal.
		/// </summary>
		[MethodImpl(MethodImplOptions.InternalCall)]
		[DispId(104)]
		public virtual extern bool SumD([In] uint dimIndex, [In] [MarshalAs(UnmanagedType.Interface)] FastArray dest);

		[MethodImpl(MethodImplOptions.InternalCall)]
		[DispId(105)]
		public virtual extern bool SumF([In] uint dimIndex, [In] [MarshalAs(UnmanagedType.Interface)] FastArray dest);

		[MethodImpl(MethodImplOptions.InternalCall)]
		[DispId(201)]
		public virtual extern double DataDouble([In] uint dim1, [In] uint dim2, [In] uint dim3);

		[MethodImpl(MethodImplOptions.InternalCall)]
		[DispId(202)]
		public virtual extern double DataVarTime([In] uint dim1, [In] uint dim2, [In] uint dim3);

		[MethodImpl(MethodImplOptions.InternalCall)]
		[DispId(203)]
		public virtual extern int DataLong([In] uint dim1, [In] uint dim2, [In] uint dim3);

		/// <summary>
		/// Up to four source arrays are passed as interface pointers. The receiving object is the
		/// merge target, and the call returns a bool.
		/// </summary>
		[MethodImpl(MethodImplOptions.InternalCall)]
		[DispId(301)]
		public virtual extern bool MergeFrom([In] [MarshalAs(UnmanagedType.Interface)] FastArray fa1, [In] [MarshalAs(UnmanagedType.Interface)] FastArray fa2, [In] [MarshalAs(UnmanagedType.Interface)] FastArray fa3, [In] [MarshalAs(UnmanagedType.Interface)] FastArray fa4);

		/// <summary>
		/// Each dimension gets its own start/end pair. The selected range is written into faDest,
		/// another FastArray supplied by the caller.
		/// </summary>
		[MethodImpl(MethodImplOptions.InternalCall)]
		[DispId(302)]
		public virtual extern bool Extract([In] uint start1, [In] uint end1, [In] uint start2, [In] uint end2, [In] uint start3, [In] uint end3, [In] [MarshalAs(UnmanagedType.Interface)] FastArray faDest);

		/// <summary>
		/// Same range parameters as Extract, but the target is a DoubleArray, and destStart sets
		/// the position in it where writing begins.
		/// </summary>
		[MethodImpl(MethodImplOptions.InternalCall)]
		[DispId(303)]
		public virtual extern bool ExtractDa([In] uint start1, [In] uint end1, [In] uint start2, [In] uint end2, [In] uint start3, [In] uint end3, [In] [MarshalAs(UnmanagedType.Interface)] DoubleArray dest, [In] uint destStart);

		/// <summary>
		/// The return is marshaled as a VARIANT, so the managed caller receives it as object and
		/// must cast it to the array type it expects.
		/// </summary>
		[MethodImpl(MethodImplOptions.InternalCall)]
		[DispId(304)]
		[return: MarshalAs(UnmanagedType.Struct)]
		public virtual extern object ToSafeArray([In] [MarshalAs(UnmanagedType.Struct)] object BadValue);

		[MethodImpl(MethodImplOptions.InternalCall)]
		[DispId(305)]
		public virtual extern void ApplyMask([In] [MarshalAs(UnmanagedType.Struct)] object saByteMask);

		[MethodImpl(MethodImplOptions.InternalCall)]
		[DispId(306)]
		public virtual extern bool AvgF([In] uint dimIndex, [In] uint averagingFactor, [In] [MarshalAs(UnmanagedType.Interface)] FastArray dest);

		[MethodImpl(MethodImplOptions.InternalCall)]
		[DispId(307)]
		public virtual extern bool AvgD([In] uint dimIndex, [In] uint averagingFactor, [In] [MarshalAs(UnmanagedType.Interface)] FastArray dest);

		/// <summary>
		/// The pointer argument is declared as a 32-bit uint with the UINT_PTR alias, so the value
		/// passed here must fit in 32 bits as declared.
		/// </summary>
		[MethodImpl(MethodImplOptions.InternalCall)]
		[DispId(309)]
		public virtual extern void SetData([In] uint nPosition, [In] uint nCount, [In] [ComAliasName("Components3.UINT_PTR")] uint pDataPtr);
		/// <summary>
		/// Read-only from managed code because only a getter is declared. The value arrives as a
		/// VARIANT and is boxed into object.
		/// </summary>
		public virtual extern object BadValue
		{
			[MethodImpl(MethodImplOptions.InternalCall, MethodCodeType = MethodCodeType.Runtime)]
			[return: MarshalAs(UnmanagedType.Struct)]
			get;
		}
	}

	/// <summary>
	/// Also creatable and exposed only through IFile; its read and write methods exchange data
	/// through a BinaryBuffer object, not managed byte arrays.
	/// </summary>
	[ClassInterface(ClassInterfaceType.None)]
	[Guid("91E71856-F5A7-4191-A375-52A9A6D17445")]
	[ComImport]
	[TypeLibType(TypeLibTypeFlags.FCanCreate)]
	public class FileClass : IFile, File
	{
		/// <summary>
		/// The path is marshaled as a BSTR, and the bool bForRead picks between the read and write
		/// open modes that the COM object supports.
		/// </summary>
		[MethodImpl(MethodImplOptions.InternalCall)]
		[DispId(1)]
		public virtual extern bool Open([In] [MarshalAs(UnmanagedType.BStr)] string szPath, [In] bool bForRead);

		[MethodImpl(MethodImplOptions.InternalCall)]
		[DispId(2)]
		public virtual extern void Close();

		/// <summary>
		/// Returns a uint count from the COM side, while WriteBuffer reports only a bool. The
		/// buffer is passed as an interface pointer, so the data stays inside the BinaryBuffer
		/// object.
		/// </summary>
		[MethodImpl(MethodImplOptions.InternalCall)]
		[DispId(5)]
		public virtual extern uint ReadBuffer([In] [MarshalAs(UnmanagedType.Interface)] BinaryBuffer pBuffer, [In] uint len);

		[MethodImpl(MethodImplOptions.InternalCall)]
		[DispId(6)]
		public virtual extern bool WriteBuffer([In] [MarshalAs(UnmanagedType.Interface)] BinaryBuffer pBuffer, [In] uint len);
	}

	/// <summary>
	/// Creatable wrapper exposed only through IFirmwareLoader. Most of its members return bool to
	/// report success, and several take a baud rate or a BSTR path.
	/// </summary>
	[ClassInterface(ClassInterfaceType.None)]
	[Guid("3F988BFE-3270-4363-9D61-2FC352795AC1")]
	[ComImport]
	[TypeLibType(TypeLibTypeFlags.FCanCreate)]
	public class FirmwareLoaderClass : IFirmwareLoader, FirmwareLoader
	{
		/// <summary>
		/// Receives the YcpMaster interface the loader works through. It is the only member here
		/// that takes that object, and it returns nothing to signal failure.
		/// </summary>
		[MethodImpl(MethodImplOptions.InternalCall)]
		[DispId(1)]
		public virtual extern void Init([In] [MarshalAs(UnmanagedType.Interface)] YcpMaster pycp);

		[MethodImpl(MethodImplOptions.InternalCall)]
		[DispId(11)]
		public virtual extern bool ResetTarget();

		[MethodImpl(MethodImplOptions.InternalCall)]
		[DispId(12)]
		public virtual extern bool ChangeDefaultBaud([In] uint newBaud);

		[MethodImpl(MethodImplOptions.InternalCall)]
		[DispId(13)]
		public virtual extern bool EnterLoaderMode();

		[MethodImpl(MethodImplOptions.InternalCall)]
		[DispId(21)]
		public virtual extern bool ReadFirmwareInfo();

		[MethodImpl(MethodImplOptions.InternalCall)]
		[DispId(24)]
		public virtual extern bool SetAutoRun([In] bool newVal);

		[MethodImpl(MethodImplOptions.InternalCall)]
		[DispId(31)]
		public virtual extern bool WriteFirmware([In] [MarshalAs(UnmanagedType.BStr)] string szPath);

		[MethodImpl(MethodImplOptions.InternalCall)]
		[DispId(32)]
		public virtual extern bool VerifyFirmware([In] [MarshalAs(UnmanagedType.BStr)] string szPath);

		[MethodImpl(MethodImplOptions.InternalCall)]
		[DispId(33)]
		public virtual extern bool RunFirmware();

		[MethodImpl(MethodImplOptions.InternalCall)]
		[DispId(34)]
		public virtual extern bool ReadFirmware([In] [MarshalAs(UnmanagedType.BStr)] string szPath);

		/// <summary>
		/// Takes a baud rate and returns a YcpSystemInfo interface pointer. The two methods that
		/// follow have the same shape.
		/// </summary>
		[MethodImpl(MethodImplOptions.InternalCall)]
		[DispId(41)]
		[return: MarshalAs(UnmanagedType.Interface)]
		public virtual extern YcpSystemInfo RxMonAttention([In] uint baud);

		[MethodImpl(MethodImplOptions.InternalCall)]
		[DispId(42)]
		[return: MarshalAs(UnmanagedType.Interface)]
		public virtual extern YcpSystemInfo RxMonReset([In] uint baud);

		[MethodImpl(MethodImplOptions.InternalCall)]
		[DispId(43)]
		[return: MarshalAs(UnmanagedType.Interface)]
		public virtual extern YcpSystemInfo RxMonForceLoaderMode([In] uint baud);

		/// <summary>
		/// The result is a VARIANT surfaced as object. Its names are the kind of value that
		/// WriteFirmware2 and ProgramDevice accept as sDeviceName.
		/// </summary>
		[MethodImpl(MethodImplOptions.InternalCall)]
		[DispId(51)]
		[return: MarshalAs(UnmanagedType.Struct)]
		public virtual extern object GetDeviceNames();

		[MethodImpl(MethodImplOptions.InternalCall)]
		[DispId(52)]
		public virtual extern bool WriteFirmware2([In] [MarshalAs(UnmanagedType.BStr)] string szPath, [In] [MarshalAs(UnmanagedType.BStr)] string sDeviceName);

		[MethodImpl(MethodImplOptions.InternalCall)]
		[DispId(53)]
		public virtual extern bool ProgramDevice([In] [MarshalAs(UnmanagedType.BStr)] string sDeviceName);
		/// <summary>
		/// Write-only: only a setter is declared, so managed code can assign a handler but cannot
		/// read it back.
		/// </summary>
		public virtual extern IStatusHandler StatusHandler
		{
			[MethodImpl(MethodImplOptions.InternalCall, MethodCodeType = MethodCodeType.Runtime)]
			[param: In, MarshalAs(UnmanagedType.Interface)]
			set;
		}
	}

	/// <summary>
	/// ComSourceInterfaces names IGraphicsEvents as the outgoing interface, and
	/// IGraphicsEvents_Event maps it onto the four .NET events declared below. The doubled null
	/// characters end the interface-name list.
	/// </summary>
	[ClassInterface(ClassInterfaceType.None)]
	[ComSourceInterfaces("Components3.IGraphicsEvents\0\0")]
	[Guid("839AB50C-9AA4-40D6-BE98-28A43D2041F7")]
	[ComImport]
	[TypeLibType(TypeLibTypeFlags.FCanCreate)]
	public class GraphicsContainerClass : IGraphicsContainer, GraphicsContainer, IGraphicsEvents_Event
	{
		[MethodImpl(MethodImplOptions.InternalCall)]
		[DispId(39)]
		public virtual extern void Redraw();

		[MethodImpl(MethodImplOptions.InternalCall)]
		[DispId(40)]
		public virtual extern void RedrawLayer([In] [MarshalAs(UnmanagedType.Struct)] object vIndex);

		[MethodImpl(MethodImplOptions.InternalCall)]
		[DispId(41)]
		public virtual extern void RenderArea([In] double XMin, [In] double XMax);

		[MethodImpl(MethodImplOptions.InternalCall)]
		[DispId(42)]
		public virtual extern void Render([In] bool bRegenerate);

		[MethodImpl(MethodImplOptions.InternalCall)]
		[DispId(43)]
		public virtual extern void MoveAndRender([In] double xMove, [In] double xExtraUpdateWidth);

		[MethodImpl(MethodImplOptions.InternalCall)]
		[DispId(44)]
		public virtual extern void RenderLayerNow([In] [MarshalAs(UnmanagedType.Struct)] object vIndex);

		[MethodImpl(MethodImplOptions.InternalCall)]
		[DispId(47)]
		public virtual extern void SetExtents([In] double XMin, [In] double XMax, [In] double YMin, [In] double YMax);

		/// <summary>
		/// All four extents come back as out doubles. Each one matches a parameter of SetExtents in
		/// the same order.
		/// </summary>
		[MethodImpl(MethodImplOptions.InternalCall)]
		[DispId(48)]
		public virtual extern void GetExtents(out double XMin, out double XMax, out double YMin, out double YMax);

		/// <summary>
		/// Screen coordinates go in as ints and logical coordinates come out as doubles;
		/// LogicalToScreen below has the reverse signature.
		/// </summary>
		[MethodImpl(MethodImplOptions.InternalCall)]
		[DispId(49)]
		public virtual extern void ScreenToLogical([In] int lx, [In] int ly, out double px, out double py);

		[MethodImpl(MethodImplOptions.InternalCall)]
		[DispId(50)]
		public virtual extern void LogicalToScreen([In] double x, [In] double y, out int px, out int py);

		[MethodImpl(MethodImplOptions.InternalCall)]
		[DispId(51)]
		public virtual extern void RedrawTopmostAndLegend();
		/// <summary>
		/// Extern events: adding or removing a handler is routed by the runtime to the COM
		/// connection point for IGraphicsEvents, so handlers are called when the COM object raises
		/// the matching source method.
		/// </summary>
		public virtual extern event IGraphicsEvents_OnMouseEventEventHandler OnMouseEvent;
		public virtual extern event IGraphicsEvents_OnUserZoomEventHandler OnUserZoom;
		public virtual extern event IGraphicsEvents_OnUserScrollEventHandler OnUserScroll;
		public virtual extern event IGraphicsEvents_OnLimitsChangedEventHandler OnLimitsChanged;
		/// <summary>
		/// Returns the layer collection as a GraphicsLayers interface pointer. GraphicsLayersClass
		/// below is not marked creatable, so this property is a way to reach a layer collection.
		/// </summary>
		[DispId(1)]
		public virtual extern GraphicsLayers Layers
		{
			[MethodImpl(MethodImplOptions.InternalCall, MethodCodeType = MethodCodeType.Runtime)]
			[return: MarshalAs(UnmanagedType.Interface)]
			get;
		}
		[DispId(2)]
		public virtual extern GraphicsView View
		{
			[MethodImpl(MethodImplOptions.InternalCall, MethodCodeType = MethodCodeType.Runtime)]
			[return: MarshalAs(UnmanagedType.Interface)]
			get;
		}
		/// <summary>
		/// The window handle is exposed as a 32-bit uint and is read-only here.
		/// </summary>
		[DispId(5)]
		public virtual extern uint hwnd
		{
			[MethodImpl(MethodImplOptions.InternalCall, MethodCodeType = MethodCodeType.Runtime)]
			get;
		}
		[DispId(6)]
		public virtual extern bool AutoZoom
		{
			[MethodImpl(MethodImplOptions.InternalCall, MethodCodeType = MethodCodeType.Runtime)]
			get;
			[MethodImpl(MethodImplOptions.InternalCall, MethodCodeType = MethodCodeType.Runtime)]
			[param: In]
			set;
		}
		[DispId(7)]
		public virtual extern double MinZoomX
		{
			[MethodImpl(MethodImplOptions.InternalCall, MethodCodeType = MethodCodeType.Runtime)]
			get;
			[MethodImpl(MethodImplOptions.InternalCall, MethodCodeType = MethodCodeType.Runtime)]
			[param: In]
			set;
		}
		[DispId(8)]
		public virtual extern double MinZoomY
		{
			[MethodImpl(MethodImplOptions.InternalCall, MethodCodeType = MethodCodeType.Runtime)]
			get;
			[MethodImpl(MethodImplOptions.InternalCall, MethodCodeType = MethodCodeType.Runtime)]
			[param: In]
			set;
		}
		[DispId(9)]
		public virtual extern bool AllowYZoom
		{
			[MethodImpl(MethodImplOptions.InternalCall, MethodCodeType = MethodCodeType.Runtime)]
			get;
			[MethodImpl(MethodImplOptions.InternalCall, MethodCodeType = MethodCodeType.Runtime)]
			[param: In]
			set;
		}
		[DispId(11)]
		public virtual extern MouseInputManager MouseInput
		{
			[MethodImpl(MethodImplOptions.InternalCall, MethodCodeType = MethodCodeType.Runtime)]
			[return: MarshalAs(UnmanagedType.Interface)]
			get;
		}
		[DispId(12)]
		public virtual extern bool ShowScrollBar
		{
			[MethodImpl(MethodImplOptions.InternalCall, MethodCodeType = MethodCodeType.Runtime)]
			get;
			[MethodImpl(MethodImplOptions.InternalCall, MethodCodeType = MethodCodeType.Runtime)]
			[param: In]
			set;
		}
		[DispId(13)]
		public virtual extern uint ScrollBarHeight
		{
			[MethodImpl(MethodImplOptions.InternalCall, MethodCodeType = MethodCodeType.Runtime)]
			get;
		}
		/// <summary>
		/// Typed with the stdole OLE_COLOR alias but surfaced as a plain uint, so callers pass the
		/// raw color value.
		/// </summary>
		[DispId(14)]
		public virtual extern uint BackColor
		{
			[MethodImpl(MethodImplOptions.InternalCall, MethodCodeType = MethodCodeType.Runtime)]
			[return: ComAliasName("stdole.OLE_COLOR")]
			get;
			[MethodImpl(MethodImplOptions.InternalCall, MethodCodeType = MethodCodeType.Runtime)]
			[param: In, ComAliasName("stdole.OLE_COLOR")]
			set;
		}
		[DispId(15)]
		public virtual extern GraphicsGrid Grid
		{
			[MethodImpl(MethodImplOptions.InternalCall, MethodCodeType = MethodCodeType.Runtime)]
			[return: MarshalAs(UnmanagedType.Interface)]
			get;
		}
		[DispId(16)]
		public virtual extern GraphicsLegend Legend
		{
			[MethodImpl(MethodImplOptions.InternalCall, MethodCodeType = MethodCodeType.Runtime)]
			[return: MarshalAs(UnmanagedType.Interface)]
			get;
		}
		[DispId(17)]
		public virtual extern GraphicsLegend RightLegend
		{
			[MethodImpl(MethodImplOptions.InternalCall, MethodCodeType = MethodCodeType.Runtime)]
			[return: MarshalAs(UnmanagedType.Interface)]
			get;
		}
	}

	/// <summary>
	/// Fields are laid out in declared order, and Pack = 8 lets the double and RectD fields align
	/// on 8-byte boundaries, with padding after smaller fields. Reordering, adding or removing a
	/// field changes the layout the native side reads.
	/// </summary>
	[StructLayout(LayoutKind.Sequential, Pack = 8)]
	public struct GraphicsDrawInfo
	{
		public uint nStructVersion;

		public uint hDC;

		/// <summary>
		/// A tagRECT and a RectD in pairs: rectUpdateW with rectUpdateV, and rectWindow with
		/// rectView. One type is from the native Windows headers and the other is declared in this
		/// library.
		/// </summary>
		public tagRECT rectUpdateW;

		public RectD rectUpdateV;

		public tagRECT rectWindow;

		public RectD rectView;

		public double XScale;

		public double XOffset;

		public double YScale;

		public double YOffset;

		/// <summary>
		/// The two flags are 16-bit shorts, not bool, so they keep a fixed two-byte size in the
		/// layout.
		/// </summary>
		public short bXLogarithmic;

		public short bYLogarithmic;

		public uint ptrBitmapData32bpp;

		/// <summary>
		/// ByValArray with SizeConst 30 makes the marshaler copy this as a fixed block of 30
		/// elements inline at the end of the struct, not as a pointer.
		/// </summary>
		[MarshalAs(UnmanagedType.ByValArray, SizeConst = 30, ArraySubType = (UnmanagedType)80)]
		public byte[] spare;
	}

	/// <summary>
	/// Not marked FCanCreate, unlike the other classes here, and reached only through
	/// IGraphicsLayers.
	/// </summary>
	[ClassInterface(ClassInterfaceType.None)]
	[Guid("BA2B0E0D-EF2B-482D-8405-4149C289C58D")]
	[ComImport]
	public class GraphicsLayersClass : IGraphicsLayers, GraphicsLayers
	{
		/// <summary>
		/// SpecialName and the get_ prefix mark this as the accessor of an indexed COM property,
		/// which C# exposes as a method. It takes a BSTR and returns an int.
		/// </summary>
		[SpecialName]
		[MethodImpl(MethodImplOptions.InternalCall)]
		[DispId(1)]
		public virtual extern int get_index([In] [MarshalAs(UnmanagedType.BStr)] string index);

		/// <summary>
		/// The reverse lookup of get_index: it takes a uint position and returns a BSTR.
		/// </summary>
		[SpecialName]
		[MethodImpl(MethodImplOptions.InternalCall)]
		[DispId(2)]
		[return: MarshalAs(UnmanagedType.BStr)]
		public virtual extern string get_Name([In] uint index);

		/// <summary>
		/// The index is a VARIANT, so any value the COM collection accepts as a key can be passed.
		/// The getter and setter share DispId 4, as one indexed property.
		/// </summary>
		[SpecialName]
		[MethodImpl(MethodImplOptions.InternalCall)]
		[DispId(4)]
		public virtual extern bool get_LayerVisibility([In] [MarshalAs(UnmanagedType.Struct)] object index);

		/// <summary>
		/// The new value comes after the index, following the COM convention for indexed property
		/// setters.
		/// </summary>
		[SpecialName]
		[MethodImpl(MethodImplOptions.InternalCall)]
		[DispId(4)]
		public virtual extern void set_LayerVisibility([In] [MarshalAs(UnmanagedType.Struct)] object index, [In] bool pVal);

		[SpecialName]
		[MethodImpl(MethodImplOptions.InternalCall)]
		[DispId(5)]
		public virtual extern bool get_LayerTopmost([In] [MarshalAs(UnmanagedType.Struct)] object index);

		[SpecialName]
		[MethodImpl(MethodImplOptions.InternalCall)]
		[DispId(5)]
		public virtual extern void set_LayerTopmost([In] [MarshalAs(UnmanagedType.Struct)] object index, [In] bool pVal);

		[SpecialName]
		[MethodImpl(MethodImplOptions.InternalCall)]
		[DispId(6)]
		public virtual extern bool get_LayerRightYAxis([In] [MarshalAs(UnmanagedType.Struct)] object index);

		[SpecialName]
		[MethodImpl(MethodImplOptions.InternalCall)]
		[DispId(6)]
		public virtual extern void set_LayerRightYAxis([In] [MarshalAs(UnmanagedType.Struct)] object index, [In] bool pVal);

		/// <summary>
		/// Returns the uint assigned by the collection, and takes both a BSTR name and an
		/// IGraphicsLayer interface pointer for the layer itself.
		/// </summary>
		[MethodImpl(MethodImplOptions.InternalCall)]
		[DispId(11)]
		public virtual extern uint Add([In] [MarshalAs(UnmanagedType.BStr)] string sName, [In] [MarshalAs(UnmanagedType.Interface)] IGraphicsLayer pLayer);

		/// <summary>
		/// Takes a VARIANT index, like the visibility accessors, and reports the result as a bool,
		/// unlike RemoveAll, which returns nothing.
		/// </summary>
		[MethodImpl(MethodImplOptions.InternalCall)]
		[DispId(12)]
		public virtual extern bool Remove([In] [MarshalAs(UnmanagedType.Struct)] object vIndex);

		[MethodImpl(MethodImplOptions.InternalCall)]
		[DispId(13)]
		public virtual extern void RemoveAll();

		/// <summary>
		/// MoveToTop and MoveToBottom take the same VARIANT index as Remove and return nothing, so
		/// they give the caller no failure signal.
		/// </summary>
		[MethodImpl(MethodImplOptions.InternalCall)]
		[DispId(14)]
		public virtual extern void MoveToTop([In] [MarshalAs(UnmanagedType.Struct)] object vIndex);

		[MethodImpl(MethodImplOptions.InternalCall)]
		[DispId(15)]
		public virtual extern void MoveToBottom([In] [MarshalAs(UnmanagedType.Struct)] object vIndex);
	}
}
