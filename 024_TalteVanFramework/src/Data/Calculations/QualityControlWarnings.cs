using System;

namespace TalteVan.Framework.Data.Calculations
{
    /// <summary>
    /// Set of Quality Control Warnings
    /// </summary>
	[Flags]
    public enum QualityControlWarnings
    {
        /// <summary>
        /// No warning
        /// </summary>
        None = 0x0,

        // Matlab name = 'weak spacing', 'station spacing', or 'alerts'
        /// <summary>
        /// Station spacing too wide - TM3-23: It is generally recommended
        /// that no stations have spacing that is 10% or more of the width
        /// or 10% of the discharge in any station
        /// </summary>
        StationSpacing = 0x1,

        // Matlab name = 'stations order', 'station order', 'alerts', or 'alarms'
        /// <summary>
        /// Station order not monotonically decreasing or increasing.
        /// </summary>
        StationOrder = 0x2,

        // Matlab name = 'beyond edge', 'edge location', or 'errors'
        /// <summary>
        /// Station not located within the banks
        /// </summary>
        LocationOutsideEdge = 0x4,

        // Matlab name = 'depth limit', 'channel depth', or 'alarms'
        /// <summary>
        /// Depth is too shallow for the transducer to provide noise-free velocity
        /// measurements, or too deep for the probe configuration being used.
        /// </summary>
        WaterDepth = 0x8,

        // Matlab name = 'adjusted', 'reduced', 'alarms', or 'warnings'
        // Due to GIS position being closer than 1 m from bank
        /// <summary>
        /// Boundary avoidance is being used by the flow tracker to avoid boundary
        /// interference.  Usually located in the 'Detailed' tab on the GisWarnings
        /// tabs.
        /// </summary>
        BoundaryInterference = 0x10,

        // Matlab name = 'fractional depth limit', 'velocity step', or 'errors'
        /// <summary>
        /// Fractional depth is out of range (not between 0.0 and 1.0)
        /// </summary>
        FractionalDepthOutOfRange = 0x20,
        // Matlab name = 'low snr', or 'snr low'
        /// <summary>
        /// Measurement Signal to Noise Ratio is below 6dB
        /// </summary>
        LowSnr = 0x40,
        // Matlab name = 'near low snr'
        /// <summary>
        /// Measurement Signal to Noise Ratio is below 12dB
        /// </summary>
        ApproachingLowSnr = 0x80,
        // Matlab name = 'high snr difference'
        /// <summary>
        /// Signal to Noise Ration differ by more than 10dB between beams
        /// </summary>
        SnrDiffersBetweenBeams = 0x100,
        // Matlab name = 'transducer snr change'
        /// <summary>
        /// Signal to Noise Ration changes by more than 12dB between beams and less than 10dB between beams
        /// </summary>
        SingleBeamSnrVariation = 0x200,
        // Matlab name = 'snr change'
        /// <summary>
        /// Signal to Noise Ratio changes by more than 25dB between beams
        /// </summary>
        SnrChangeMidTransect = 0x400,
        // Matlab name computed as 'measured velocity uncertainty', 'high measured velocity uncertainty', or 'alarms'
        /// <summary>
        /// Velocity standard error is greater than 5% of the measured velocity.
        /// For Advanced probe boards and newer, also indicates a low correlation.
        /// (&lt; .35)
        /// </summary>
        BadVelocityStandardError = 0x800,
        // Matlab name = 'spike', warning or alert
        /// <summary>
        /// Too many velocity spikes were detected.
        /// </summary>
        TooManyVelocitySpikes = 0x1000,
        // Matlab name = 'water angle', 'tilt', or 'errors'
        /// <summary>
        /// Large velocity angle detected.  Could indicate vane rope located on
        /// measurement side.
        /// </summary>
        LargeVelocityAngle = 0x2000,
        // Matlab name = 'broken calibration',
        /// <summary>
        /// Large wading rod angle detected. This may mean mounting
        /// problems.
        /// </summary>
        LargeWadingRodAngle = 0x4000,
        // Matlab name = two/four/ten/more percent or es
        /// <summary>
        /// Measured discharge through this station is greater than 
        /// 5% of the overall discharge.
        /// </summary>
        HighPercentOfDischarge = 0x8000,
        // Matlab name = 'warning edge location', 'edge distance' or 'warnings'
        /// <summary>
        /// End edge location distance approaches a boundary distance more than
        /// the threshold of 10% of the end edge distance.
        /// </summary>
        EndEdgeLocation = 0x10000,

        //Matlab name = noise warning
        NoiseLevel = 0x100000,

        //Matlab name = external peaks level
        PeakPosition = 0x200000,

        //Matlab name = peak shape
        PeakShape = 0x400000,

        //This is a system calculated warning used to determine if the movingboat processing should continue.
        //This warning is triggered only if num left bank stations = 0, num right bank stations = 0, or num measurement stations < 3
        //ValidationFailed warning is used by the engine to flag if movingboat processing should continue, which is a different
        //action than the other warnings (broken calibrations, etc.), which will continue movingboat processing once the warnings
        //are addressed.
        //We still need to be able to display this warning to the user in the screens.
        /// <summary>
        /// Indicates that discharge cannot be calculated.  Analyze is halted.
        /// </summary>
        ValidationFailed = 0x10000000,

        // The data file or its configuration was missing when the warnings were asked for.
        File_LogicalError = 0x20000000
    }
}
