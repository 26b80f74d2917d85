namespace Components3
{
    using System;
    using System.Runtime.InteropServices;
    using System.Runtime.CompilerServices;

    /// <summary>
    /// Определение класса IConnectionScanner
    /// Guid: 3E41F117-E3DF-4BD5-812F-01C7C116E6C2
    /// </summary>
    [ComImport,
    Guid("3E41F117-E3DF-4BD5-812F-01C7C116E6C2"),
    TypeLibType(TypeLibTypeFlags.FDual | TypeLibTypeFlags.FDispatchable),
    InterfaceType(ComInterfaceType.InterfaceIsDual)]
    public interface IConnectionScanner
    {

        #region Методы

        /// <summary>
        /// Метод StartSingleScan
        /// </summary>
        [DispId(21)]
        [MethodImpl(MethodImplOptions.InternalCall, MethodCodeType = MethodCodeType.Runtime)]
        bool StartSingleScan();

        /// <summary>
        /// Метод GetScanData
        /// </summary>
        [DispId(22)]
        [MethodImpl(MethodImplOptions.InternalCall, MethodCodeType = MethodCodeType.Runtime)]
        [return: MarshalAs(UnmanagedType.Interface)]
        ConnectionScanData GetScanData();

        /// <summary>
        /// Метод AbortScan
        /// </summary>
        [DispId(23)]
        [MethodImpl(MethodImplOptions.InternalCall, MethodCodeType = MethodCodeType.Runtime)]
        void AbortScan();

        #endregion
    }

    /// <summary>
    /// Определение класса IContourElement
    /// Guid: A71D62F7-F5A9-4458-A394-05321838DA2A
    /// </summary>
    [ComImport,
    Guid("A71D62F7-F5A9-4458-A394-05321838DA2A"),
    TypeLibType(TypeLibTypeFlags.FDual | TypeLibTypeFlags.FDispatchable),
    InterfaceType(ComInterfaceType.InterfaceIsDual)]
    public interface IContourElement
    {

        #region Методы

        /// <summary>
        /// Метод ResetData
        /// </summary>
        [DispId(11)]
        [MethodImpl(MethodImplOptions.InternalCall, MethodCodeType = MethodCodeType.Runtime)]
        void ResetData();

        /// <summary>
        /// Метод SetData
        /// </summary>
        [DispId(13)]
        [MethodImpl(MethodImplOptions.InternalCall, MethodCodeType = MethodCodeType.Runtime)]
        void SetData(
            [In, MarshalAs(UnmanagedType.Interface)] FastArray pArray, 
            [In, MarshalAs(UnmanagedType.Interface)] FastArray pCellStartArray);

        /// <summary>
        /// Метод SetData2
        /// </summary>
        [DispId(14)]
        [MethodImpl(MethodImplOptions.InternalCall, MethodCodeType = MethodCodeType.Runtime)]
        void SetData2(
            [In, MarshalAs(UnmanagedType.Interface)] FastArray pByteArrayData, 
            [In, MarshalAs(UnmanagedType.Interface)] FastArray pFloatCellStartArray, 
            [In, MarshalAs(UnmanagedType.Interface)] FastArray pFloatCellHeightArray);

        /// <summary>
        /// Метод AddColumn
        /// </summary>
        [DispId(15)]
        [MethodImpl(MethodImplOptions.InternalCall, MethodCodeType = MethodCodeType.Runtime)]
        bool AddColumn(
            [In] double x, 
            [In, ComAliasName("Components3.UINT_PTR")] uint byteDataPtr, 
            [In] uint CellCount, 
            [In] double cellStart, 
            [In] double CellHeight, 
            [In] uint maxColumnCount);

        #endregion
    }

    /// <summary>
    /// Определение класса IContourLayer
    /// Guid: 7BD8B002-8AA4-43C4-B2CE-EDF33D6AA7F6
    /// </summary>
    [ComImport,
    Guid("7BD8B002-8AA4-43C4-B2CE-EDF33D6AA7F6"),
    TypeLibType(TypeLibTypeFlags.FDual | TypeLibTypeFlags.FDispatchable),
    InterfaceType(ComInterfaceType.InterfaceIsDual)]
    public interface IContourLayer : IGraphicsLayer
    {

        #region Методы

        /// <summary>
        /// Метод Redraw
        /// </summary>
        [DispId(1000)]
        [MethodImpl(MethodImplOptions.InternalCall, MethodCodeType = MethodCodeType.Runtime)]
        void Redraw([In] ref GraphicsDrawInfo pDrawInfo);

        /// <summary>
        /// Метод OnMouseEvent
        /// </summary>
        [DispId(1101)]
        [MethodImpl(MethodImplOptions.InternalCall, MethodCodeType = MethodCodeType.Runtime)]
        bool OnMouseEvent(
            [In, ComAliasName("Components3.ULONG_PTR")] uint hwndGraphics, 
            [In] eMouseEvent nEvent, 
            [In] int nButton, 
            [In] tagPOINT ptClient);

        /// <summary>
        /// Метод AddElement
        /// </summary>
        [DispId(12)]
        [MethodImpl(MethodImplOptions.InternalCall, MethodCodeType = MethodCodeType.Runtime)]
        uint AddElement(
            [In, MarshalAs(UnmanagedType.Interface)] ContourElement pElem);

        /// <summary>
        /// Метод RemoveElement
        /// </summary>
        [DispId(13)]
        [MethodImpl(MethodImplOptions.InternalCall, MethodCodeType = MethodCodeType.Runtime)]
        void RemoveElement([In] uint index);

        /// <summary>
        /// Метод RemoveAllElements
        /// </summary>
        [DispId(14)]
        [MethodImpl(MethodImplOptions.InternalCall, MethodCodeType = MethodCodeType.Runtime)]
        void RemoveAllElements();

        #endregion
    }

    /// <summary>
    /// Определение класса IDiagPropertyBrowser
    /// Guid: 428A2886-CD32-42F0-8A11-C18FF53F422B
    /// </summary>
    [ComImport,
    Guid("428A2886-CD32-42F0-8A11-C18FF53F422B"),
    TypeLibType(TypeLibTypeFlags.FDual | TypeLibTypeFlags.FDispatchable),
    InterfaceType(ComInterfaceType.InterfaceIsDual)]
    public interface IDiagPropertyBrowser
    {

        #region Методы

        /// <summary>
        /// Метод EnumObjectMembers
        /// </summary>
        [DispId(1)]
        [MethodImpl(MethodImplOptions.InternalCall, MethodCodeType = MethodCodeType.Runtime)]
        void EnumObjectMembers(
            [In, MarshalAs(UnmanagedType.IDispatch)] object pObj, 
            [In] bool enumProperties, 
            [In] bool enumMethods);

        /// <summary>
        /// Свойство GetMethods
        /// </summary>
        [DispId(14)]
        [MethodImpl(MethodImplOptions.InternalCall, MethodCodeType = MethodCodeType.Runtime)]
        [return: MarshalAs(UnmanagedType.Interface)]
        DiagMemberInfo get_Methods([In] uint index);

        #endregion
    }

    /// <summary>
    /// Определение класса IDiagValueInfo
    /// Guid: 7A676E0E-A1CF-4298-AAD8-71566959187A
    /// </summary>
    [ComImport,
    Guid("7A676E0E-A1CF-4298-AAD8-71566959187A"),
    TypeLibType(TypeLibTypeFlags.FDual | TypeLibTypeFlags.FDispatchable),
    InterfaceType(ComInterfaceType.InterfaceIsDual)]
    public interface IDiagValueInfo
    {

        #region Методы

        /// <summary>
        /// Метод SetValue
        /// </summary>
        [DispId(11)]
        [MethodImpl(MethodImplOptions.InternalCall, MethodCodeType = MethodCodeType.Runtime)]
        void SetValue(
            [In, MarshalAs(UnmanagedType.Struct)] object val, 
            [In, MarshalAs(UnmanagedType.BStr)] string szName);

        /// <summary>
        /// Метод SetItemValue
        /// </summary>
        [DispId(12)]
        [MethodImpl(MethodImplOptions.InternalCall, MethodCodeType = MethodCodeType.Runtime)]
        bool SetItemValue(
            [In] uint index, 
            [In, MarshalAs(UnmanagedType.Struct)] object val);

        /// <summary>
        /// Метод CanSetItem
        /// </summary>
        [DispId(13)]
        [MethodImpl(MethodImplOptions.InternalCall, MethodCodeType = MethodCodeType.Runtime)]
        bool CanSetItem([In] uint index);

        /// <summary>
        /// Метод BuildSummary
        /// </summary>
        [DispId(14)]
        [MethodImpl(MethodImplOptions.InternalCall, MethodCodeType = MethodCodeType.Runtime)]
        [return: MarshalAs(UnmanagedType.BStr)]
        string BuildSummary([In] uint maxLines);

        #endregion
    }

    /// <summary>
    /// Определение класса IDoubleArray
    /// Guid: 9EFA5EAD-049B-4325-AFBA-898284E7E05A
    /// </summary>
    [ComImport,
    Guid("9EFA5EAD-049B-4325-AFBA-898284E7E05A"),
    TypeLibType(TypeLibTypeFlags.FDual | TypeLibTypeFlags.FDispatchable),
    InterfaceType(ComInterfaceType.InterfaceIsDual),
    ComConversionLoss]
    public interface IDoubleArray
    {

        #region Методы

        /// <summary>
        /// Свойство Mask
        /// </summary>
        [DispId(5)]
        [MethodImpl(MethodImplOptions.InternalCall, MethodCodeType = MethodCodeType.Runtime)]
        byte get_Mask([In] uint nIndex);

        /// <summary>
        /// Свойство Mask
        /// </summary>
        [DispId(5)]
        [MethodImpl(MethodImplOptions.InternalCall, MethodCodeType = MethodCodeType.Runtime)]
        void set_Mask([In] uint nIndex, [In] byte pVal);

        /// <summary>
        /// Метод Alloc
        /// </summary>
        [DispId(7)]
        [MethodImpl(MethodImplOptions.InternalCall, MethodCodeType = MethodCodeType.Runtime)]
        void Alloc([In] uint nElements);

        /// <summary>
        /// Метод GetRawData
        /// </summary>
        [DispId(9)]
        [MethodImpl(MethodImplOptions.InternalCall, MethodCodeType = MethodCodeType.Runtime)]
        void GetRawData(
            [Out] IntPtr ppDataPtr, 
            [Out] IntPtr ppMaskPtr, 
            out uint pnSize);

        /// <summary>
        /// Метод GetMinMax
        /// </summary>
        [DispId(101)]
        [MethodImpl(MethodImplOptions.InternalCall, MethodCodeType = MethodCodeType.Runtime)]
        void GetMinMax(out double pMin, out double pMax);

        /// <summary>
        /// Метод AttachTo
        /// </summary>
        [DispId(102)]
        [MethodImpl(MethodImplOptions.InternalCall, MethodCodeType = MethodCodeType.Runtime)]
        void AttachTo(
            [In] ref double pData, 
            [In] ref byte pMask, 
            [In] uint nCount);

        /// <summary>
        /// Метод Add
        /// </summary>
        [DispId(103)]
        [MethodImpl(MethodImplOptions.InternalCall, MethodCodeType = MethodCodeType.Runtime)]
        void Add([In, MarshalAs(UnmanagedType.Interface)] DoubleArray pSrc);

        /// <summary>
        /// Метод AddSafeArray
        /// </summary>
        [DispId(104)]
        [MethodImpl(MethodImplOptions.InternalCall, MethodCodeType = MethodCodeType.Runtime)]
        void AddSafeArray(
            [In, MarshalAs(UnmanagedType.Struct)] object safeArray);

        /// <summary>
        /// Метод Fill
        /// </summary>
        [DispId(105)]
        [MethodImpl(MethodImplOptions.InternalCall, MethodCodeType = MethodCodeType.Runtime)]
        void Fill([In] double val);

        /// <summary>
        /// Метод MaskNan
        /// </summary>
        [DispId(106)]
        [MethodImpl(MethodImplOptions.InternalCall, MethodCodeType = MethodCodeType.Runtime)]
        void MaskNan();

        /// <summary>
        /// Метод GetMinMaxAvg
        /// </summary>
        [DispId(107)]
        [MethodImpl(MethodImplOptions.InternalCall, MethodCodeType = MethodCodeType.Runtime)]
        void GetMinMaxAvg(
            [In] uint nStart, 
            [In] uint nCount, 
            out double pMin, 
            out double pMax, 
            out double pAvg);

        /// <summary>
        /// Метод ToSafeArray
        /// </summary>
        [DispId(108)]
        [MethodImpl(MethodImplOptions.InternalCall, MethodCodeType = MethodCodeType.Runtime)]
        [return: MarshalAs(UnmanagedType.Struct)]
        object ToSafeArray();

        /// <summary>
        /// Метод Remove
        /// </summary>
        [DispId(109)]
        [MethodImpl(MethodImplOptions.InternalCall, MethodCodeType = MethodCodeType.Runtime)]
        void Remove([In] uint nStart, [In] uint nCount);

        #endregion
    }

    /// <summary>
    /// Определение класса IDrawStyle
    /// Guid: 81B1409B-757A-4961-A35A-9A082939655C
    /// </summary>
    [ComImport,
    Guid("81B1409B-757A-4961-A35A-9A082939655C"),
    TypeLibType(TypeLibTypeFlags.FDual | TypeLibTypeFlags.FDispatchable),
    InterfaceType(ComInterfaceType.InterfaceIsDual)]
    public interface IDrawStyle
    {

        #region Методы

        /// <summary>
        /// Метод Clone
        /// </summary>
        [DispId(8)]
        [MethodImpl(MethodImplOptions.InternalCall, MethodCodeType = MethodCodeType.Runtime)]
        [return: MarshalAs(UnmanagedType.Interface)]
        DrawStyle Clone();

        /// <summary>
        /// Метод ShowEditDialog
        /// </summary>
        [DispId(9)]
        [MethodImpl(MethodImplOptions.InternalCall, MethodCodeType = MethodCodeType.Runtime)]
        bool ShowEditDialog(
            [In, ComAliasName("Components3.ULONG_PTR")] uint hwndParent);

        #endregion
    }

    /// <summary>
    /// Определение класса IElementLayer
    /// Guid: E11FB671-7F1F-4907-B98A-FCB04C15EBA2
    /// </summary>
    [ComImport,
    Guid("E11FB671-7F1F-4907-B98A-FCB04C15EBA2"),
    TypeLibType(TypeLibTypeFlags.FDual | TypeLibTypeFlags.FDispatchable),
    InterfaceType(ComInterfaceType.InterfaceIsDual)]
    public interface IElementLayer : IGraphicsLayer
    {

        #region Методы

        /// <summary>
        /// Метод Redraw
        /// </summary>
        [DispId(1000)]
        [MethodImpl(MethodImplOptions.InternalCall, MethodCodeType = MethodCodeType.Runtime)]
        void Redraw([In] ref GraphicsDrawInfo pDrawInfo);

        /// <summary>
        /// Метод OnMouseEvent
        /// </summary>
        [DispId(1101)]
        [MethodImpl(MethodImplOptions.InternalCall, MethodCodeType = MethodCodeType.Runtime)]
        bool OnMouseEvent(
            [In, ComAliasName("Components3.ULONG_PTR")] uint hwndGraphics, 
            [In] eMouseEvent nEvent, 
            [In] int nButton, 
            [In] tagPOINT ptClient);

        /// <summary>
        /// Метод AddElement
        /// </summary>
        [DispId(22)]
        [MethodImpl(MethodImplOptions.InternalCall, MethodCodeType = MethodCodeType.Runtime)]
        uint AddElement(
            [In, MarshalAs(UnmanagedType.Interface)] IGraphicsElement pElem);

        /// <summary>
        /// Метод RemoveElement
        /// </summary>
        [DispId(23)]
        [MethodImpl(MethodImplOptions.InternalCall, MethodCodeType = MethodCodeType.Runtime)]
        void RemoveElement([In] uint index);

        /// <summary>
        /// Метод RemoveAllElements
        /// </summary>
        [DispId(24)]
        [MethodImpl(MethodImplOptions.InternalCall, MethodCodeType = MethodCodeType.Runtime)]
        void RemoveAllElements();

        /// <summary>
        /// Метод AddLine
        /// </summary>
        [DispId(51)]
        [MethodImpl(MethodImplOptions.InternalCall, MethodCodeType = MethodCodeType.Runtime)]
        uint AddLine(
            [In] double x1, 
            [In] double y1, 
            [In] double x2, 
            [In] double y2);

        /// <summary>
        /// Метод AddRectangle
        /// </summary>
        [DispId(52)]
        [MethodImpl(MethodImplOptions.InternalCall, MethodCodeType = MethodCodeType.Runtime)]
        uint AddRectangle(
            [In] double x1, 
            [In] double y1, 
            [In] double x2, 
            [In] double y2);

        /// <summary>
        /// Метод AddText
        /// </summary>
        [DispId(53)]
        [MethodImpl(MethodImplOptions.InternalCall, MethodCodeType = MethodCodeType.Runtime)]
        uint AddText(
            [In] double x1, 
            [In] double y1, 
            [In] double angle, 
            [In, MarshalAs(UnmanagedType.BStr)] string text);

        /// <summary>
        /// Метод AddCircle
        /// </summary>
        [DispId(54)]
        [MethodImpl(MethodImplOptions.InternalCall, MethodCodeType = MethodCodeType.Runtime)]
        uint AddCircle(
            [In] double x1, 
            [In] double y1, 
            [In] double Radius);

        #endregion
    }

    /// <summary>
    /// Определение класса IEnumSTATSTG
    /// Guid: 0000000D-0000-0000-C000-000000000046
    /// </summary>
    [ComImport,
    Guid("0000000D-0000-0000-C000-000000000046"),
    InterfaceType(ComInterfaceType.InterfaceIsIUnknown)]
    public interface IEnumSTATSTG
    {

        #region Методы

        /// <summary>
        /// Метод RemoteNext
        /// </summary>
        [MethodImpl(MethodImplOptions.InternalCall, MethodCodeType = MethodCodeType.Runtime)]
        void RemoteNext(
            [In] uint celt, 
            out tagSTATSTG rgelt, 
            out uint pceltFetched);

        /// <summary>
        /// Метод Skip
        /// </summary>
        [MethodImpl(MethodImplOptions.InternalCall, MethodCodeType = MethodCodeType.Runtime)]
        void Skip([In] uint celt);

        /// <summary>
        /// Метод Reset
        /// </summary>
        [MethodImpl(MethodImplOptions.InternalCall, MethodCodeType = MethodCodeType.Runtime)]
        void Reset();

        /// <summary>
        /// Метод Clone
        /// </summary>
        [MethodImpl(MethodImplOptions.InternalCall, MethodCodeType = MethodCodeType.Runtime)]
        void Clone([MarshalAs(UnmanagedType.Interface)] out IEnumSTATSTG ppenum);

        #endregion
    }

    /// <summary>
    /// Определение класса IErrorHandler
    /// Guid: 21A40119-0252-4E60-BDC2-879EED3AE164
    /// </summary>
    [ComImport,
    Guid("21A40119-0252-4E60-BDC2-879EED3AE164"),
    TypeLibType(TypeLibTypeFlags.FDual | TypeLibTypeFlags.FDispatchable),
    InterfaceType(ComInterfaceType.InterfaceIsDual)]
    public interface IErrorHandler
    {

        #region Методы

        /// <summary>
        /// Метод Error
        /// </summary>
        [DispId(121)]
        [MethodImpl(MethodImplOptions.InternalCall, MethodCodeType = MethodCodeType.Runtime)]
        void Error(
            [In] uint nCode, 
            [In, MarshalAs(UnmanagedType.BStr)] string szMessage);

        #endregion
    }

    /// <summary>
    /// Определение класса IErrorList
    /// Guid: 3A16EEC0-DAB4-4F8B-A97A-8664F75A99D6
    /// </summary>
    [ComImport,
    Guid("3A16EEC0-DAB4-4F8B-A97A-8664F75A99D6"),
    TypeLibType(TypeLibTypeFlags.FDual | TypeLibTypeFlags.FDispatchable),
    InterfaceType(ComInterfaceType.InterfaceIsDual)]
    public interface IErrorList : IErrorHandler
    {

        #region Методы IErrorHandler

        /// <summary>
        /// Метод Error
        /// </summary>
        [DispId(121)]
        [MethodImpl(MethodImplOptions.InternalCall, MethodCodeType = MethodCodeType.Runtime)]
        new void Error(
            [In] uint nCode, 
            [In, MarshalAs(UnmanagedType.BStr)] string szMessage);

        #endregion

        #region Новые методы

        /// <summary>
        /// Свойство At
        /// </summary>
        [DispId(2)]
        [MethodImpl(MethodImplOptions.InternalCall, MethodCodeType = MethodCodeType.Runtime)]
        [return: MarshalAs(UnmanagedType.Interface)]
        Error get_At([In] uint nIndex);

        /// <summary>
        /// Метод Clear
        /// </summary>
        [DispId(11)]
        [MethodImpl(MethodImplOptions.InternalCall, MethodCodeType = MethodCodeType.Runtime)]
        void Clear();

        /// <summary>
        /// Метод ErrorEx
        /// </summary>
        [DispId(204)]
        [MethodImpl(MethodImplOptions.InternalCall, MethodCodeType = MethodCodeType.Runtime)]
        void ErrorEx(
            [In] uint Code, 
            [In, MarshalAs(UnmanagedType.BStr)] string sErrorMessage, 
            [In, MarshalAs(UnmanagedType.BStr)] string sErrorSource, 
            [In] uint nLineNumber, 
            [In] bool IsWarning);

        #endregion
    }

    /// <summary>
    /// Определение класса IFastArray
    /// Guid: 4D52B086-3297-4E3B-BD3B-8DC98C30C0E2
    /// </summary>
    [ComImport,
    Guid("4D52B086-3297-4E3B-BD3B-8DC98C30C0E2"),
    TypeLibType(TypeLibTypeFlags.FDual | TypeLibTypeFlags.FDispatchable),
    InterfaceType(ComInterfaceType.InterfaceIsDual)]
    public interface IFastArray
    {

        #region Методы

        /// <summary>
        /// Метод InitFromArray
        /// </summary>
        [DispId(10)]
        [MethodImpl(MethodImplOptions.InternalCall, MethodCodeType = MethodCodeType.Runtime)]
        bool InitFromArray(
            [In, MarshalAs(UnmanagedType.Struct)] object saData, 
            [In, MarshalAs(UnmanagedType.Struct)] object BadValue);

        /// <summary>
        /// Метод Init
        /// </summary>
        [DispId(11)]
        [MethodImpl(MethodImplOptions.InternalCall, MethodCodeType = MethodCodeType.Runtime)]
        bool Init(
            [In] uint dim1, 
            [In] uint dim2, 
            [In] uint dim3, 
            [In] byte peldetroType, 
            [In, MarshalAs(UnmanagedType.Struct)] object BadValue);

        /// <summary>
        /// Метод Add
        /// </summary>
        [DispId(12)]
        [MethodImpl(MethodImplOptions.InternalCall, MethodCodeType = MethodCodeType.Runtime)]
        bool Add([In] uint dim1);

        /// <summary>
        /// Метод Reset
        /// </summary>
        [DispId(13)]
        [MethodImpl(MethodImplOptions.InternalCall, MethodCodeType = MethodCodeType.Runtime)]
        void Reset();

        /// <summary>
        /// Метод NormalizeLastDim
        /// </summary>
        [DispId(14)]
        [MethodImpl(MethodImplOptions.InternalCall, MethodCodeType = MethodCodeType.Runtime)]
        void NormalizeLastDim();

        /// <summary>
        /// Метод ExpandLastDim
        /// </summary>
        [DispId(15)]
        [MethodImpl(MethodImplOptions.InternalCall, MethodCodeType = MethodCodeType.Runtime)]
        void ExpandLastDim();

        /// <summary>
        /// Метод MinMax
        /// </summary>
        [DispId(101)]
        [MethodImpl(MethodImplOptions.InternalCall, MethodCodeType = MethodCodeType.Runtime)]
        void MinMax(out double pMin, out double pMax);

        /// <summary>
        /// Метод MulAddD
        /// </summary>
        [DispId(102)]
        [MethodImpl(MethodImplOptions.InternalCall, MethodCodeType = MethodCodeType.Runtime)]
        void MulAddD([In] double nMul, [In] double nOff);

        /// <summary>
        /// Метод MulAddF
        /// </summary>
        [DispId(103)]
        [MethodImpl(MethodImplOptions.InternalCall, MethodCodeType = MethodCodeType.Runtime)]
        void MulAddF([In] float nMul, [In] float nOff);

        /// <summary>
        /// Метод SumD
        /// </summary>
        [DispId(104)]
        [MethodImpl(MethodImplOptions.InternalCall, MethodCodeType = MethodCodeType.Runtime)]
        bool SumD(
            [In] uint dimIndex, 
            [In, MarshalAs(UnmanagedType.Interface)] FastArray dest);

        /// <summary>
        /// Метод SumF
        /// </summary>
        [DispId(105)]
        [MethodImpl(MethodImplOptions.InternalCall, MethodCodeType = MethodCodeType.Runtime)]
        bool SumF(
            [In] uint dimIndex, 
            [In, MarshalAs(UnmanagedType.Interface)] FastArray dest);

        /// <summary>
        /// Метод DataDouble
        /// </summary>
        [DispId(201)]
        [MethodImpl(MethodImplOptions.InternalCall, MethodCodeType = MethodCodeType.Runtime)]
        double DataDouble([In] uint dim1, [In] uint dim2, [In] uint dim3);

        /// <summary>
        /// Метод DataVarTime
        /// </summary>
        [DispId(202)]
        [MethodImpl(MethodImplOptions.InternalCall, MethodCodeType = MethodCodeType.Runtime)]
        double DataVarTime([In] uint dim1, [In] uint dim2, [In] uint dim3);

        /// <summary>
        /// Метод DataLong
        /// </summary>
        [DispId(203)]
        [MethodImpl(MethodImplOptions.InternalCall, MethodCodeType = MethodCodeType.Runtime)]
        int DataLong([In] uint dim1, [In] uint dim2, [In] uint dim3);

        /// <summary>
        /// Метод MergeFrom
        /// </summary>
        [DispId(301)]
        [MethodImpl(MethodImplOptions.InternalCall, MethodCodeType = MethodCodeType.Runtime)]
        bool MergeFrom(
            [In, MarshalAs(UnmanagedType.Interface)] FastArray fa1, 
            [In, MarshalAs(UnmanagedType.Interface)] FastArray fa2, 
            [In, MarshalAs(UnmanagedType.Interface)] FastArray fa3, 
            [In, MarshalAs(UnmanagedType.Interface)] FastArray fa4);

        /// <summary>
        /// Метод Extract
        /// </summary>
        [DispId(302)]
        [MethodImpl(MethodImplOptions.InternalCall, MethodCodeType = MethodCodeType.Runtime)]
        bool Extract(
            [In] uint start1, 
            [In] uint end1, 
            [In] uint start2, 
            [In] uint end2, 
            [In] uint start3, 
            [In] uint end3, 
            [In, MarshalAs(UnmanagedType.Interface)] FastArray faDest);

        /// <summary>
        /// Метод ExtractDa
        /// </summary>
        [DispId(303)]
        [MethodImpl(MethodImplOptions.InternalCall, MethodCodeType = MethodCodeType.Runtime)]
        bool ExtractDa(
            [In] uint start1, 
            [In] uint end1, 
            [In] uint start2, 
            [In] uint end2, 
            [In] uint start3, 
            [In] uint end3, 
            [In, MarshalAs(UnmanagedType.Interface)] DoubleArray dest, 
            [In] uint destStart);

        /// <summary>
        /// Метод ToSafeArray
        /// </summary>
        [DispId(304)]
        [MethodImpl(MethodImplOptions.InternalCall, MethodCodeType = MethodCodeType.Runtime)]
        [return: MarshalAs(UnmanagedType.Struct)]
        object ToSafeArray(
            [In, MarshalAs(UnmanagedType.Struct)] object BadValue);

        /// <summary>
        /// Метод ApplyMask
        /// </summary>
        [DispId(305)]
        [MethodImpl(MethodImplOptions.InternalCall, MethodCodeType = MethodCodeType.Runtime)]
        void ApplyMask(
            [In, MarshalAs(UnmanagedType.Struct)] object saByteMask);

        /// <summary>
        /// Метод AvgF
        /// </summary>
        [DispId(306)]
        [MethodImpl(MethodImplOptions.InternalCall, MethodCodeType = MethodCodeType.Runtime)]
        bool AvgF(
            [In] uint dimIndex, 
            [In] uint averagingFactor, 
            [In, MarshalAs(UnmanagedType.Interface)] FastArray dest);

        /// <summary>
        /// Метод AvgD
        /// </summary>
        [DispId(307)]
        [MethodImpl(MethodImplOptions.InternalCall, MethodCodeType = MethodCodeType.Runtime)]
        bool AvgD(
            [In] uint dimIndex, 
            [In] uint averagingFactor, 
            [In, MarshalAs(UnmanagedType.Interface)] FastArray dest);

        /// <summary>
        /// Метод SetData
        /// </summary>
        [DispId(309)]
        [MethodImpl(MethodImplOptions.InternalCall, MethodCodeType = MethodCodeType.Runtime)]
        void SetData(
            [In] uint nPosition, 
            [In] uint nCount, 
            [In, ComAliasName("Components3.UINT_PTR")] uint pDataPtr);

        #endregion
        /// <summary>
        /// This read-only property is declared last in the interface, after the methods region. In
        /// a ComImport interface the runtime assigns vtable slots in declaration order, so its
        /// getter takes the slot right after SetData. Moving this declaration, or inserting members
        /// above it, shifts every later slot and makes the early-bound call reach a different
        /// native function. Unlike the other members, it carries no DispId, so the block above
        /// keeps its dispatch ids while this getter relies only on its position. Its type matches
        /// the BadValue arguments taken by InitFromArray, Init and ToSafeArray: an object carried
        /// as a VARIANT. No setter is declared, so managed code can read this value but cannot
        /// assign it through this property.
        /// </summary>
        object BadValue
        {
            // The getter has no managed body. InternalCall with MethodCodeType.Runtime makes the
            // runtime route the call through its COM interop stub to the native object, so the
            // attributes here must stay paired with the declaration. The return value is
            // marshalled with UnmanagedType.Struct, which converts the native VARIANT into a
            // managed object. Depending on what the VARIANT holds, the caller may get a boxed
            // value, a string, null, or another COM object, and should check the runtime type
            // before casting.
            [MethodImpl(MethodImplOptions.InternalCall, MethodCodeType = MethodCodeType.Runtime)]
            [return: MarshalAs(UnmanagedType.Struct)]
            get;
        }
    }
}
