/*
 * Turns the same five bound values used for the remaining-samples text into a progress percentage
 * for edge data collection. Input is checked slot by slot, giving null for a bad count or type. An
 * empty string comes back when no edge collection is running or the edge has no profiles.
 * Otherwise the result is a rounded percentage boxed as a double.
 */
using System;
using System.Globalization;
using System.Windows.Data;
using TalteVan.AppLogic;
using TalteVan.Framework.Data.MovingBoat;
using MovingBoatEdge = TalteVan.Framework.Data.MovingBoat.Edge;

namespace TalteVan.Clients.Wpf.Tools.ConverterImplementations
{
    public class RealTimeTransectToEdgeRemainingSamplesProgressPercentageConverter : IMultiValueConverter
    {
        public object Convert(object[] values, Type targetType, object parameter, CultureInfo culture)
        {
            // Values are read by position: setup, is-edge flag, sample type, total samples so far,
            // valid samples so far.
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

            // StartEdge uses the configured start edge and every other type uses the opposite
            // edge. Whether the type is an edge type at all is checked afterwards.
            MovingBoatEdge edge = transectSetup.EdgeConfiguration[sampleType == MovingBoatSampleType.StartEdge ? transectSetup.EdgeConfiguration.StartEdge : transectSetup.EdgeConfiguration.StartEdge.GetOtherEdge()];

            // Only a set flag, an edge sample type and a positive profile count go on to the
            // calculation.
            if (!isEdge || sampleType != MovingBoatSampleType.StartEdge && sampleType != MovingBoatSampleType.EndEdge ||
                edge.NumberOfEdgeProfiles <= 0)
            {
                return "";
            }

            // Remaining samples use either the valid or the total count, depending on the app
            // setting, and never drop below zero.
            int remainingSamples = Math.Max(0, edge.NumberOfEdgeProfiles - (AppLogicSettings.MovingBoatEdgeDataCollectionCountValidSamplesOnly ? numberOfValidSamplesSoFar : numberOfSamplesSoFar));
            // Done samples are counted plus one, so 10 profiles with 3 remaining gives
            // 100*(10-3+1)/10 = 80. At 0 remaining the result is 100*(N+1)/N, which is 110 for N =
            // 10.
            return Math.Max(0, Math.Round(100.0 * (edge.NumberOfEdgeProfiles - remainingSamples + 1) / edge.NumberOfEdgeProfiles));
        }

        public object[] ConvertBack(object value, Type[] targetTypes, object parameter, CultureInfo culture)
        {
            throw new NotImplementedException();
        }
    }
}
