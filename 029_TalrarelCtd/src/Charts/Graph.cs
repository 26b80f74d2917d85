using Talrarel.Ctd.CtdMeasurements;
using Talrarel.Ctd.Settings;

namespace Talrarel.Ctd.Charts
{
    /// <summary>
    /// What one chart plots: the common axis measurement against its own, with the common axis
    /// placed as the settings say. Depth and pressure on the vertical axis grow downwards.
    /// </summary>
    public sealed class Graph
    {
        public Graph(ICtdMeasurement commonAxisCtdMeasurement, ICtdMeasurement individualAxisCtdMeasurement)
        {
            CommonAxisCtdMeasurement = commonAxisCtdMeasurement;
            IndividualAxisCtdMeasurement = individualAxisCtdMeasurement;
            IsCommonAxisHorizontal = AppSettings.ChartsCommonAxisIsHorizontal;
            var verticalAxis = IsCommonAxisHorizontal ? individualAxisCtdMeasurement : commonAxisCtdMeasurement;
            IsVerticalAxisReversed = verticalAxis == CtdDepthMeasurement.Instance || verticalAxis == CtdPressureMeasurement.Instance;
        }

        public ICtdMeasurement CommonAxisCtdMeasurement { get; private set; }
        public ICtdMeasurement IndividualAxisCtdMeasurement { get; private set; }
        public bool IsCommonAxisHorizontal { get; private set; }
        public bool IsVerticalAxisReversed { get; private set; }
    }
}
