namespace Components3
{
    using System.Runtime.InteropServices;
    
    
    /// <summary>
    /// IYdfTable
    /// </summary>
    [System.Runtime.InteropServices.GuidAttribute("DBFBB13C-B5CF-4D72-82C2-FADEEEC07FEF")]
    [System.Runtime.InteropServices.TypeLibTypeAttribute(((short)(4160)))]
    [System.Runtime.InteropServices.ComImportAttribute()]
    public interface IYdfTable
    {
        
        /// <summary>
        /// Columns
        /// </summary>
        [System.Runtime.InteropServices.DispIdAttribute(2)]
        [return: System.Runtime.InteropServices.MarshalAsAttribute(System.Runtime.InteropServices.UnmanagedType.Interface)]
        Components3.YdfColumn get_Columns([System.Runtime.InteropServices.InAttribute()] uint index);
        
        /// <summary>
        /// ColumnName
        /// </summary>
        [System.Runtime.InteropServices.DispIdAttribute(3)]
        [return: System.Runtime.InteropServices.MarshalAsAttribute(System.Runtime.InteropServices.UnmanagedType.BStr)]
        string get_ColumnName([System.Runtime.InteropServices.InAttribute()] uint index);
        
        /// <summary>
        /// GetColumn
        /// </summary>
        [System.Runtime.InteropServices.DispIdAttribute(11)]
        [return: System.Runtime.InteropServices.MarshalAsAttribute(System.Runtime.InteropServices.UnmanagedType.Interface)]
        Components3.YdfColumn GetColumn([System.Runtime.InteropServices.InAttribute()] [System.Runtime.InteropServices.MarshalAsAttribute(System.Runtime.InteropServices.UnmanagedType.BStr)] string sFieldName, [System.Runtime.InteropServices.InAttribute()] uint index);
        
        /// <summary>
        /// BurstTables
        /// </summary>
        [System.Runtime.InteropServices.DispIdAttribute(21)]
        [return: System.Runtime.InteropServices.MarshalAsAttribute(System.Runtime.InteropServices.UnmanagedType.Interface)]
        Components3.YdfBurstTable get_BurstTables([System.Runtime.InteropServices.InAttribute()] [System.Runtime.InteropServices.MarshalAsAttribute(System.Runtime.InteropServices.UnmanagedType.Struct)] object index);
        
        /// <summary>
        /// BurstTableName
        /// </summary>
        [System.Runtime.InteropServices.DispIdAttribute(22)]
        [return: System.Runtime.InteropServices.MarshalAsAttribute(System.Runtime.InteropServices.UnmanagedType.BStr)]
        string get_BurstTableName([System.Runtime.InteropServices.InAttribute()] uint index);
        
        /// <summary>
        /// SubStructures
        /// </summary>
        [System.Runtime.InteropServices.DispIdAttribute(26)]
        [return: System.Runtime.InteropServices.MarshalAsAttribute(System.Runtime.InteropServices.UnmanagedType.Interface)]
        Components3.YdfSampleStructure get_SubStructures([System.Runtime.InteropServices.InAttribute()] [System.Runtime.InteropServices.MarshalAsAttribute(System.Runtime.InteropServices.UnmanagedType.Struct)] object index);
        
        /// <summary>
        /// SubStructureName
        /// </summary>
        [System.Runtime.InteropServices.DispIdAttribute(27)]
        [return: System.Runtime.InteropServices.MarshalAsAttribute(System.Runtime.InteropServices.UnmanagedType.BStr)]
        string get_SubStructureName([System.Runtime.InteropServices.InAttribute()] uint index);
        
        /// <summary>
        /// Load
        /// </summary>
        [System.Runtime.InteropServices.DispIdAttribute(32)]
        bool Load();
        
        /// <summary>
        /// Unload
        /// </summary>
        [System.Runtime.InteropServices.DispIdAttribute(33)]
        bool Unload();
        
        /// <summary>
        /// GetColumnIndex
        /// </summary>
        [System.Runtime.InteropServices.DispIdAttribute(42)]
        int GetColumnIndex([System.Runtime.InteropServices.InAttribute()] [System.Runtime.InteropServices.MarshalAsAttribute(System.Runtime.InteropServices.UnmanagedType.BStr)] string sFieldName, [System.Runtime.InteropServices.InAttribute()] uint FieldIndex);
        
        /// <summary>
        /// GetBurstIndex
        /// </summary>
        [System.Runtime.InteropServices.DispIdAttribute(43)]
        int GetBurstIndex([System.Runtime.InteropServices.InAttribute()] [System.Runtime.InteropServices.MarshalAsAttribute(System.Runtime.InteropServices.UnmanagedType.BStr)] string burstName);
        
        /// <summary>
        /// GetVarArray
        /// </summary>
        [System.Runtime.InteropServices.DispIdAttribute(44)]
        [return: System.Runtime.InteropServices.MarshalAsAttribute(System.Runtime.InteropServices.UnmanagedType.Struct)]
        object GetVarArray([System.Runtime.InteropServices.InAttribute()] [System.Runtime.InteropServices.MarshalAsAttribute(System.Runtime.InteropServices.UnmanagedType.BStr)] string sFieldName, [System.Runtime.InteropServices.InAttribute()] int nFieldIndex, [System.Runtime.InteropServices.InAttribute()] [System.Runtime.InteropServices.MarshalAsAttribute(System.Runtime.InteropServices.UnmanagedType.BStr)] string sUnitName, [System.Runtime.InteropServices.InAttribute()] uint nSampleIndex, [System.Runtime.InteropServices.InAttribute()] uint nSampleCount);
        
        /// <summary>
        /// GetBurstArray
        /// </summary>
        [System.Runtime.InteropServices.DispIdAttribute(45)]
        [return: System.Runtime.InteropServices.MarshalAsAttribute(System.Runtime.InteropServices.UnmanagedType.Struct)]
        object GetBurstArray([System.Runtime.InteropServices.InAttribute()] [System.Runtime.InteropServices.MarshalAsAttribute(System.Runtime.InteropServices.UnmanagedType.Struct)] object burstIndex, [System.Runtime.InteropServices.InAttribute()] [System.Runtime.InteropServices.MarshalAsAttribute(System.Runtime.InteropServices.UnmanagedType.BStr)] string sFieldName, [System.Runtime.InteropServices.InAttribute()] int nFieldIndex, [System.Runtime.InteropServices.InAttribute()] [System.Runtime.InteropServices.MarshalAsAttribute(System.Runtime.InteropServices.UnmanagedType.BStr)] string sUnitName, [System.Runtime.InteropServices.InAttribute()] uint nStartBurst, [System.Runtime.InteropServices.InAttribute()] uint nBurstCount);
        
        /// <summary>
        /// GetAccessor
        /// </summary>
        [System.Runtime.InteropServices.DispIdAttribute(51)]
        [return: System.Runtime.InteropServices.MarshalAsAttribute(System.Runtime.InteropServices.UnmanagedType.Interface)]
        Components3.YdfFastAccessor GetAccessor([System.Runtime.InteropServices.InAttribute()] [System.Runtime.InteropServices.MarshalAsAttribute(System.Runtime.InteropServices.UnmanagedType.BStr)] string sFieldName, [System.Runtime.InteropServices.InAttribute()] int nFieldIndex, [System.Runtime.InteropServices.InAttribute()] [System.Runtime.InteropServices.MarshalAsAttribute(System.Runtime.InteropServices.UnmanagedType.BStr)] string sUnitName, [System.Runtime.InteropServices.InAttribute()] byte destType);
        
        /// <summary>
        /// GetArray
        /// </summary>
        [System.Runtime.InteropServices.DispIdAttribute(52)]
        bool GetArray([System.Runtime.InteropServices.InAttribute()] [System.Runtime.InteropServices.MarshalAsAttribute(System.Runtime.InteropServices.UnmanagedType.Interface)] Components3.YdfFastAccessor pAccessor, [System.Runtime.InteropServices.InAttribute()] uint nStartSample, [System.Runtime.InteropServices.InAttribute()] uint nCount, [System.Runtime.InteropServices.InAttribute()] [System.Runtime.InteropServices.MarshalAsAttribute(System.Runtime.InteropServices.UnmanagedType.Interface)] Components3.FastArray pDestArray);
        
        /// <summary>
        /// GetBurstBySin
        /// </summary>
        [System.Runtime.InteropServices.DispIdAttribute(61)]
        [return: System.Runtime.InteropServices.MarshalAsAttribute(System.Runtime.InteropServices.UnmanagedType.Interface)]
        Components3.YdfBurstTable GetBurstBySin([System.Runtime.InteropServices.InAttribute()] ushort Sin);
        
        /// <summary>
        /// RemoveSamples
        /// </summary>
        [System.Runtime.InteropServices.DispIdAttribute(62)]
        bool RemoveSamples([System.Runtime.InteropServices.InAttribute()] uint nStartSample, [System.Runtime.InteropServices.InAttribute()] uint nCount);
        /// <summary>
        /// SampleCount is declared here, after RemoveSamples and before get_Samples, and its
        /// position matters. In a ComImport interface each member takes the next vtable slot in
        /// declaration order. Moving this property, adding a setter to it, or inserting any member
        /// above it shifts the slots that follow. Calls would then land on a different native
        /// method without any compile-time error.
        /// </summary>
        uint SampleCount
        {
            // The getter has no managed body, and InternalCall marks its implementation as
            // supplied by the runtime. The runtime forwards the call through the COM object's
            // vtable. The member does not use PreserveSig, so a failing HRESULT from the native
            // side reaches the caller as an exception rather than as a return value.
            [System.Runtime.CompilerServices.MethodImplAttribute(System.Runtime.CompilerServices.MethodImplOptions.InternalCall)]
            get;
        }
        /// <summary>
        /// C# cannot declare a named indexed property, so the Samples accessor is a plain method
        /// with SpecialName applied. It follows the same get_ naming as get_Columns and
        /// get_BurstTableName above. Its index is unsigned, so callers holding an int must convert
        /// it before the call, and a negative value cannot be passed through. The result is
        /// marshaled as an interface pointer, so callers receive the COM object itself. A null
        /// pointer from the native side arrives as null. This accessor occupies the slot between
        /// SampleCount and Loaded, so it must stay in this position.
        /// </summary>
        [System.Runtime.CompilerServices.SpecialNameAttribute()]
        [System.Runtime.CompilerServices.MethodImplAttribute(System.Runtime.CompilerServices.MethodImplOptions.InternalCall)]
        [return: System.Runtime.InteropServices.MarshalAsAttribute(System.Runtime.InteropServices.UnmanagedType.Interface)]
        YdfSample get_Samples([System.Runtime.InteropServices.InAttribute()] uint index);
        /// <summary>
        /// Loaded reports state through a bool with no MarshalAs. Under COM interop the default
        /// marshaling for that type is a VARIANT_BOOL, the same as for the bool results of Load and
        /// Unload above. Adding a MarshalAs that selects a different boolean form would change how
        /// many bytes are read from the native return.
        /// </summary>
        bool Loaded
        {
            // Loaded is the last slot of this interface. A new native method can be appended after
            // it without shifting SampleCount, get_Samples or any earlier member. Any other
            // insertion point moves every member declared below it.
            [System.Runtime.CompilerServices.MethodImplAttribute(System.Runtime.CompilerServices.MethodImplOptions.InternalCall)]
            get;
        }
    }
    
    /// <summary>
    /// IYdffAsyncLoader
    /// </summary>
    [System.Runtime.InteropServices.GuidAttribute("62345CAA-C7F2-4552-935A-711EF5151258")]
    [System.Runtime.InteropServices.TypeLibTypeAttribute(((short)(4160)))]
    [System.Runtime.InteropServices.ComImportAttribute()]
    public interface IYdffAsyncLoader
    {
        
        /// <summary>
        /// StartOpenFile
        /// </summary>
        [System.Runtime.InteropServices.DispIdAttribute(11)]
        void StartOpenFile([System.Runtime.InteropServices.InAttribute()] [System.Runtime.InteropServices.MarshalAsAttribute(System.Runtime.InteropServices.UnmanagedType.BStr)] string sPath, [System.Runtime.InteropServices.InAttribute()] uint nReadBufferSize);
        
        /// <summary>
        /// GetReadyFile
        /// </summary>
        [System.Runtime.InteropServices.DispIdAttribute(12)]
        [return: System.Runtime.InteropServices.MarshalAsAttribute(System.Runtime.InteropServices.UnmanagedType.Interface)]
        Components3.YdfDataSession GetReadyFile();
        
        /// <summary>
        /// GetState
        /// </summary>
        [System.Runtime.InteropServices.DispIdAttribute(13)]
        void GetState(out Components3.eAsyncJobState pState, out int pProgressKbytes, out int pTotalKbytes);
        
        /// <summary>
        /// Abort
        /// </summary>
        [System.Runtime.InteropServices.DispIdAttribute(14)]
        void Abort();
    }
    
    /// <summary>
    /// IYdffDataReader
    /// </summary>
    [System.Runtime.InteropServices.GuidAttribute("157D2539-7762-4AF1-BBEF-687DC3F7BE97")]
    [System.Runtime.InteropServices.TypeLibTypeAttribute(((short)(4160)))]
    [System.Runtime.InteropServices.ComImportAttribute()]
    public interface IYdffDataReader
    {
        
        /// <summary>
        /// OpenFile
        /// </summary>
        [System.Runtime.InteropServices.DispIdAttribute(11)]
        bool OpenFile([System.Runtime.InteropServices.InAttribute()] [System.Runtime.InteropServices.MarshalAsAttribute(System.Runtime.InteropServices.UnmanagedType.BStr)] string fileName);
        
        /// <summary>
        /// OpenStream
        /// </summary>
        [System.Runtime.InteropServices.DispIdAttribute(12)]
        bool OpenStream([System.Runtime.InteropServices.InAttribute()] [System.Runtime.InteropServices.MarshalAsAttribute(System.Runtime.InteropServices.UnmanagedType.Interface)] Components3.IStream pStream);
        
        /// <summary>
        /// ReadHeader
        /// </summary>
        [System.Runtime.InteropServices.DispIdAttribute(14)]
        bool ReadHeader();
        
        /// <summary>
        /// ReadData
        /// </summary>
        [System.Runtime.InteropServices.DispIdAttribute(15)]
        bool ReadData([System.Runtime.InteropServices.InAttribute()] bool loadData);
        
        /// <summary>
        /// Close
        /// </summary>
        [System.Runtime.InteropServices.DispIdAttribute(17)]
        void Close([System.Runtime.InteropServices.InAttribute()] bool discardData);
    }
    
    /// <summary>
    /// IYfsMaster
    /// </summary>
    [System.Runtime.InteropServices.GuidAttribute("C2D172A8-2515-4580-8621-31663FAFC473")]
    [System.Runtime.InteropServices.TypeLibTypeAttribute(((short)(4160)))]
    [System.Runtime.InteropServices.ComImportAttribute()]
    public interface IYfsMaster : Components3.IFsRecorder
    {
        
        /// <summary>
        /// EnumFiles
        /// </summary>
        [System.Runtime.InteropServices.DispIdAttribute(3)]
        bool EnumFiles([System.Runtime.InteropServices.InAttribute()] [System.Runtime.InteropServices.MarshalAsAttribute(System.Runtime.InteropServices.UnmanagedType.BStr)] string folder);
        
        /// <summary>
        /// FormatVolume
        /// </summary>
        [System.Runtime.InteropServices.DispIdAttribute(4)]
        bool FormatVolume();
        
        /// <summary>
        /// UploadFile
        /// </summary>
        [System.Runtime.InteropServices.DispIdAttribute(5)]
        bool UploadFile([System.Runtime.InteropServices.InAttribute()] [System.Runtime.InteropServices.MarshalAsAttribute(System.Runtime.InteropServices.UnmanagedType.BStr)] string szPath);
        
        /// <summary>
        /// DownloadFile
        /// </summary>
        [System.Runtime.InteropServices.DispIdAttribute(6)]
        bool DownloadFile([System.Runtime.InteropServices.InAttribute()] [System.Runtime.InteropServices.MarshalAsAttribute(System.Runtime.InteropServices.UnmanagedType.BStr)] string szName, [System.Runtime.InteropServices.InAttribute()] [System.Runtime.InteropServices.MarshalAsAttribute(System.Runtime.InteropServices.UnmanagedType.BStr)] string targetPath, [System.Runtime.InteropServices.InAttribute()] bool resume);
        
        /// <summary>
        /// Folders
        /// </summary>
        [System.Runtime.InteropServices.DispIdAttribute(16)]
        [return: System.Runtime.InteropServices.MarshalAsAttribute(System.Runtime.InteropServices.UnmanagedType.BStr)]
        string get_Folders([System.Runtime.InteropServices.InAttribute()] uint index);
        
        /// <summary>
        /// Init
        /// </summary>
        [System.Runtime.InteropServices.DispIdAttribute(20)]
        void Init([System.Runtime.InteropServices.InAttribute()] [System.Runtime.InteropServices.MarshalAsAttribute(System.Runtime.InteropServices.UnmanagedType.Interface)] Components3.YcpMaster pycp);
        
        /// <summary>
        /// UploadFile2
        /// </summary>
        [System.Runtime.InteropServices.DispIdAttribute(21)]
        bool UploadFile2([System.Runtime.InteropServices.InAttribute()] [System.Runtime.InteropServices.MarshalAsAttribute(System.Runtime.InteropServices.UnmanagedType.BStr)] string szPath, [System.Runtime.InteropServices.InAttribute()] [System.Runtime.InteropServices.MarshalAsAttribute(System.Runtime.InteropServices.UnmanagedType.BStr)] string targetName);
    }
    
    /// <summary>
    /// IYfwHeader
    /// </summary>
    [System.Runtime.InteropServices.GuidAttribute("66E35850-4D58-420E-B272-29FA0A4AE7D9")]
    [System.Runtime.InteropServices.TypeLibTypeAttribute(((short)(4160)))]
    [System.Runtime.InteropServices.ComImportAttribute()]
    public interface IYfwHeader
    {
        
        /// <summary>
        /// ImageOffset
        /// </summary>
        [System.Runtime.InteropServices.DispIdAttribute(4)]
        int get_ImageOffset([System.Runtime.InteropServices.InAttribute()] int index);
        
        /// <summary>
        /// ImageSize
        /// </summary>
        [System.Runtime.InteropServices.DispIdAttribute(5)]
        int get_ImageSize([System.Runtime.InteropServices.InAttribute()] int index);
        
        /// <summary>
        /// IsFirmware
        /// </summary>
        [System.Runtime.InteropServices.DispIdAttribute(6)]
        bool get_IsFirmware([System.Runtime.InteropServices.InAttribute()] int index);
        
        /// <summary>
        /// IsInitFile
        /// </summary>
        [System.Runtime.InteropServices.DispIdAttribute(7)]
        bool get_IsInitFile([System.Runtime.InteropServices.InAttribute()] int index);
        
        /// <summary>
        /// LoadFromFile
        /// </summary>
        [System.Runtime.InteropServices.DispIdAttribute(11)]
        bool LoadFromFile([System.Runtime.InteropServices.InAttribute()] [System.Runtime.InteropServices.MarshalAsAttribute(System.Runtime.InteropServices.UnmanagedType.BStr)] string filePath);
    }
    
    /// <summary>
    /// IYgsClient
    /// </summary>
    [System.Runtime.InteropServices.GuidAttribute("5BF35F61-976D-4727-A140-4202AE3CE3AC")]
    [System.Runtime.InteropServices.TypeLibTypeAttribute(((short)(4160)))]
    [System.Runtime.InteropServices.ComImportAttribute()]
    public interface IYgsClient
    {
        
        /// <summary>
        /// Init
        /// </summary>
        [System.Runtime.InteropServices.DispIdAttribute(10)]
        void Init([System.Runtime.InteropServices.InAttribute()] [System.Runtime.InteropServices.MarshalAsAttribute(System.Runtime.InteropServices.UnmanagedType.Interface)] Components3.YcpMaster pycp);
        
        /// <summary>
        /// EnumGates
        /// </summary>
        [System.Runtime.InteropServices.DispIdAttribute(11)]
        bool EnumGates();
        
        /// <summary>
        /// OpenGate
        /// </summary>
        [System.Runtime.InteropServices.DispIdAttribute(12)]
        [return: System.Runtime.InteropServices.MarshalAsAttribute(System.Runtime.InteropServices.UnmanagedType.Interface)]
        Components3.YgsGate OpenGate([System.Runtime.InteropServices.InAttribute()] [System.Runtime.InteropServices.MarshalAsAttribute(System.Runtime.InteropServices.UnmanagedType.BStr)] string sPort, [System.Runtime.InteropServices.InAttribute()] [System.Runtime.InteropServices.MarshalAsAttribute(System.Runtime.InteropServices.UnmanagedType.BStr)] string sPassword);
        
        /// <summary>
        /// Close
        /// </summary>
        [System.Runtime.InteropServices.DispIdAttribute(13)]
        void Close();
    }
    
    /// <summary>
    /// IYgsGate
    /// </summary>
    [System.Runtime.InteropServices.GuidAttribute("85FAA76B-26B0-4C23-A411-12F9F188F43F")]
    [System.Runtime.InteropServices.TypeLibTypeAttribute(((short)(4160)))]
    [System.Runtime.InteropServices.ComImportAttribute()]
    public interface IYgsGate : Components3.ICommunicationStreamRS232
    {
        
        /// <summary>
        /// ReadBuffer
        /// </summary>
        [System.Runtime.InteropServices.DispIdAttribute(101)]
        bool ReadBuffer(out byte buf, [System.Runtime.InteropServices.InAttribute()] uint nSize, out uint pRead);
        
        /// <summary>
        /// WriteBuffer
        /// </summary>
        [System.Runtime.InteropServices.DispIdAttribute(102)]
        bool WriteBuffer([System.Runtime.InteropServices.InAttribute()] ref byte buf, [System.Runtime.InteropServices.InAttribute()] uint nSize);
        
        /// <summary>
        /// ReadByteArray
        /// </summary>
        [System.Runtime.InteropServices.DispIdAttribute(103)]
        [return: System.Runtime.InteropServices.MarshalAsAttribute(System.Runtime.InteropServices.UnmanagedType.Struct)]
        object ReadByteArray([System.Runtime.InteropServices.InAttribute()] uint nSize);
        
        /// <summary>
        /// WriteByteArray
        /// </summary>
        [System.Runtime.InteropServices.DispIdAttribute(104)]
        bool WriteByteArray([System.Runtime.InteropServices.InAttribute()] [System.Runtime.InteropServices.MarshalAsAttribute(System.Runtime.InteropServices.UnmanagedType.Struct)] object byteArray);
        
        /// <summary>
        /// ReadByte
        /// </summary>
        [System.Runtime.InteropServices.DispIdAttribute(105)]
        int ReadByte();
        
        /// <summary>
        /// WriteByte
        /// </summary>
        [System.Runtime.InteropServices.DispIdAttribute(106)]
        bool WriteByte([System.Runtime.InteropServices.InAttribute()] byte val);
        
        /// <summary>
        /// ClearReadBuffer
        /// </summary>
        [System.Runtime.InteropServices.DispIdAttribute(113)]
        void ClearReadBuffer();
        
        /// <summary>
        /// FlushWriteBuffer
        /// </summary>
        [System.Runtime.InteropServices.DispIdAttribute(114)]
        void FlushWriteBuffer();
        
        /// <summary>
        /// WaitForData
        /// </summary>
        [System.Runtime.InteropServices.DispIdAttribute(115)]
        bool WaitForData([System.Runtime.InteropServices.InAttribute()] uint bytesToWait, [System.Runtime.InteropServices.InAttribute()] ushort nTimeoutInMs);
        
        /// <summary>
        /// ReadNow
        /// </summary>
        [System.Runtime.InteropServices.DispIdAttribute(116)]
        uint ReadNow(out byte pv, [System.Runtime.InteropServices.InAttribute()] uint cb);
        
        /// <summary>
        /// SetBreak
        /// </summary>
        [System.Runtime.InteropServices.DispIdAttribute(121)]
        void SetBreak([System.Runtime.InteropServices.InAttribute()] bool bBreak);
        
        /// <summary>
        /// SetCommOptions
        /// </summary>
        [System.Runtime.InteropServices.DispIdAttribute(123)]
        bool SetCommOptions([System.Runtime.InteropServices.InAttribute()] Parity Parity, [System.Runtime.InteropServices.InAttribute()] ushort dataBits, [System.Runtime.InteropServices.InAttribute()] ushort stopBits);
        
        /// <summary>
        /// Close
        /// </summary>
        [System.Runtime.InteropServices.DispIdAttribute(11)]
        void Close();
    }
    
    /// <summary>
    /// IYioMaster
    /// </summary>
    [System.Runtime.InteropServices.GuidAttribute("8D51E9E0-611F-48B6-8AD0-03DE096E1E97")]
    [System.Runtime.InteropServices.TypeLibTypeAttribute(((short)(4160)))]
    [System.Runtime.InteropServices.ComImportAttribute()]
    public interface IYioMaster
    {
        
        /// <summary>
        /// Init
        /// </summary>
        [System.Runtime.InteropServices.DispIdAttribute(1)]
        void Init([System.Runtime.InteropServices.InAttribute()] [System.Runtime.InteropServices.MarshalAsAttribute(System.Runtime.InteropServices.UnmanagedType.Interface)] Components3.YcpMaster pycp);
        
        /// <summary>
        /// EnumPins
        /// </summary>
        [System.Runtime.InteropServices.DispIdAttribute(3)]
        bool EnumPins();
        
        /// <summary>
        /// UpdateAll
        /// </summary>
        [System.Runtime.InteropServices.DispIdAttribute(13)]
        bool UpdateAll();
    }
    
    /// <summary>
    /// IYosMonitor
    /// </summary>
    [System.Runtime.InteropServices.GuidAttribute("5CD82FF2-61F8-416A-A78C-B9DBE63D524A")]
    [System.Runtime.InteropServices.TypeLibTypeAttribute(((short)(4160)))]
    [System.Runtime.InteropServices.ComImportAttribute()]
    public interface IYosMonitor
    {
        
        /// <summary>
        /// Init
        /// </summary>
        [System.Runtime.InteropServices.DispIdAttribute(1)]
        void Init([System.Runtime.InteropServices.InAttribute()] [System.Runtime.InteropServices.MarshalAsAttribute(System.Runtime.InteropServices.UnmanagedType.Interface)] Components3.YcpMaster pycp);
        
        /// <summary>
        /// GetTaskInfo
        /// </summary>
        [System.Runtime.InteropServices.DispIdAttribute(11)]
        void GetTaskInfo([System.Runtime.InteropServices.InAttribute()] uint nIndex, out short nPriority, [System.Runtime.InteropServices.MarshalAsAttribute(System.Runtime.InteropServices.UnmanagedType.BStr)] out string szName);
        
        /// <summary>
        /// GetTaskTimeArray
        /// </summary>
        [System.Runtime.InteropServices.DispIdAttribute(12)]
        [return: System.Runtime.InteropServices.MarshalAsAttribute(System.Runtime.InteropServices.UnmanagedType.Interface)]
        Components3.DoubleArray GetTaskTimeArray([System.Runtime.InteropServices.InAttribute()] uint nIndex);
        
        /// <summary>
        /// GetTaskStats
        /// </summary>
        [System.Runtime.InteropServices.DispIdAttribute(13)]
        void GetTaskStats([System.Runtime.InteropServices.InAttribute()] uint nIndex, out uint stackLevel, out double nPercent, out uint nCycles);
        
        /// <summary>
        /// SetStatInterval
        /// </summary>
        [System.Runtime.InteropServices.DispIdAttribute(21)]
        void SetStatInterval([System.Runtime.InteropServices.InAttribute()] uint ms);
        
        /// <summary>
        /// ReadTick
        /// </summary>
        [System.Runtime.InteropServices.DispIdAttribute(22)]
        void ReadTick(out bool bTasksUpdated, out bool bStatsUpdated);
        
        /// <summary>
        /// ResetStats
        /// </summary>
        [System.Runtime.InteropServices.DispIdAttribute(23)]
        void ResetStats();
    }
    
    /// <summary>
    /// IYssDataReader
    /// </summary>
    [System.Runtime.InteropServices.GuidAttribute("E0B36B93-ADB8-47DC-A346-60384C08148F")]
    [System.Runtime.InteropServices.TypeLibTypeAttribute(((short)(4160)))]
    [System.Runtime.InteropServices.ComImportAttribute()]
    public interface IYssDataReader
    {
        
        /// <summary>
        /// Init
        /// </summary>
        [System.Runtime.InteropServices.DispIdAttribute(11)]
        void Init([System.Runtime.InteropServices.InAttribute()] [System.Runtime.InteropServices.MarshalAsAttribute(System.Runtime.InteropServices.UnmanagedType.Interface)] Components3.YssMaster yss, [System.Runtime.InteropServices.InAttribute()] [System.Runtime.InteropServices.MarshalAsAttribute(System.Runtime.InteropServices.UnmanagedType.Interface)] Components3.YssSensorInfo SensorInfo, [System.Runtime.InteropServices.InAttribute()] [System.Runtime.InteropServices.MarshalAsAttribute(System.Runtime.InteropServices.UnmanagedType.Interface)] Components3.YdfDataSession DataSession);
        
        /// <summary>
        /// Start
        /// </summary>
        [System.Runtime.InteropServices.DispIdAttribute(12)]
        bool Start([System.Runtime.InteropServices.InAttribute()] [System.Runtime.InteropServices.MarshalAsAttribute(System.Runtime.InteropServices.UnmanagedType.Interface)] Components3.ErrorList pErrorList);
        
        /// <summary>
        /// ReadSamples
        /// </summary>
        [System.Runtime.InteropServices.DispIdAttribute(13)]
        bool ReadSamples();
        
        /// <summary>
        /// Stop
        /// </summary>
        [System.Runtime.InteropServices.DispIdAttribute(14)]
        bool Stop();
        
        /// <summary>
        /// StartEx
        /// </summary>
        [System.Runtime.InteropServices.DispIdAttribute(15)]
        bool StartEx([System.Runtime.InteropServices.InAttribute()] uint samplesToCollect, [System.Runtime.InteropServices.InAttribute()] bool restartIfSampling, [System.Runtime.InteropServices.InAttribute()] [System.Runtime.InteropServices.MarshalAsAttribute(System.Runtime.InteropServices.UnmanagedType.Interface)] Components3.ErrorList pErrorList);
        
        /// <summary>
        /// StartRecording
        /// </summary>
        [System.Runtime.InteropServices.DispIdAttribute(20)]
        bool StartRecording([System.Runtime.InteropServices.InAttribute()] [System.Runtime.InteropServices.MarshalAsAttribute(System.Runtime.InteropServices.UnmanagedType.BStr)] string filePath);
        
        /// <summary>
        /// StopRecording
        /// </summary>
        [System.Runtime.InteropServices.DispIdAttribute(21)]
        void StopRecording();
    }
}
