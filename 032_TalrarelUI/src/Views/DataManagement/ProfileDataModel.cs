/*
 * Holds one sample's profile for display: its index, number, time, depth, field, device
 * configuration and a point array for each element. Each point holds a value in X and a cell depth
 * in Y. The constructor works out the lowest and highest cell depth and value across all non-null
 * element arrays. Nothing changes after construction.
 */
using System;
using System.Linq;
using System.Windows;
using Talrarel.BusinessLogic.Devices;
using Talrarel.Framework.Units;
using Talrarel.Globals;

namespace Talrarel.UI.Views.DataManagement
{
    public class ProfileDataModel
    {
        #region Constructor

        public ProfileDataModel(
            int sampleIndex, int sampleNumber, DateTime sampleTime, ProfileDisplayField field, double depth,
            Point[][] data, ushort[] goodCells, DeviceConfiguration deviceConfiguration)
        {
            SampleIndex = sampleIndex;
            SampleNumber = sampleNumber;
            SampleTime = sampleTime;
            Depth = depth;
            Field = field;

            Data = data;
            GoodCells = goodCells;
            // When Data is null, all four bounds stay null.
            if (Data != null)
            {
                // The cast to double? makes an empty element array give null instead of throwing.
                // The outer Min and Max skip those nulls, so the bounds are null only when every
                // element array is null or empty.
                CellDepthMin = Data.Where(a => a != null).Min(a => a.Min(p => (double?) p.Y));
                CellDepthMax = Data.Where(a => a != null).Max(a => a.Max(p => (double?) p.Y));

                // Loses the y dimension but is a little better performance wise.
                // We have vertical lines now so these are still accurate enough.
                ValueMin = Data.Where(a => a != null).Min(a => a.Min(p => GlobalUtilities.NaNDoubleToNullDouble(p.X)));
                ValueMax = Data.Where(a => a != null).Max(a => a.Max(p => GlobalUtilities.NaNDoubleToNullDouble(p.X)));
            }

            DeviceConfiguration = deviceConfiguration;
        }

        #endregion

        #region Public Properties

        public int SampleIndex { get; private set; }
        public int SampleNumber { get; private set; }
        public DateTime SampleTime { get; private set; }
        public double Depth { get; private set; }
        public ProfileDisplayField Field { get; private set; }

        public Point[][] Data { get; private set; }
        public ushort[] GoodCells { get; private set; }

        public double? CellDepthMin { get; private set; }
        public double? CellDepthMax { get; private set; }
        public double? ValueMin { get; private set; }
        public double? ValueMax { get; private set; }

        public DeviceConfiguration DeviceConfiguration { get; private set; }

        #endregion
    }
}
