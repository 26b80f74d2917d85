using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Drawing;
using System.Globalization;
using System.Linq;
using TalteVan.Globals;
using TalteVan.Globals.Common;
using TalteVan.UI.Core;
using TalteVan.UI.FormsX;
using TalteVan.UI.Mvvm;
using TalteVan.UI.Tools;
using TalteVan.Localization;
using TalteVan.Units;
using TalteVan.UI.Appearance;

namespace TalteVan.UI.Controls
{
	/// <summary>
	/// Chart settings plus appended sample rows, one double per element such as a beam.
	/// </summary>
	public class SimpleChartDisplayInfo
	{
		public SimpleChartDisplayInfo(string name, Measurement measurement, double minRangeInNativeUnits, int expectedNumberOfSamples)
			: this(name, measurement, minRangeInNativeUnits, expectedNumberOfSamples, null)
		{ }

		public SimpleChartDisplayInfo(string name, Measurement measurement, double minRangeInNativeUnits, int expectedNumberOfSamples, IEnumerable<string> elementNames)
			: this (name, measurement, minRangeInNativeUnits, expectedNumberOfSamples, elementNames, null)
		{ }

		public SimpleChartDisplayInfo(string name, Measurement measurement, double minRangeInNativeUnits, int expectedNumberOfSamples, IEnumerable<string> elementNames, AppendOnlyArray<double[]> data)
		{
			Name = name;
			Measurement = measurement;
			// The minimum range is given in native units and stored in display units; NaN means no
			// minimum.
			MinRange = Measurement.ConvertToDisplayUnit(minRangeInNativeUnits);
			// At least 4 samples are expected, so a request for 1 gives 4.
			ExpectedNumberOfSamples = Math.Max(4, expectedNumberOfSamples);

			if (elementNames != null)
				ElementNames = new ReadOnlyCollection<string>(elementNames.ToArray());

			Data = data ?? new AppendOnlyArray<double[]>();

			// The number of lines is the highest non-NaN count in any row, or 0 with no data.
			LineVisibility = new VisibleChartElementsManager(() => Data.Any() ? Data.Max(v => v.Where(e => !double.IsNaN(e)).Count()) : 0);
		}

		public string Name { get; private set; }

		public Measurement Measurement { get; private set; }

		public int ExpectedNumberOfSamples { get; private set; }

		public AppendOnlyArray<double[]> Data { get; private set; }

		public double MinRange { get; private set; }

		public ReadOnlyCollection<string> ElementNames { get; private set; }

		public VisibleChartElementsManager LineVisibility { get; private set; }

		public Color LabelColor
		{
			get { return Theme.TextColor; }
		}

		public Color AxisColor
		{
			get { return Theme.ChartAxisColor; }
		}

		/// <summary>The element names, one label each along the bottom, or null.</summary>
		public string[] BottomLabels
		{
			get { return ElementNames == null ? null : ElementNames.ToArray(); }
		}

		/// <summary>
		/// One line per element over the last ExpectedNumberOfSamples rows; null with no data.
		/// </summary>
		public DataLine[] DataLines
		{
			get
			{
				var rows = Data.Skip(Math.Max(0, Data.Length - ExpectedNumberOfSamples)).ToArray();
				if (rows.Length == 0)
					return null;
				return Enumerable.Range(0, rows.Max(r => r.Length))
					.Select(e => new DataLine(rows.Select(r => e < r.Length ? r[e] : double.NaN).ToArray(), Theme.ChartVariableColors[e % Theme.ChartVariableColors.Length]))
					.ToArray();
			}
		}

		/// <summary>Smallest drawn value of the visible lines; positive infinity with none.</summary>
		public double DataMinimumValue
		{
			get { return VisibleValues().DefaultIfEmpty(double.PositiveInfinity).Min(); }
		}

		/// <summary>Largest drawn value of the visible lines; positive infinity with none.</summary>
		public double DataMaximumValue
		{
			get { var values = VisibleValues().ToArray(); return values.Length == 0 ? double.PositiveInfinity : values.Max(); }
		}

		/// <summary>Bottom of the value axis: the data range widened about its middle to MinRange.</summary>
		public double DataMinimum
		{
			get { return (DataMinimumValue + DataMaximumValue) / 2 - AxisSpan() / 2; }
		}

		/// <summary>Top of the value axis: the data range widened about its middle to MinRange.</summary>
		public double DataMaximum
		{
			get { return (DataMinimumValue + DataMaximumValue) / 2 + AxisSpan() / 2; }
		}

		private double AxisSpan()
		{
			var span = Math.Max(DataMaximumValue - DataMinimumValue, double.IsNaN(MinRange) ? 0 : MinRange);
			// A flat line with no minimum range still needs a span to scale by.
			return span > 0 ? span : 1;
		}

		private IEnumerable<double> VisibleValues()
		{
			var lines = DataLines ?? new DataLine[0];
			return lines.Where((line, index) => LineVisibility.IsElementVisible(index)).SelectMany(line => line.Values).Where(v => !double.IsNaN(v));
		}

		public sealed class DataLine
		{
			public DataLine(double[] values, Color color)
			{
				Values = values;
				Color = color;
			}

			public double[] Values { get; private set; }

			public Color Color { get; private set; }
		}

		/// <summary>
		/// E.g. "Name - All (unit)"; an element index past the names list shows as its 1-based
		/// number.
		/// </summary>
		public string GetTitle()
		{
			return Name + (ElementNames == null ? "" :
				" - " + (LineVisibility.VisibleElement < 0 ? Lang.SS_Common_All : LineVisibility.VisibleElement >= ElementNames.Count ? (LineVisibility.VisibleElement + 1).ToString(CultureInfo.InvariantCulture) : ElementNames[LineVisibility.VisibleElement])) +
				(Measurement == null ? "" :
				" (" + Measurement.DisplayUnit.Abbreviation + ")");
		}
	}
}
