using System;
using System.Linq;

namespace Talrarel.BusinessLogic.Devices
{
    /// <summary>
    /// Pre-defined virtual channel shapes.
    /// </summary>
    public enum ChannelType
    {
        /// <summary>
        /// Open channel with an irregular shape.
        /// </summary>
        Irregular,
        /// <summary>
        /// Open trapezoidal channel.
        /// </summary>
        TrapezoidOpen,
        /// <summary>
        /// Closed trapezoidal channel.
        /// </summary>
        TrapezoidClosed,
        /// <summary>
        /// Round pipe.
        /// </summary>
        RoundPipe,
        /// <summary>
        /// Ellipse pipe.
        /// </summary>
        EllipsePipe,
        /// <summary>
        /// User defined irregular pipe.
        /// </summary>
        IrregularPipe,
        /// <summary>
        /// User defined channel with the couple of simple parameters.
        /// </summary>
        Equation,
        /// <summary>
        /// No virtual channel shape is defined.
        /// </summary>
        None
    }

    /// <summary>
    /// Meaning of the area-stage equation type.
    /// </summary>
    public enum AreaEquationType
    {
        /// <summary>
        /// The equation is A = (a2)(S^2) + (a1)(S) + a0
        /// </summary>
        Quadratic,
        /// <summary>
        /// The equation is A = a0 + (a1)(S ^ a2)
        /// </summary>
        Power
    }

    /// <summary>
    /// The IQ instrument type for the .iq file.
    /// </summary>
    public enum IqType
    {
        /// <summary>
        /// This file was recorded with an IQ Rev D, E, or GO Rev B instrument, or an IQ Plus Rev A instrument in Open Channel Mode.
        /// </summary>
        OpenChannel,
        /// <summary>
        /// This file was recorded with an IQpipe, IQ Plus Rev A instrument in Channel Mode, or Standard Mode.
        /// </summary>
        Pipe,
        /// <summary>
        /// This file was recorded with an IQ SL1500.
        /// </summary>
        SL1500 = 3,
        /// <summary>
        /// This file was recorded with an IQ SL500.
        /// </summary>
        SL500 = 4,
        /// <summary>
        /// This file was recorded with an IQ SL3000.
        /// </summary>
        SL3000 = 2,
        /// <summary>
        /// This file was recorded with an unknown instrument type.
        /// </summary>
        Unknown = 5
    }
    /// <summary>
    /// Specifies coordinate settings in firmware.
    /// </summary>
    public enum IqCoordinateSystem
    {
        /// <summary>
        /// Sets the instrument to use XYZ coordinates.
        /// </summary>
        Xyz,
        /// <summary>
        /// Sets the instrument to use beam coordinates.
        /// </summary>
        Beam
    }
    /// <summary>
    /// The mounting orientation of the device.
    /// </summary>
    public enum IqOrientation
    {
        /// <summary>
        /// A normal sampling orientation in which the beams are pointing up and the sensor faces down.
        /// </summary>
        UpLooking,
        /// <summary>
        /// An unusual mounting configuration in which the beams are pointing down and the sensor faces up.
        /// </summary>
        DownLooking
    }
    /// <summary>
    /// How IQ should account for delays resulting from its digital filter when sampling.
    /// </summary>
    public enum AlignSampleToHour
    {
        /// <summary>
        /// The instrument will not attempt to align samples with any hourly boundary.
        /// </summary>
        DoNotAlign,
        /// <summary>
        /// The instrument will take into account filter delays, such that each sample period starts or ends at the top of an hour (e.g. 1:15:00).
        /// </summary>
        StartsAtTheTopOfAnHour,
        /// <summary>
        /// The instrument will take into account filter delays, such that each sample period starts or ends at the top of an hour (e.g. 1:15:00).
        /// </summary>
        EndsAtTheTopOfAnHour,
        /// <summary>
        /// The instrument will take into account filter delays, such that each sample period starts or ends at the top of an hour based on the deployment time.
        /// </summary>
        DeployStartDateTime
    }
    /// <summary>
    /// The equation to be used for mean velocity.
    /// </summary>
    public enum MeanVelocityEquationType
    {
        /// <summary>
        /// 2-beam theoretical velocity using a skew correction based on the Reynolds number if &lt; 2300, Re/2300 is used as the skew correction.
        /// </summary>
        Theoretical = 1,
        /// <summary>
        /// Average cellwise values of (i.e. Vxup + Vxdn)/2. If one of Vxup and Vxdn is bad, the other will be used unless “Check for good velocity for both Vxup and Vxdn is checked”.
        /// </summary>
        Index = 2,
        /// <summary>
        /// 2-beam theoretical velocity without any skew correction.
        /// </summary>
        TheoreticalNoSkew = 3,
        /// <summary>
        /// Uses only beam 1 for 1-beam theoretical velocity.
        /// </summary>
        TheoreticalBeam1Only = 4,
        /// <summary>
        /// Uses only beam 2 for 1-beam theoretical velocity.
        /// </summary>
        TheoreticalBeam2Only = 5
    }
    /// <summary>
    /// Same numbers as MeanVelocityEquationType but without Index (2), so values can be cast
    /// between the two enums.
    /// </summary>
    public enum MeanVelocityEquationTypeIqStd
    {
        Theoretical = 1,
        Theoretical_No_Skew = 3,
        Theoretical_Beam1Only = 4,
        Theoretical_Beam2Only = 5
    }
    /// <summary>
    /// The water sound speed calculation mode.
    /// </summary>
    public enum IqSoundSpeedMode
    {
        /// <summary>
        /// Computes velocity based on salinity, temperature and air pressure readings.
        /// </summary>
        Computed,
        /// <summary>
        /// Uses a fixed value for velocity.
        /// </summary>
        Fixed
    }
    /// <summary>
    /// The water temperature mode.
    /// </summary>
    public enum IqTemperatureMode
    {
        /// <summary>
        /// Uses a user-specified temperature.
        /// </summary>
        User,
        /// <summary>
        /// Uses the internal temperature sensor.
        /// </summary>
        Measured
    }
    /// <summary>
    /// Specifies the method by which the IQ should select velocity cells.
    /// </summary>
    public enum IqVelocityCells
    {
        /// <summary>
        /// Sets the velocity cell selection manually.
        /// </summary>
        Manual,
        /// <summary>
        /// Sets the velocity cell selection automatically.
        /// </summary>
        SmartPulse
    }

    /// <summary>
    /// File variables that can be used for the index velocity.
    /// </summary>
    public enum IndexVelocityType
    {
        /// <summary>
        /// Function Vx0
        /// </summary>
        VxMain,
        /// <summary>
        /// Function VzPri
        /// </summary>
        VzMain=2,
        /// <summary>
        /// Function Sum VxSec
        /// </summary>
        VxBeam3=3,
        /// <summary>
        /// Function Sum VxTer
        /// </summary>
        VxBeam4=4,
        /// <summary>
        /// Function Sum VxPri
        /// </summary>
        AllVx = 5,
        /// <summary>
        /// Function V1
        /// </summary>
        Beam1 = 10,
        /// <summary>
        /// Function V2
        /// </summary>
        Beam2=11,
        /// <summary>
        /// Function V3
        /// </summary>
        Beam3=12,
        /// <summary>
        /// Function V4
        /// </summary>
        Beam4=13,
        /// <summary>
        /// Function Obs1
        /// </summary>
        VxObs1=14,
        /// <summary>
        /// Function Obs2
        /// </summary>
        VxObs2=15
    }
    /// <summary>
    /// The mode for real-time output.
    /// </summary>
    public enum RealTimeOutputType
    {
        /// <summary>
        /// Outputs real-time messages in Talrarel Charger Protocol format to the COM1 serial port.
        /// </summary>
        Ycp = 0,
        /// <summary>
        /// Outputs real-time messages in RS-232 format to the COM2 serial port.
        /// </summary>
        Rs232 = 1,
        /// <summary>
        /// Outputs real-time messages in SDI-12 format to the COM1 serial port.
        /// </summary>
        Sdi12 = 3,
        /// <summary>
        /// Outputs real-time messages in Analog format to the Sampler Port.
        /// </summary>
        Analog = 2,
        Modbus = 4,
    }
    /// <summary>
    /// The type of variable that to output from the IQ Plus’s analog output ports.
    /// </summary>
    public enum AnalogOutputVariable
    {
        /// <summary>
        /// No output variable is selected.
        /// </summary>
        NoOutput,
        /// <summary>
        /// Flow rate is used for analog output.
        /// </summary>
        Flow,
        /// <summary>
        /// Stage is used for analog output.
        /// </summary>
        Stage,
        /// <summary>
        /// Mean velocity is used for analog output.
        /// </summary>
        MeanVelocity,
        /// <summary>
        /// Total volume is used for analog output.
        /// </summary>
        VolumeTotal,
        /// <summary>
        /// Water depth is used for analog output.
        /// </summary>
        Depth,
        /// <summary>
        /// Water temperature is used for analog output.
        /// </summary>
        Temperature,
        /// <summary>
        /// Status byte is used for analog output.
        /// </summary>
        SystemStatus
    }
    /// <summary>
    /// Type of the analog output.
    /// </summary>
    public enum AnalogOutputType
    {
        /// <summary>
        /// Current is used for analog output.
        /// </summary>
        Current = 0,
        /// <summary>
        /// Voltage is used for analog output.
        /// </summary>
        Voltage = 1
    }
    /// <summary>
    /// Which cell data are exported in profile output.
    /// </summary>
    public enum ProfileDataExport
    {
        /// <summary>
        /// Only “Good” cell data from discharge fields are exported to RS-232 output.
        /// </summary>
        GoodCellsOnly,
        /// <summary>
        /// Bad ensemble data are exported as zeros and bad cell data are exported as NaN
        /// (Not a Number)
        /// </summary>
        AllCells
    }
    /// <summary>
    /// Parity.
    /// </summary>
    public enum ModbusParity
    {
        None = 0,
        Odd = 1,
        Even = 2,
    }
    public enum ModbusFloatFormat
    {
        /// <summary>
        /// Used by Talrarel, Honeywell, Siemens, ABB, Modicon, Square-D, Gould, and Bailey.
        /// </summary>
        IeeeStandardFloatingPoint = 0,
        /// <summary>
        /// Used by Endress &amp; Hauser, Rosemount, Foxboro, Toshiba, Fisher-Rosemount, Yokogawa, Smar, and Dynisco.
        /// </summary>
        InverseFloatingPoint = 1,
    }
    /// <summary>
    /// Baud rates.
    /// </summary>
    public enum ModbusBaudRate
    {
        BaudRate0 = 0,
        BaudRate1 = 1,
        BaudRate2 = 2,
        BaudRate3 = 3,
        BaudRate4 = 4,
        BaudRate5 = 5,
        BaudRate6 = 6,
        BaudRate7 = 7,
        BaudRate8 = 8,
        BaudRate9 = 9,
        BaudRate10 = 10,
        BaudRate11 = 11,
    }
    public enum FlowInitializeVolume
    {
        Continuous,
        Initialize,
        Reset
    }
    /// <summary>
    /// Programmable startup messages for SDI-12 output.
    /// </summary>
    public enum Sdi12OutputFormat
    {
        Default,
        Profile,
        Profile2
    }
    #region -- Instrument Board Version Information --

    /// <summary>
    /// Defines the instrument hardware types where communication may change.
    /// </summary>
    public enum InstrumentBoardVersion
    {
        /// <summary>
        /// The instrument is an I6 or earlier board.
        /// </summary>
        I6AndEarlier = 1,
        /// <summary>
        /// The instrument is an I7 board.
        /// </summary>
        I7 = 2,
        /// <summary>
        /// The instrument is unknown
        /// </summary>
        Unknown = 0
    }

    #endregion

    #region -- IQ_GO SL1500 Field Boards

    /// <summary>
    /// Defines the board type of instrument to maintain compatibility among different Field Boards.
    /// </summary>
    public enum FieldType
    {
        /// <summary>
        /// Defines the Field Board type of instrument as System type.
        /// </summary>
        System = 0,
        /// <summary>
        /// Defines the Field Board type of instrument as Standard type.
        /// </summary>
        Standard = 1,
        /// <summary>
        /// Defines the Field Board type of instrument as Elite type.
        /// </summary>
        Elite = 2,
        /// <summary>
        /// Defines the Field Board type of instrument as Service Mode type.
        /// </summary>
        ServiceMode = 3
    }

    #endregion

    #region -- Client/Server Connections

    public enum OperationStatusHandlerReportType
    {
        CheckAbort = 0,
        ReportProgress = 1,
        ReportStatus = 2,
    }
    /// <summary>
    /// Stored in one byte. Values below 101 block, 101 to 200 warn, and 201 means all checks
    /// passed; keep new values inside their range.
    /// </summary>
    public enum SmartPageStatus : byte
    {
        CommonNotSet = 0,
        SystemInfoRecorderUnder5Percent = 1,
        StandardSettingsFileNameNotSpecified = 2,
        FlowSettingsMeanVelocityParametersInvalid = 3,
        ChannelSettingsInvalidChannelDefinition = 4,
        FlowSettingsMeanVelocityEquationTypeNotValid = 5,
        FlowIntervalDurationSettingsNotValid = 6,

        CommonSettingsNotVerified = 101,
        SystemInfoRecorderUnder10Percent = 102,
        StandardSettingsSiteNameNotSpecified = 103,

        CommonOk = 201
    }

    #endregion

    /// <summary>
    /// Whether or not to check the lower baud rates.
    /// </summary>
    public enum ScanBaudRatesBelow57600
    {
        Always,
        AskIfNoDevicesFound,
        Never
    }

}
