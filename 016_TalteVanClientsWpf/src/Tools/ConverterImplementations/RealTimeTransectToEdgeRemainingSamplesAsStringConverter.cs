/*
 * Produces, as text, the count of edge samples still to collect during a real-time moving-boat
 * transect. It reads five bound values: the transect setup, an is-edge flag, the sample type, and
 * the total and valid sample counts so far. A wrong number of values or a value of the wrong type
 * yields null. A non-edge state or an edge with no configured profiles yields an empty string.
 */
using System;
using System.Globalization;
using System.Windows.Data;
using TalteVan.AppLogic;
using TalteVan.Framework.Data.MovingBoat;
using MovingBoatEdge = TalteVan.Framework.Data.MovingBoat.Edge;

namespace TalteVan.Clients.Wpf.Tools.ConverterImplementations
{
    public class RealTimeTransectToEdgeRemainingSamplesAsStringConverter : IMultiValueConverter
    {
        public object Convert(object[] values, Type targetType, object parameter, CultureInfo culture)
        {
            // Exactly five values are expected, in the order they are read below.
            if (values.Length != 5)
            {
                return null;
            }

            TransectSetup transectSetup = values[0] as TransectSetup;
            if (transectSetup == null)
            {
                return null;
            }

            bool isEdge;
            if (values[1] is bool)
            {
                isEdge = (bool)values[1];
            }
            else
            {
                return null;
            }

            MovingBoatSampleType sampleType;
            if (values[2] is MovingBoatSampleType)
            {
                sampleType = (MovingBoatSampleType)values[2];
            }
            else
            {
                return null;
            }

            int numberOfSamplesSoFar;
            if (values[3] is int)
            {
                numberOfSamplesSoFar = (int)values[3];
            }
            else
            {
                return null;
            }

            int numberOfValidSamplesSoFar;
            if (values[4] is int)
            {
                numberOfValidSamplesSoFar = (int)values[4];
            }
            else
            {
                return null;
            }

            // The start edge for StartEdge, and the other edge for every other type.
            MovingBoatEdge edge = transectSetup.EdgeConfiguration[sampleType == MovingBoatSampleType.StartEdge ? transectSetup.EdgeConfiguration.StartEdge : transectSetup.EdgeConfiguration.StartEdge.GetOtherEdge()];

            // Empty text is shown unless the flag is set, the type is StartEdge or EndEdge and the
            // edge asks for at least one profile. Because && binds tighter than ||, the two type
            // tests form one grouped condition.
            if (!isEdge || sampleType != MovingBoatSampleType.StartEdge && sampleType != MovingBoatSampleType.EndEdge ||
                edge.NumberOfEdgeProfiles <= 0)
            {
                return "";
            }

            // The app setting decides whether only valid samples count. For example, 10 profiles
            // with 4 valid out of 6 samples leaves 6 when counting valid samples only, else 4. Max
            // stops surplus samples from making the count negative.
            int remainingSamples = Math.Max(0, edge.NumberOfEdgeProfiles - (AppLogicSettings.MovingBoatEdgeDataCollectionCountValidSamplesOnly ? numberOfValidSamplesSoFar : numberOfSamplesSoFar));
            return remainingSamples.ToString(NumberFormatInfo.CurrentInfo);
        }

        public object[] ConvertBack(object value, Type[] targetTypes, object parameter, CultureInfo culture)
        {
            throw new NotImplementedException();
        }
    }
}
