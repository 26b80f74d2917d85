// Coclass interfaces: the type callers name and create (new X() makes an XClass through CoClass).
// Each carries the Guid of its default interface, as its class lists it first.
namespace Components3
{
    using System;
    using System.Runtime.CompilerServices;
    using System.Runtime.InteropServices;

    /// <summary>
    /// Adds nothing to IAsciiCommunicator, so its members are changed there.
    /// </summary>
    [ComImport, Guid("55789001-B758-4AE7-BDBA-64B8696C2191"), CoClass(typeof(AsciiCommunicatorClass))]
    public interface AsciiCommunicator : IAsciiCommunicator
    {
    }

    /// <summary>
    /// Also inherits IAxisEvents_Event, so OnMouseEvent, OnViewChanged and OnLoadCustomLabels
    /// handlers can be attached straight to an Axis and reach IAxisEvents_EventProvider.
    /// </summary>
    [ComImport, Guid("B3417373-1167-45A9-96DF-9809DF388953"), CoClass(typeof(AxisClass))]
    public interface Axis : IAxis, IAxisEvents_Event
    {
    }

    /// <summary>
    /// All members come from IBeamCheck.
    /// </summary>
    [ComImport, Guid("1C56F466-31A2-4333-946D-8EA264BEA60F"), CoClass(typeof(BeamCheckClass))]
    public interface BeamCheck : IBeamCheck
    {
    }

    /// <summary>
    /// All members come from IComPort.
    /// </summary>
    [ComImport, Guid("5B6C5A28-1DA4-4821-A0E8-D1E5C855CB26"), CoClass(typeof(ComPortClass))]
    public interface ComPort : IComPort
    {
    }

    /// <summary>
    /// All members come from IComPortScanner.
    /// </summary>
    [ComImport, Guid("D2A3304D-051A-4EBE-A116-251B288ECA33"), CoClass(typeof(ComPortScannerClass))]
    public interface ComPortScanner : IComPortScanner
    {
    }

    /// <summary>
    /// Its default interface is ICommunicationStreamRS232, whose name does not follow the coclass
    /// name, so search for that interface when changing members.
    /// </summary>
    [ComImport, Guid("65D96BE3-835C-4127-890F-6107A7E0ADA8"), CoClass(typeof(CommStreamWrapperClass))]
    public interface CommStreamWrapper : ICommunicationStreamRS232
    {
    }

    /// <summary>
    /// All members come from ICompass.
    /// </summary>
    [ComImport, Guid("5EBFE3C1-552D-4B0C-98CF-386D5F26451E"), CoClass(typeof(CompassClass))]
    public interface Compass : ICompass
    {
    }

    /// <summary>
    /// All members come from IConnectionScanner.
    /// </summary>
    [ComImport, Guid("3E41F117-E3DF-4BD5-812F-01C7C116E6C2"), CoClass(typeof(ConnectionScannerClass))]
    public interface ConnectionScanner : IConnectionScanner
    {
    }

    /// <summary>
    /// All members come from IContourElement.
    /// </summary>
    [ComImport, Guid("A71D62F7-F5A9-4458-A394-05321838DA2A"), CoClass(typeof(ContourElementClass))]
    public interface ContourElement : IContourElement
    {
    }

    /// <summary>
    /// All members come from IContourLayer.
    /// </summary>
    [ComImport, Guid("7BD8B002-8AA4-43C4-B2CE-EDF33D6AA7F6"), CoClass(typeof(ContourLayerClass))]
    public interface ContourLayer : IContourLayer
    {
    }

    /// <summary>
    /// All members come from IDiagPropertyBrowser.
    /// </summary>
    [ComImport, Guid("428A2886-CD32-42F0-8A11-C18FF53F422B"), CoClass(typeof(DiagPropertyBrowserClass))]
    public interface DiagPropertyBrowser : IDiagPropertyBrowser
    {
    }

    /// <summary>
    /// All members come from IDiagValueInfo.
    /// </summary>
    [ComImport, Guid("7A676E0E-A1CF-4298-AAD8-71566959187A"), CoClass(typeof(DiagValueInfoClass))]
    public interface DiagValueInfo : IDiagValueInfo
    {
    }

    /// <summary>
    /// All members come from IDoubleArray.
    /// </summary>
    [ComImport, Guid("9EFA5EAD-049B-4325-AFBA-898284E7E05A"), CoClass(typeof(DoubleArrayClass))]
    public interface DoubleArray : IDoubleArray
    {
    }

    /// <summary>
    /// All members come from IDrawStyle.
    /// </summary>
    [ComImport, Guid("81B1409B-757A-4961-A35A-9A082939655C"), CoClass(typeof(DrawStyleClass))]
    public interface DrawStyle : IDrawStyle
    {
    }

    /// <summary>
    /// All members come from IElementLayer.
    /// </summary>
    [ComImport, Guid("E11FB671-7F1F-4907-B98A-FCB04C15EBA2"), CoClass(typeof(ElementLayerClass))]
    public interface ElementLayer : IElementLayer
    {
    }

    /// <summary>
    /// All members come from IErrorList.
    /// </summary>
    [ComImport, Guid("3A16EEC0-DAB4-4F8B-A97A-8664F75A99D6"), CoClass(typeof(ErrorListClass))]
    public interface ErrorList : IErrorList
    {
    }

    /// <summary>
    /// All members come from IFastArray.
    /// </summary>
    [ComImport, Guid("4D52B086-3297-4E3B-BD3B-8DC98C30C0E2"), CoClass(typeof(FastArrayClass))]
    public interface FastArray : IFastArray
    {
    }

    /// <summary>
    /// Named File, so a source file that imports both Components3 and System.IO must qualify the
    /// name. Its members come from IFile.
    /// </summary>
    [ComImport, Guid("EFD1C118-867D-452F-AEE5-FB6E452285EA"), CoClass(typeof(FileClass))]
    public interface File : IFile
    {
    }

    /// <summary>
    /// All members come from IFirmwareLoader.
    /// </summary>
    [ComImport, Guid("919B04DF-FBC9-402A-9BB4-87550C971383"), CoClass(typeof(FirmwareLoaderClass))]
    public interface FirmwareLoader : IFirmwareLoader
    {
    }

    /// <summary>
    /// Also inherits IGraphicsEvents_Event, so the OnMouseEvent, OnUserZoom, OnUserScroll and
    /// OnLimitsChanged handlers go through IGraphicsEvents_EventProvider.
    /// </summary>
    [ComImport, Guid("D8D04C3B-8B4E-4386-8162-E22E37004F4B"), CoClass(typeof(GraphicsContainerClass))]
    public interface GraphicsContainer : IGraphicsContainer, IGraphicsEvents_Event
    {
    }

    /// <summary>
    /// All members come from IGraphicsLayers.
    /// </summary>
    [ComImport, Guid("63FBDB0C-E1F4-44D4-AFBD-8783CA1070EC"), CoClass(typeof(GraphicsLayersClass))]
    public interface GraphicsLayers : IGraphicsLayers
    {
    }

    /// <summary>
    /// Also inherits IGraphicsLegendEvents_Event for OnLegendEvent, whose sender parameter is typed
    /// as this interface.
    /// </summary>
    [ComImport, Guid("9392EE99-F0AC-4DBC-B02E-18F879BAC26A"), CoClass(typeof(GraphicsLegendClass))]
    public interface GraphicsLegend : IGraphicsLegend, IGraphicsLegendEvents_Event
    {
    }

    /// <summary>
    /// All members come from IGraphicsView.
    /// </summary>
    [ComImport, Guid("22C5783A-F287-4A8F-91E2-E1BF86F4F0D9"), CoClass(typeof(GraphicsViewClass))]
    public interface GraphicsView : IGraphicsView
    {
    }

    /// <summary>
    /// All members come from IMiniPingSysInfo.
    /// </summary>
    [ComImport, Guid("FA8DBE6B-35BF-4708-A31F-8EE86B13CA37"), CoClass(typeof(MiniPingSysInfoClass))]
    public interface MiniPingSysInfo : IMiniPingSysInfo
    {
    }

    /// <summary>
    /// All members come from IMiniPingWriter.
    /// </summary>
    [ComImport, Guid("4B7B366D-348C-4251-8F77-74E3C9332DB7"), CoClass(typeof(MiniPingWriterClass))]
    public interface MiniPingWriter : IMiniPingWriter
    {
    }

    /// <summary>
    /// Also inherits IMouseInputManagerEvents_Event, so OnDragCommand and OnDragRightClick handlers
    /// go through IMouseInputManagerEvents_EventProvider.
    /// </summary>
    [ComImport, Guid("0F396A65-64CA-4629-8BED-24244C03F171"), CoClass(typeof(MouseInputManagerClass))]
    public interface MouseInputManager : IMouseInputManager, IMouseInputManagerEvents_Event
    {
    }

    /// <summary>
    /// All members come from IObjectCollectionC3.
    /// </summary>
    [ComImport, Guid("FC597054-FF63-4538-B258-4551C0F27BED"), CoClass(typeof(ObjectCollectionC3Class))]
    public interface ObjectCollectionC3 : IObjectCollectionC3
    {
    }

    /// <summary>
    /// All members come from IPacketLog.
    /// </summary>
    [ComImport, Guid("9979C03B-A718-4E0F-B3AD-B83B26511FE8"), CoClass(typeof(PacketLogClass))]
    public interface PacketLog : IPacketLog
    {
    }

    /// <summary>
    /// All members come from IPacketLogRecord.
    /// </summary>
    [ComImport, Guid("726EE221-8CC4-4627-A648-8C45AE75AD34"), CoClass(typeof(PacketLogRecordClass))]
    public interface PacketLogRecord : IPacketLogRecord
    {
    }

    /// <summary>
    /// All members come from IParaniBtModemDriver.
    /// </summary>
    [ComImport, Guid("BE0DF84B-CC03-4352-94FF-C79F54EFB797"), CoClass(typeof(ParaniBtModemDriverClass))]
    public interface ParaniBtModemDriver : IParaniBtModemDriver
    {
    }

    /// <summary>
    /// All members come from IPeldetroFixedValue.
    /// </summary>
    [ComImport, Guid("EB824D9B-FB8F-4BAE-B4F1-AEABF10F8B10"), CoClass(typeof(PeldetroFixedValueClass))]
    public interface PeldetroFixedValue : IPeldetroFixedValue
    {
    }

    /// <summary>
    /// All members come from IPeldetroStructureDefSet.
    /// </summary>
    [ComImport, Guid("86DE3C85-B6AA-4B79-AB73-49CEBCC3DAB9"), CoClass(typeof(PeldetroStructureDefSetClass))]
    public interface PeldetroStructureDefSet : IPeldetroStructureDefSet
    {
    }

    /// <summary>
    /// Its default interface is IPeldetroStructureDef, not an interface named after
    /// PeldetroTypeDef.
    /// </summary>
    [ComImport, Guid("080C63E9-B7B2-4985-97BD-D560564E24DB"), CoClass(typeof(PeldetroTypeDefClass))]
    public interface PeldetroTypeDef : IPeldetroStructureDef
    {
    }

    /// <summary>
    /// All members come from IPeldetroUnit.
    /// </summary>
    [ComImport, Guid("C078FC4C-E0FD-4AE4-B11D-B2E1B6A0163F"), CoClass(typeof(PeldetroUnitClass))]
    public interface PeldetroUnit : IPeldetroUnit
    {
    }

    /// <summary>
    /// All members come from IPipe.
    /// </summary>
    [ComImport, Guid("C679479D-8238-4E9C-A58E-36E5EEA2AE11"), CoClass(typeof(PipeClass))]
    public interface Pipe : IPipe
    {
    }

    /// <summary>
    /// All members come from IPlatform.
    /// </summary>
    [ComImport, Guid("F46A324D-AF0D-409E-801C-DA456DADD417"), CoClass(typeof(PlatformClass))]
    public interface Platform : IPlatform
    {
    }

    /// <summary>
    /// All members come from IPolygonElement.
    /// </summary>
    [ComImport, Guid("EAA2932A-764F-4B58-9DDB-3AC11FF38FE0"), CoClass(typeof(PolygonElementClass))]
    public interface PolygonElement : IPolygonElement
    {
    }

    /// <summary>
    /// All members come from IPolylineElement.
    /// </summary>
    [ComImport, Guid("FC1EA5F4-9216-4B0E-AC3F-9628112782BD"), CoClass(typeof(PolylineElementClass))]
    public interface PolylineElement : IPolylineElement
    {
    }

    /// <summary>
    /// All members come from IRectangleElement.
    /// </summary>
    [ComImport, Guid("12419B57-F747-4EA7-BC3B-67B4439FCFBF"), CoClass(typeof(RectangleElementClass))]
    public interface RectangleElement : IRectangleElement
    {
    }

    /// <summary>
    /// All members come from IStorageFolder.
    /// </summary>
    [ComImport, Guid("F1296702-0F70-443D-92D9-4F6DF0651473"), CoClass(typeof(StorageFolderClass))]
    public interface StorageFolder : IStorageFolder
    {
    }

    /// <summary>
    /// All members come from ITextDataReader.
    /// </summary>
    [ComImport, Guid("8D1825CB-B1A3-4549-AE1B-AA16BA07FEB5"), CoClass(typeof(TextDataReaderClass))]
    public interface TextDataReader : ITextDataReader
    {
    }

    /// <summary>
    /// All members come from ITextElement.
    /// </summary>
    [ComImport, Guid("7CB03863-E68E-46F5-9648-F0A401B2C3BC"), CoClass(typeof(TextElementClass))]
    public interface TextElement : ITextElement
    {
    }

    /// <summary>
    /// All members come from ITextOutputStream.
    /// </summary>
    [ComImport, Guid("6C793C24-C176-4AA4-BEA9-69EA6AB4234B"), CoClass(typeof(TextOutputStreamClass))]
    public interface TextOutputStream : ITextOutputStream
    {
    }

    /// <summary>
    /// All members come from ITextStyle.
    /// </summary>
    [ComImport, Guid("F2443CB4-0AD9-4990-8CDF-644034F92CD2"), CoClass(typeof(TextStyleClass))]
    public interface TextStyle : ITextStyle
    {
    }

    /// <summary>
    /// All members come from IWatch.
    /// </summary>
    [ComImport, Guid("46765E5A-2622-469A-96A1-F37DEDE75150"), CoClass(typeof(WatchClass))]
    public interface Watch : IWatch
    {
    }

    /// <summary>
    /// All members come from IWinPipe.
    /// </summary>
    [ComImport, Guid("646DE49E-20B3-4E26-AE4C-3B1D674B7207"), CoClass(typeof(WinPipeClass))]
    public interface WinPipe : IWinPipe
    {
    }

    /// <summary>
    /// All members come from IYdfColumn.
    /// </summary>
    [ComImport, Guid("5CF9F38D-E199-4A1D-BDAD-4D8E95A78417"), CoClass(typeof(YdfColumnClass))]
    public interface YdfColumn : IYdfColumn
    {
    }

    /// <summary>
    /// All members come from IYdfDataSession.
    /// </summary>
    [ComImport, Guid("545B2ACC-8B4D-495F-941E-EAE40E228174"), CoClass(typeof(YdfDataSessionClass))]
    public interface YdfDataSession : IYdfDataSession
    {
    }

    /// <summary>
    /// All members come from IYdfFastAccessor.
    /// </summary>
    [ComImport, Guid("F9D1F50B-008C-4708-8F95-8937644196CA"), CoClass(typeof(YdfFastAccessorClass))]
    public interface YdfFastAccessor : IYdfFastAccessor
    {
    }

    /// <summary>
    /// All members come from IYdfField.
    /// </summary>
    [ComImport, Guid("9A3C7809-09CD-46EE-85D4-85BAB796C087"), CoClass(typeof(YdfFieldClass))]
    public interface YdfField : IYdfField
    {
    }

    /// <summary>
    /// All members come from IYdfFieldData.
    /// </summary>
    [ComImport, Guid("8DD0D337-416E-4FAF-BB69-77AEE57322C7"), CoClass(typeof(YdfFieldDataClass))]
    public interface YdfFieldData : IYdfFieldData
    {
    }

    /// <summary>
    /// All members come from IYdfSample.
    /// </summary>
    [ComImport, Guid("A727D737-079E-4D71-B987-C996300439E3"), CoClass(typeof(YdfSampleClass))]
    public interface YdfSample : IYdfSample
    {
    }

    /// <summary>
    /// All members come from IYdfSampleStructure.
    /// </summary>
    [ComImport, Guid("AB1C5403-B703-42C0-A24C-8761B8698FEA"), CoClass(typeof(YdfSampleStructureClass))]
    public interface YdfSampleStructure : IYdfSampleStructure
    {
    }

    /// <summary>
    /// All members come from IYdfTable.
    /// </summary>
    [ComImport, Guid("DBFBB13C-B5CF-4D72-82C2-FADEEEC07FEF"), CoClass(typeof(YdfTableClass))]
    public interface YdfTable : IYdfTable
    {
    }

    /// <summary>
    /// All members come from IYdffAsyncLoader.
    /// </summary>
    [ComImport, Guid("62345CAA-C7F2-4552-935A-711EF5151258"), CoClass(typeof(YdffAsyncLoaderClass))]
    public interface YdffAsyncLoader : IYdffAsyncLoader
    {
    }

    /// <summary>
    /// All members come from IYdffDataReader.
    /// </summary>
    [ComImport, Guid("157D2539-7762-4AF1-BBEF-687DC3F7BE97"), CoClass(typeof(YdffDataReaderClass))]
    public interface YdffDataReader : IYdffDataReader
    {
    }

    /// <summary>
    /// All members come from IYfsMaster.
    /// </summary>
    [ComImport, Guid("C2D172A8-2515-4580-8621-31663FAFC473"), CoClass(typeof(YfsMasterClass))]
    public interface YfsMaster : IYfsMaster
    {
    }

    /// <summary>
    /// All members come from IYfwHeader.
    /// </summary>
    [ComImport, Guid("66E35850-4D58-420E-B272-29FA0A4AE7D9"), CoClass(typeof(YfwHeaderClass))]
    public interface YfwHeader : IYfwHeader
    {
    }

    /// <summary>
    /// All members come from IYgsClient.
    /// </summary>
    [ComImport, Guid("5BF35F61-976D-4727-A140-4202AE3CE3AC"), CoClass(typeof(YgsClientClass))]
    public interface YgsClient : IYgsClient
    {
    }

    /// <summary>
    /// All members come from IYgsGate.
    /// </summary>
    [ComImport, Guid("85FAA76B-26B0-4C23-A411-12F9F188F43F"), CoClass(typeof(YgsGateClass))]
    public interface YgsGate : IYgsGate
    {
    }

    /// <summary>
    /// All members come from IYioMaster.
    /// </summary>
    [ComImport, Guid("8D51E9E0-611F-48B6-8AD0-03DE096E1E97"), CoClass(typeof(YioMasterClass))]
    public interface YioMaster : IYioMaster
    {
    }

    /// <summary>
    /// All members come from IYosMonitor.
    /// </summary>
    [ComImport, Guid("5CD82FF2-61F8-416A-A78C-B9DBE63D524A"), CoClass(typeof(YosMonitorClass))]
    public interface YosMonitor : IYosMonitor
    {
    }

    /// <summary>
    /// All members come from IYssDataReader.
    /// </summary>
    [ComImport, Guid("E0B36B93-ADB8-47DC-A346-60384C08148F"), CoClass(typeof(YssDataReaderClass))]
    public interface YssDataReader : IYssDataReader
    {
    }

    /// <summary>
    /// All members come from IYssMaster.
    /// </summary>
    [ComImport, Guid("5CA36B98-D0C1-4994-8CE6-04F22F02D47F"), CoClass(typeof(YssMasterClass))]
    public interface YssMaster : IYssMaster
    {
    }

    /// <summary>
    /// All members come from IYssSensorInfo.
    /// </summary>
    [ComImport, Guid("0662A7C5-F26E-48FF-8B7A-63976F32C50F"), CoClass(typeof(YssSensorInfoClass))]
    public interface YssSensorInfo : IYssSensorInfo
    {
    }

    /// <summary>
    /// All members come from IYssStreamInfo.
    /// </summary>
    [ComImport, Guid("177B1DC3-2CF6-4D12-B57B-F6B17B54ABBF"), CoClass(typeof(YssStreamInfoClass))]
    public interface YssStreamInfo : IYssStreamInfo
    {
    }
}
