/*
 * Declares managed wrappers for COM classes of the Components3 library: a double array with a byte
 * mask per index, contour elements and a contour layer, an element layer for lines, rectangles,
 * text and circles, a draw style, an error list, and diagnostic value and member browsers. Each
 * class is a ComImport type whose members are extern InternalCall stubs, so the runtime forwards
 * every call to the COM object named by the class Guid and no managed body runs.
 * ClassInterfaceType.None stops the runtime from generating a class interface, so clients reach
 * the members through the implemented interfaces. A failing HRESULT from any of these calls
 * surfaces in managed code as an exception.
 */
using System;
using System.Runtime.CompilerServices;
using System.Runtime.InteropServices;

namespace Components3
{
	/// <summary>
	/// Wraps a COM array of doubles whose elements each have a byte mask reached by index.
	/// ComConversionLoss records that some member signatures could not be expressed exactly in
	/// managed types.
	/// </summary>
	[ComImport]
	[ComConversionLoss]
	[TypeLibType(2)]
	[ClassInterface(ClassInterfaceType.None)]
	[Guid("57DE2290-BAC1-4319-8CC1-070DDDCCA6DD")]
	public class DoubleArrayClass : DoubleArray, IDoubleArray
	{
		/// <summary>
		/// get_Mask and set_Mask share dispatch ID 5 because they are the read and write accessors
		/// of one indexed Mask property, and SpecialName marks them as accessors rather than
		/// ordinary methods.
		/// </summary>
		[MethodImpl(MethodImplOptions.InternalCall)]
		[SpecialName]
		[DispId(5)]
		public virtual extern byte get_Mask(uint nIndex);

		[MethodImpl(MethodImplOptions.InternalCall)]
		[SpecialName]
		[DispId(5)]
		public virtual extern void set_Mask(uint nIndex, byte pVal);

		[MethodImpl(MethodImplOptions.InternalCall)]
		[DispId(7)]
		public virtual extern void Alloc(uint nElements);

		[MethodImpl(MethodImplOptions.InternalCall)]
		[DispId(9)]
		public virtual extern void GetRawData([Out] IntPtr ppDataPtr, [Out] IntPtr ppMaskPtr, out uint pnSize);

		[MethodImpl(MethodImplOptions.InternalCall)]
		[DispId(101)]
		public virtual extern void GetMinMax(out double pMin, out double pMax);

		/// <summary>
		/// Each ref parameter reaches the callee as the address of the passed double or byte, with
		/// nCount passed alongside.
		/// </summary>
		[MethodImpl(MethodImplOptions.InternalCall)]
		[DispId(102)]
		public virtual extern void AttachTo([In] ref double pData, [In] ref byte pMask, uint nCount);

		[MethodImpl(MethodImplOptions.InternalCall)]
		[DispId(103)]
		public virtual extern void Add([MarshalAs(UnmanagedType.Interface)] [In] DoubleArray pSrc);

		/// <summary>
		/// UnmanagedType.Struct marshals the argument as a VARIANT, so a managed array travels as a
		/// SAFEARRAY inside it; ToSafeArray returns its result the same way.
		/// </summary>
		[MethodImpl(MethodImplOptions.InternalCall)]
		[DispId(104)]
		public virtual extern void AddSafeArray([MarshalAs(UnmanagedType.Struct)] [In] object safeArray);

		[MethodImpl(MethodImplOptions.InternalCall)]
		[DispId(105)]
		public virtual extern void Fill(double val);

		[MethodImpl(MethodImplOptions.InternalCall)]
		[DispId(106)]
		public virtual extern void MaskNan();

		/// <summary>
		/// Unlike GetMinMax, takes a start index and a count, and returns three values through out
		/// parameters.
		/// </summary>
		[MethodImpl(MethodImplOptions.InternalCall)]
		[DispId(107)]
		public virtual extern void GetMinMaxAvg(uint nStart, uint nCount, out double pMin, out double pMax, out double pAvg);

		[MethodImpl(MethodImplOptions.InternalCall)]
		[DispId(108)]
		[return: MarshalAs(UnmanagedType.Struct)]
		public virtual extern object ToSafeArray();

		[MethodImpl(MethodImplOptions.InternalCall)]
		[DispId(109)]
		public virtual extern void Remove(uint nStart, uint nCount);
	}
	/// <summary>
	/// Takes its data from FastArray objects, either as values plus cell starts through SetData, as
	/// byte data plus float cell starts and heights through SetData2, or one column at a time
	/// through AddColumn.
	/// </summary>
	[ComImport]
	[Guid("535FFA74-E399-4CEF-B9C5-3C8A65EC79C8")]
	[ClassInterface(ClassInterfaceType.None)]
	[TypeLibType(2)]
	public class ContourElementClass : ContourElement, IContourElement
	{
		[MethodImpl(MethodImplOptions.InternalCall)]
		[DispId(11)]
		public virtual extern void ResetData();

		[MethodImpl(MethodImplOptions.InternalCall)]
		[DispId(13)]
		public virtual extern void SetData([MarshalAs(UnmanagedType.Interface)] [In] FastArray pArray, [MarshalAs(UnmanagedType.Interface)] [In] FastArray pCellStartArray);

		[MethodImpl(MethodImplOptions.InternalCall)]
		[DispId(14)]
		public virtual extern void SetData2([MarshalAs(UnmanagedType.Interface)] [In] FastArray pByteArrayData, [MarshalAs(UnmanagedType.Interface)] [In] FastArray pFloatCellStartArray, [MarshalAs(UnmanagedType.Interface)] [In] FastArray pFloatCellHeightArray);

		/// <summary>
		/// The ComAliasName records the type-library alias for byteDataPtr, while the managed value
		/// passed is a 32-bit uint.
		/// </summary>
		[MethodImpl(MethodImplOptions.InternalCall)]
		[DispId(15)]
		public virtual extern bool AddColumn(double x, [ComAliasName("Components3.UINT_PTR")] [In] uint byteDataPtr, uint CellCount, double cellStart, double CellHeight, uint maxColumnCount);
	}
	[ComImport]
	[ClassInterface(ClassInterfaceType.None)]
	[Guid("21EA3209-33D3-4092-BA89-45D1C2B9739C")]
	[TypeLibType(2)]
	public class ContourLayerClass : ContourLayer, IContourLayer, IGraphicsLayer
	{
		/// <summary>
		/// Redraw and OnMouseEvent use dispatch IDs 1000 and 1101, the same values as in
		/// ElementLayerClass, so late-bound callers can drive either layer with one set of IDs.
		/// </summary>
		[MethodImpl(MethodImplOptions.InternalCall)]
		[DispId(1000)]
		public virtual extern void Redraw([In] ref GraphicsDrawInfo pDrawInfo);

		[MethodImpl(MethodImplOptions.InternalCall)]
		[DispId(1101)]
		public virtual extern bool OnMouseEvent([ComAliasName("Components3.ULONG_PTR")] [In] uint hwndGraphics, eMouseEvent nEvent, int nButton, tagPOINT ptClient);

		[MethodImpl(MethodImplOptions.InternalCall)]
		[DispId(12)]
		public virtual extern uint AddElement([MarshalAs(UnmanagedType.Interface)] [In] ContourElement pElem);

		[MethodImpl(MethodImplOptions.InternalCall)]
		[DispId(13)]
		public virtual extern void RemoveElement(uint index);

		[MethodImpl(MethodImplOptions.InternalCall)]
		[DispId(14)]
		public virtual extern void RemoveAllElements();

		/// <summary>
		/// A call made through an IGraphicsLayer reference lands on these explicit implementations
		/// rather than on the public virtual members; both routes forward to the COM object.
		/// </summary>
		[MethodImpl(MethodImplOptions.InternalCall)]
		extern void IGraphicsLayer.Redraw([In] ref GraphicsDrawInfo pDrawInfo);

		[MethodImpl(MethodImplOptions.InternalCall)]
		extern bool IGraphicsLayer.OnMouseEvent([ComAliasName("Components3.ULONG_PTR")] [In] uint hwndGraphics, [In] eMouseEvent nEvent, [In] int nButton, [In] tagPOINT ptClient);
	}
	/// <summary>
	/// Clone returns a DrawStyle interface reference produced by the COM object, and ShowEditDialog
	/// takes its parent window handle as a uint and returns a bool.
	/// </summary>
	[ComImport]
	[ClassInterface(ClassInterfaceType.None)]
	[Guid("099B8705-C2D6-459C-A3AA-2646CCBC8EA5")]
	[TypeLibType(2)]
	public class DrawStyleClass : DrawStyle, IDrawStyle
	{
		[MethodImpl(MethodImplOptions.InternalCall)]
		[DispId(8)]
		[return: MarshalAs(UnmanagedType.Interface)]
		public virtual extern DrawStyle Clone();

		[MethodImpl(MethodImplOptions.InternalCall)]
		[DispId(9)]
		public virtual extern bool ShowEditDialog([ComAliasName("Components3.ULONG_PTR")] [In] uint hwndParent);
	}
	/// <summary>
	/// Error and ErrorEx both take a code and a message, and ErrorEx adds a source, a line number
	/// and a warning flag; entries are read back by index through get_At and removed by Clear.
	/// </summary>
	[ComImport]
	[ClassInterface(ClassInterfaceType.None)]
	[Guid("900FFB25-3FD4-4C49-9BED-176908A944FB")]
	[TypeLibType(2)]
	public class ErrorListClass : ErrorList, IErrorList, IErrorHandler
	{
		[MethodImpl(MethodImplOptions.InternalCall)]
		[DispId(121)]
		public virtual extern void Error(uint nCode, [MarshalAs(UnmanagedType.BStr)] [In] string szMessage);

		[MethodImpl(MethodImplOptions.InternalCall)]
		[SpecialName]
		[DispId(2)]
		[return: MarshalAs(UnmanagedType.Interface)]
		public virtual extern Error get_At(uint nIndex);

		[MethodImpl(MethodImplOptions.InternalCall)]
		[DispId(11)]
		public virtual extern void Clear();

		[MethodImpl(MethodImplOptions.InternalCall)]
		[DispId(204)]
		public virtual extern void ErrorEx(uint Code, [MarshalAs(UnmanagedType.BStr)] [In] string sErrorMessage, [MarshalAs(UnmanagedType.BStr)] [In] string sErrorSource, uint nLineNumber, bool IsWarning);

		/// <summary>
		/// Calls through IErrorHandler reach this explicit member, which carries no DispId of its
		/// own, instead of the public Error.
		/// </summary>
		[MethodImpl(MethodImplOptions.InternalCall)]
		extern void IErrorHandler.Error(uint nCode, [In] [MarshalAs(UnmanagedType.BStr)] string szMessage);
	}
	[ComImport]
	[Guid("CAA9128B-CCE0-4F1A-B930-9380705011B1")]
	[ClassInterface(ClassInterfaceType.None)]
	[TypeLibType(2)]
	public class DiagValueInfoClass : DiagValueInfo, IDiagValueInfo
	{
		/// <summary>
		/// The value travels as a VARIANT and the name as a BSTR, so any type that can go into a
		/// VARIANT can be passed.
		/// </summary>
		[MethodImpl(MethodImplOptions.InternalCall)]
		[DispId(11)]
		public virtual extern void SetValue([MarshalAs(UnmanagedType.Struct)] [In] object val, [MarshalAs(UnmanagedType.BStr)] [In] string szName);

		[MethodImpl(MethodImplOptions.InternalCall)]
		[DispId(12)]
		public virtual extern bool SetItemValue(uint index, [MarshalAs(UnmanagedType.Struct)] [In] object val);

		[MethodImpl(MethodImplOptions.InternalCall)]
		[DispId(13)]
		public virtual extern bool CanSetItem(uint index);

		/// <summary>
		/// The COM object builds the summary and returns it as a BSTR, which the marshaller turns
		/// into a managed string.
		/// </summary>
		[MethodImpl(MethodImplOptions.InternalCall)]
		[DispId(14)]
		[return: MarshalAs(UnmanagedType.BStr)]
		public virtual extern string BuildSummary(uint maxLines);
	}
	[ComImport]
	[Guid("0E9F6542-A6E2-4A78-A576-35A782C545F0")]
	[TypeLibType(2)]
	[ClassInterface(ClassInterfaceType.None)]
	public class DiagPropertyBrowserClass : DiagPropertyBrowser, IDiagPropertyBrowser
	{
		/// <summary>
		/// UnmanagedType.IDispatch makes the marshaller pass pObj as an IDispatch pointer, so the
		/// object must expose IDispatch; the two flags choose whether properties, methods or both
		/// are enumerated.
		/// </summary>
		[MethodImpl(MethodImplOptions.InternalCall)]
		[DispId(1)]
		public virtual extern void EnumObjectMembers([MarshalAs(UnmanagedType.IDispatch)] [In] object pObj, [In] bool enumProperties, [In] bool enumMethods);

		/// <summary>
		/// Getter of an indexed Methods property that returns a DiagMemberInfo for the given index.
		/// </summary>
		[MethodImpl(MethodImplOptions.InternalCall)]
		[SpecialName]
		[DispId(14)]
		[return: MarshalAs(UnmanagedType.Interface)]
		public virtual extern DiagMemberInfo get_Methods(uint index);
	}
	/// <summary>
	/// Unlike ContourLayerClass, AddElement accepts any IGraphicsElement, and AddLine,
	/// AddRectangle, AddText and AddCircle each build a shape from coordinates and return a uint.
	/// The add and remove members use dispatch IDs 22 to 24 rather than the 12 to 14 of the contour
	/// layer.
	/// </summary>
	[ComImport]
	[ClassInterface(ClassInterfaceType.None)]
	[Guid("10917A32-A04C-4AC7-857A-42FD2E3DFFE7")]
	[TypeLibType(2)]
	public class ElementLayerClass : ElementLayer, IElementLayer, IGraphicsLayer
	{
		[MethodImpl(MethodImplOptions.InternalCall)]
		[DispId(1000)]
		public virtual extern void Redraw([In] ref GraphicsDrawInfo pDrawInfo);

		[MethodImpl(MethodImplOptions.InternalCall)]
		[DispId(1101)]
		public virtual extern bool OnMouseEvent([ComAliasName("Components3.ULONG_PTR")] [In] uint hwndGraphics, eMouseEvent nEvent, int nButton, tagPOINT ptClient);

		[MethodImpl(MethodImplOptions.InternalCall)]
		[DispId(22)]
		public virtual extern uint AddElement([MarshalAs(UnmanagedType.Interface)] [In] IGraphicsElement pElem);

		[MethodImpl(MethodImplOptions.InternalCall)]
		[DispId(23)]
		public virtual extern void RemoveElement(uint index);

		[MethodImpl(MethodImplOptions.InternalCall)]
		[DispId(24)]
		public virtual extern void RemoveAllElements();

		[MethodImpl(MethodImplOptions.InternalCall)]
		[DispId(51)]
		public virtual extern uint AddLine(double x1, double y1, double x2, double y2);

		[MethodImpl(MethodImplOptions.InternalCall)]
		[DispId(52)]
		public virtual extern uint AddRectangle(double x1, double y1, double x2, double y2);

		[MethodImpl(MethodImplOptions.InternalCall)]
		[DispId(53)]
		public virtual extern uint AddText(double x1, double y1, double angle, [MarshalAs(UnmanagedType.BStr)] [In] string text);

		[MethodImpl(MethodImplOptions.InternalCall)]
		[DispId(54)]
		public virtual extern uint AddCircle(double x1, double y1, double Radius);

		/// <summary>
		/// As in ContourLayerClass, calls through an IGraphicsLayer reference land here instead of
		/// on the public Redraw and OnMouseEvent.
		/// </summary>
		[MethodImpl(MethodImplOptions.InternalCall)]
		extern void IGraphicsLayer.Redraw([In] ref GraphicsDrawInfo pDrawInfo);

		[MethodImpl(MethodImplOptions.InternalCall)]
		extern bool IGraphicsLayer.OnMouseEvent([ComAliasName("Components3.ULONG_PTR")] [In] uint hwndGraphics, [In] eMouseEvent nEvent, [In] int nButton, [In] tagPOINT ptClient);
	}
}
