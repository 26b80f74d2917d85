using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Globalization;
using System.Linq;
using TalteVan.Framework.Communication.Hed;
using TalteVan.Framework.Data.Hed;
using TalteVan.Globals;
using TalteVan.Globals.Common;
using TalteVan.UI.Core;
using TalteVan.UI.FormsX;
using TalteVan.UI.Mvvm;
using TalteVan.UI.Tools;
using TalteVan.Localization;
using TalteVan.Units;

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
