/*
 * Decides whether the edge remaining-samples display is shown, from three bound values: transect
 * setup, is-edge flag and sample type. It applies the same edge test as the text and percentage
 * converters. The result is Visible only during StartEdge or EndEdge collection with a positive
 * profile count, Collapsed otherwise, and null when the input has the wrong count or type.
 */
using System;
using System.Globalization;
using System.Windows;
using System.Windows.Data;
using TalteVan.Framework.Data.MovingBoat;
using MovingBoatEdge = TalteVan.Framework.Data.MovingBoat.Edge;

namespace TalteVan.Clients.Wpf.Tools.ConverterImplementations
{
    public class RealTimeTransectToEdgeRemainingSamplesVisibilityConverter : IMultiValueConverter
    {
        public object Convert(object[] values, Type targetType, object parameter, CultureInfo culture)
        {
            // Only three values are bound here, since the sample counts play no part in
            // visibility.
            if (values.Length != 3)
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

            // StartEdge uses the start edge, while EndEdge and every other type use the other
            // edge.
            MovingBoatEdge edge = transectSetup.EdgeConfiguration[sampleType == MovingBoatSampleType.StartEdge ? transectSetup.EdgeConfiguration.StartEdge : transectSetup.EdgeConfiguration.StartEdge.GetOtherEdge()];

            // With the flag true, EndEdge, and the other edge set to 5 profiles, the result is
            // Visible. The same with 0 profiles, or with a non-edge type, gives Collapsed.
            return isEdge && (sampleType == MovingBoatSampleType.StartEdge || sampleType == MovingBoatSampleType.EndEdge) &&
                edge.NumberOfEdgeProfiles > 0
                ? Visibility.Visible
                : Visibility.Collapsed;
        }

        public object[] ConvertBack(object value, Type[] targetTypes, object parameter, CultureInfo culture)
        {
            throw new NotImplementedException();
        }
    }
}
