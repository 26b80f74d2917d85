/*
 * Holds the fixed settings for one chart axis: label text, visibility of the label and grid
 * values, measurement, direction and minimum grid-line spacing. The label with units is built once
 * in the constructor, and the object cannot change after that.
 */
using System;
using TalteVan.Units;

namespace TalteVan.Framework.UI.Charting
{
    public class AxisConfiguration
    {
        public AxisConfiguration(string label, bool displayUnitsWithLabel, Visibility labelVisibility, Visibility tickValuesVisibility, Measurement measurement, bool invertDirection, double minGridLineSpacing = Double.NaN)
        {
            Label = label;
            DisplayUnitsWithLabel = displayUnitsWithLabel;
            LabelVisibility = labelVisibility;
            GridValuesVisibility = tickValuesVisibility;
            Measurement = measurement;
            InvertDirection = invertDirection;
            MinGridLineSpacing = minGridLineSpacing;
            // The unit abbreviation is appended whenever Measurement is non-null, whatever
            // DisplayUnitsWithLabel holds. For example, label "Depth" with abbreviation "m" gives
            // "Depth (m)". With a null Measurement the result equals Label.
            LabelWithUnits = Label + (Measurement == null ? "" : " (" + Measurement.DisplayUnit.Abbreviation + ")");
        }

        public string Label { get; }
        public bool DisplayUnitsWithLabel { get; }
        public string LabelWithUnits { get; }
        public Visibility LabelVisibility { get; }
        public Visibility GridValuesVisibility { get; }
        public Measurement Measurement { get; }
        public bool InvertDirection { get; }
        public double MinGridLineSpacing { get; }
    }
}
