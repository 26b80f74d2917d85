/*
 * Holds one chart's data and per-series readouts. Each incoming row of raw values is converted to
 * the measurement's display unit and appended to a growing array, which ChartGraph reads through
 * GetData when it renders. The same row updates the text readout of each series in CurrentValues.
 * Once the array passes 10000 rows, it is replaced by a copy holding only the newest
 * NumberOfRealTimeSamplesToDisplay rows. TotalNumberOfSamples counts every row ever added and is
 * not reduced by that trimming.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using TalteVan.Globals.Common;
using TalteVan.Localization;
using TalteVan.UI.Mvvm;
using TalteVan.Units;

namespace TalteVan.UI.Views.LabAdv.DocumentView.Charting
{
    public class ChartControlModel : ModelBase
    {
        private AppendOnlyArray<double[]> _data = new AppendOnlyArray<double[]>();
        private bool _isVisible = true;
        private int _totalNumberOfSamples;

        public ChartControlModel(string title, Measurement measurement, IEnumerable<string> subFieldNames,
            IEnumerable<System.Drawing.Color> colors)
        {
            Title = title;
            Measurement = measurement;

            // Without a measurement the label is just the title; with one, the display unit's
            // abbreviation is appended in parentheses.
            YAxisLabel = title + (Measurement != null ? " (" + Measurement.DisplayUnit.Abbreviation + ")" : "");

            IList<string> namesList = subFieldNames as IList<string> ?? subFieldNames.ToList();
            IList<System.Drawing.Color> colorsList = colors as IList<System.Drawing.Color> ?? colors.ToList();

            // Names and colors are paired by index, so their counts must match.
            if (namesList.Count != colorsList.Count) throw new ArgumentException();

            // Line visibility can only be toggled when there is more than one series, so a single
            // series cannot be hidden.
            CurrentValues = new ReadOnlyCollection<ChartCurrentValueModel>(namesList
                .Select((n, ix) => new ChartCurrentValueModel(n, colorsList[ix], (namesList.Count > 1))).ToArray());
        }

        public string Title { get; private set; }
        public string YAxisLabel { get; private set; }
        public Measurement Measurement { get; private set; }

        public bool IsVisible
        {
            get { return _isVisible; }
            set { SetProperty(ref _isVisible, value); }
        }

        public int TotalNumberOfSamples
        {
            get { return _totalNumberOfSamples; }
            set { SetProperty(ref _totalNumberOfSamples, value); }
        }

        public ReadOnlyCollection<ChartCurrentValueModel> CurrentValues { get; private set; }

        /// <summary>
        /// Returns the live array, not a copy. After trimming in AddData, a reference taken earlier
        /// still points to the old array.
        /// </summary>
        public AppendOnlyArray<double[]> GetData()
        {
            return _data;
        }

        public void AddData(double[] dataInNativeUnits)
        {
            // Readouts and chart both use display-unit values. Without a measurement, values pass
            // through unchanged.
            double[] dataInDisplayUnit = dataInNativeUnits.Select(v => Measurement != null ? Measurement.ConvertToDisplayUnit(v) : v).ToArray();

            _data.Append(dataInDisplayUnit);

            // Only the first min(row length, series count) readouts are updated, so a short row
            // leaves later readouts showing older text.
            for (int i = 0; i < dataInNativeUnits.Length && i < CurrentValues.Count; i++)
            {
                var errorIndicator = Measurement != null
                                         ? Measurement.FormatFixedLength(dataInDisplayUnit[i])
                                         : dataInDisplayUnit[i].ToString();

                // A blank formatted value is shown as the localized not-available text.
                if (string.IsNullOrWhiteSpace(errorIndicator))
                {
                    errorIndicator = Lang.SS_Common_ValueNotAvailable;
                }

                // A series with a blank name shows only the value, with no "name: " prefix.
                CurrentValues[i].DisplayedValue = (string.IsNullOrWhiteSpace(CurrentValues[i].Name)
                                                       ? ""
                                                       : CurrentValues[i].Name + ": ") + errorIndicator;
            }

            // With 10000 as the limit, row 10001 triggers a rebuild that keeps the last
            // NumberOfRealTimeSamplesToDisplay rows.
            if (_data.Length > 10000)
            {
                var truncatedData = new AppendOnlyArray<double[]>();

                for (int i = _data.Length - LabAdvUtilities.NumberOfRealTimeSamplesToDisplay; i < _data.Length; i++)
                {
                    truncatedData.Append(_data[i]);
                }

                _data = truncatedData;
            }

            TotalNumberOfSamples++;
        }
    }
}
