using TalteVan.AppLogic.Screens.MovingBoat.DataSession.Parameters;
using TalteVan.Units;

namespace TalteVan.AppLogic.Screens.MovingBoat.DataSession
{
    public partial class MovingBoatSampleModel
    {
        /// <summary>
        /// The value of one element of a measurement parameter (by its index in the measurement's
        /// parameters) as the samples table and sidebar show it: a text parameter's text, a time
        /// series value in display units. Profile parameters have no single value (empty).
        /// </summary>
        public string this[int parameterIndex, int elementIndex]
        {
            get
            {
                var parameter = Measurement.DisplayData.Parameters[parameterIndex];
                switch (parameter.ParameterType)
                {
                    case MovingBoatParameterType.Text:
                        return parameter.GetTextData(this, false);
                    case MovingBoatParameterType.TimeSeries:
                        return parameter.Measurement.ConvertToDisplayUnitAndFormat(parameter.GetTimeSeriesData(this, elementIndex));
                    default:
                        return "";
                }
            }
        }
    }
}
