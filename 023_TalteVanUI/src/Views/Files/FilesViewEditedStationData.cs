using System;
using TalteVan.Framework.Data;

namespace TalteVan.UI.Views.Files
{
    /// <summary>
    /// One row of the files view's station grid: a point measurement of a station (or the station
    /// itself when it has no point), with the station's editable values and what the calculations
    /// gave. Lengths and velocities are in base units; the grid and the editor convert them.
    /// </summary>
    public class FilesViewEditedStationData
    {
        /// <summary>The point measurement's Id, or the station's Id when the row has no point.</summary>
        public Guid Id { get; set; }

        public Guid StationId { get; set; }

        public PointMeasurement Point { get; set; }

        public int StationNumber { get; set; }

        /// <summary>Cleared, the station is left out of the edited file and its calculations.</summary>
        public bool UseStation { get; set; }

        public bool StationHasChanged { get; set; }

        public DateTime CreationTime { get; set; }

        public double Location { get; set; }
        public double LocationX { get; set; }
        public double LocationY { get; set; }
        public double Depth { get; set; }
        public double Depth1 { get; set; }
        public double Depth2 { get; set; }
        public double DepthFractional { get; set; }
        public double DepthMeasured { get; set; }
        public double AveragePressureDepth { get; set; }
        public StationType StationType { get; set; }
        public VelocityMethod VelocityMethod { get; set; }
        public double Velocity { get; set; }
        public double Velocity1 { get; set; }
        public double Velocity2 { get; set; }
        public double ManualVelocity { get; set; }
        public double MeanStationVelocity { get; set; }
        public double Vx { get; set; }
        public double Vy { get; set; }
        public double Vz { get; set; }
        public double Area { get; set; }
        public double Width { get; set; }
        public double Discharge { get; set; }
        public double CorrectionFactor { get; set; }
        public double IceThickness { get; set; }
        public double WaterSurfaceToBottomOfIce { get; set; }
        public double WaterSurfaceToBottomOfSlush { get; set; }
        public double Snr { get; set; }
        public double Temperature { get; set; }
        public double Tilt { get; set; }
        public double VelocityAngle { get; set; }
        public double VelocityStandardError { get; set; }
        public int Samples { get; set; }
        public int Spikes { get; set; }
        public string BoundaryAvoidance { get; set; }
        public string Warnings { get; set; }
        public string Comment { get; set; }
        public double Latitude { get; set; }
        public double Longitude { get; set; }
        public double Altitude { get; set; }
        public int NumberOfSatellites { get; set; }
        public int FixQuality { get; set; }
        public double Hdop { get; set; }

        public FilesViewEditedStationData Clone()
        {
            return (FilesViewEditedStationData)MemberwiseClone();
        }
    }
}
