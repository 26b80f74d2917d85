/*
 * Builds a fixed set of value-converter instances and exposes each one as a public static readonly
 * field, so that data bindings can reference a shared instance by name instead of creating their
 * own. Each instance is created once, when the class is initialized, and is never replaced.
 * Several converter classes appear more than once with different constructor arguments, so each
 * field is one preset combination. For example, the four BoolToVisibilityConverter fields cover
 * every pairing of inverted or not with Hidden or Collapsed. The measurement fields fix one
 * Measurements quantity per instance.
 */
using System.Windows;
using TalteVan.Framework.Data;
using TalteVan.UI.Utilities.ConverterImplementations;
using TalteVan.Units;

namespace TalteVan.UI.Utilities
{
	/// <summary>
	/// A static class that contains all converters that can be used internally in
	/// this application inside the XAML code for the DataBinding system.
	/// </summary>
	public static class Converters
	{
		/// <summary>
		/// Trace through BoolToVisibilityConverter.Convert: true gives Visible and false gives
		/// Hidden, which keeps the element's layout space. The binding target must be of type
		/// Visibility or an InvalidOperationException is thrown, and the source value must be a
		/// boxed bool. ConvertBack throws NotSupportedException, so this converter only works for
		/// one-way bindings. The class holds only readonly fields, so one instance serves every
		/// binding that uses it.
		/// </summary>
		public static readonly BoolToVisibilityConverter BoolToHiddenVisiblitiyConverter =
			new BoolToVisibilityConverter (false, Visibility.Hidden);
		/// <summary>
		/// Inverted before mapping: true gives Hidden and false gives Visible.
		/// </summary>
		public static readonly BoolToVisibilityConverter InverseBoolToHiddenVisiblitiyConverter =
			new BoolToVisibilityConverter (true, Visibility.Hidden);
		/// <summary>
		/// Collapsed removes the element from layout, so neighbouring elements close the gap,
		/// whereas Hidden keeps the space: true gives Visible and false gives Collapsed.
		/// </summary>
		public static readonly BoolToVisibilityConverter BoolToCollapsedVisiblitiyConverter =
			new BoolToVisibilityConverter (false, Visibility.Collapsed);
		/// <summary>
		/// Inverted collapsed variant: true gives Collapsed and false gives Visible.
		/// </summary>
		public static readonly BoolToVisibilityConverter InverseBoolToCollapsedVisiblitiyConverter =
			new BoolToVisibilityConverter (true, Visibility.Collapsed);

		/// <summary>
		/// Mirrors the bool set: the same class is built with the first argument false or true, and
		/// with Hidden or Collapsed as the second argument.
		/// </summary>
		public static readonly IsNullToVisibilityConverter IsNullToHiddenVisibilityConverter =
			new IsNullToVisibilityConverter (false, Visibility.Hidden);
		public static readonly IsNullToVisibilityConverter IsNotNullToHiddenVisibilityConverter =
			new IsNullToVisibilityConverter (true, Visibility.Hidden);
		public static readonly IsNullToVisibilityConverter IsNullToCollapsedVisibilityConverter =
			new IsNullToVisibilityConverter (false, Visibility.Collapsed);
		public static readonly IsNullToVisibilityConverter IsNotNullToCollapsedVisibilityConverter =
			new IsNullToVisibilityConverter (true, Visibility.Collapsed);

		/// <summary>
		/// Both fields use the same class and differ only in the constructor flag: true for the
		/// IsNull field and false for the IsNotNull field.
		/// </summary>
		public static readonly IsNullToBoolConverter IsNullToBoolConverter =
			new IsNullToBoolConverter (true);
		public static readonly IsNullToBoolConverter IsNotNullToBoolConverter =
			new IsNullToBoolConverter (false);

		/// <summary>
		/// The only BoolToFlowDirectionConverter instance, built with false and
		/// FlowDirection.LeftToRight.
		/// </summary>
		public static readonly BoolToFlowDirectionConverter BoolToReverseChartXAxis =
			new BoolToFlowDirectionConverter (false, FlowDirection.LeftToRight);

		/// <summary>
		/// Parameterless converters follow. Each gets a single instance that every binding
		/// referencing the field shares.
		/// </summary>
		public static readonly EnumTranslator EnumTranslator =
			new EnumTranslator ();

		public static readonly EnumVelocityMethodStringFormater EnumVelocityMethodStringFormater =
			new EnumVelocityMethodStringFormater ();

		public static readonly DischargeToColorConverter DischargeToColorConverter =
			new DischargeToColorConverter ();

		/// <summary>
		/// Built with StationType.Ice followed by Visible and Collapsed in that order. The
		/// velocity-method field below uses the same argument pattern with VelocityMethod.Manual.
		/// </summary>
		public static readonly StationTypeToVisibilityConverter IceStationToVisibleConverter =
			new StationTypeToVisibilityConverter (StationType.Ice, Visibility.Visible, Visibility.Collapsed);

		public static readonly StationTypeToVelocityMethodNone StationTypeToVelocityMethodNone =
			new StationTypeToVelocityMethodNone ();

		public static readonly VelocityMethodToVisibilityConverter ManualVelocityMethodToVisibilityConverter =
			new VelocityMethodToVisibilityConverter (VelocityMethod.Manual, Visibility.Visible, Visibility.Collapsed);

		public static readonly EnumVelocityMethodRadioButtonToBooleanConverter EnumVelocityMethodRadioButtonToBooleanConverter =
			new EnumVelocityMethodRadioButtonToBooleanConverter ();

		public static readonly DoubleNanToEmpty DoubleNanToEmpty =
			new DoubleNanToEmpty ();

		public static readonly DoubleFractionToPercent DoubleFractionToPercent =
			new DoubleFractionToPercent ();

		public static readonly IntegerNanToEmpty IntegerNanToEmpty =
			new IntegerNanToEmpty ();

		public static readonly DateTimeToLocalTimeString DateTimeToLocalTimeString =
			new DateTimeToLocalTimeString ();

		#region Measurement Converters
		/// <summary>
		/// Each MeasurementToDisplayUnitsString is tied to one Measurements member when it is
		/// constructed. A binding therefore chooses the quantity by choosing the field, and a new
		/// quantity needs a new field.
		/// </summary>
		public static readonly MeasurementToDisplayUnitsString MeasurementToDepthDisplayUnitsString =
			new MeasurementToDisplayUnitsString (Measurements.Depth);

		public static readonly MeasurementToDisplayUnitsString MeasurementToDistanceDispalyUnitsString =
			new MeasurementToDisplayUnitsString (Measurements.Distance);

		public static readonly MeasurementToDisplayUnitsString MeasurementToSoundSpeedDisplayUnitsString =
			new MeasurementToDisplayUnitsString (Measurements.SoundSpeed);

		public static readonly MeasurementToDisplayUnitsString MeasurementToVelocityDisplayUnitsString =
			new MeasurementToDisplayUnitsString (Measurements.WaterSpeed);

		public static readonly MeasurementToDisplayUnitsString MeasurementToFlowDisplayUnitsString =
			new MeasurementToDisplayUnitsString (Measurements.Flow);

		public static readonly MeasurementToDisplayUnitsString MeasurementToFractionPercentDisplayUnitstString =
			new MeasurementToDisplayUnitsString (Measurements.FractionPercent);

		public static readonly MeasurementToDisplayUnitsString MeasurementToFractionDecimalDisplayUnitsString =
			new MeasurementToDisplayUnitsString (Measurements.FractionDecimal);

		public static readonly MeasurementToDisplayUnitsString MeasurementToAreaDisplayUnitsString =
			new MeasurementToDisplayUnitsString (Measurements.Area);

		public static readonly MeasurementToDisplayUnitsString MeasurementToTemperatureDisplayUnitsString =
			new MeasurementToDisplayUnitsString (Measurements.Temperature);

		public static readonly MeasurementToDisplayUnitsString MeasurementToAngleDisplayUnitsString =
			new MeasurementToDisplayUnitsString (Measurements.Angle);

		public static readonly MeasurementToDisplayUnitsString MeasurementToVoltageDisplayUnitString =
			new MeasurementToDisplayUnitsString (Measurements.Voltage);

		public static readonly MeasurementToDisplayUnitsString MeasurementToFrequencyDisplayUnitsString =
			new MeasurementToDisplayUnitsString (Measurements.Frequency);

		public static readonly MeasurementToDisplayUnitsString MeasurementToSnrDisplayUnitsString =
			new MeasurementToDisplayUnitsString (Measurements.Snr);

		public static readonly MeasurementToDisplayUnitsString MeasurementToSalinityDisplayUnitsString =
			new MeasurementToDisplayUnitsString (Measurements.Salinity);

		public static readonly MeasurementToDisplayUnitsString MeasurementToTimeSpanDisplayUnitsString =
			new MeasurementToDisplayUnitsString (Measurements.TimeSpan);

		public static readonly MeasurementToDisplayUnitsString MeasurementToCountsDisplayUnitsString =
			new MeasurementToDisplayUnitsString (Measurements.Counts);

		public static readonly MeasurementToDisplayUnitsString MeasurementToPressureDisplayUnitsString =
			new MeasurementToDisplayUnitsString (Measurements.Pressure);

		/// <summary>
		/// The decimals converters cover only part of the quantities listed above. Area, Voltage,
		/// Frequency, Snr's neighbours TimeSpan and Counts, and Pressure have a units-string
		/// instance here but no decimals instance.
		/// </summary>
		public static readonly MeasurementToDisplayDecimalsNoConversion MeasurementToDistanceDisplayDecimals =
			new MeasurementToDisplayDecimalsNoConversion (Measurements.Distance);

		public static readonly MeasurementToDisplayDecimalsNoConversion MeasurementToDepthDisplayDecimals =
			new MeasurementToDisplayDecimalsNoConversion (Measurements.Depth);

		public static readonly MeasurementToDisplayDecimalsNoConversion MeasurementToFlowDisplayDecimals =
			new MeasurementToDisplayDecimalsNoConversion (Measurements.Flow);

		public static readonly MeasurementToDisplayDecimalsNoConversion MeasurementToVelocityDisplayDecimals =
			new MeasurementToDisplayDecimalsNoConversion (Measurements.WaterSpeed);

		public static readonly MeasurementToDisplayDecimalsNoConversion MeasurementToSnrDisplayDecimals =
			new MeasurementToDisplayDecimalsNoConversion (Measurements.Snr);

		public static readonly MeasurementToDisplayDecimalsNoConversion MeasurementToTemperatureDisplayDecimals =
			new MeasurementToDisplayDecimalsNoConversion (Measurements.Temperature);

		public static readonly MeasurementToDisplayDecimalsNoConversion MeasurementToSoundSpeedDisplayDecimals =
			new MeasurementToDisplayDecimalsNoConversion (Measurements.SoundSpeed);

		public static readonly MeasurementToDisplayDecimalsNoConversion MeasurementToSalinityDisplayDecimals =
			new MeasurementToDisplayDecimalsNoConversion (Measurements.Salinity);

		public static readonly MeasurementToDisplayDecimalsNoConversion MeasurementToAngleDisplayDecimals =
			new MeasurementToDisplayDecimalsNoConversion (Measurements.Angle);

		public static readonly MeasurementToDisplayDecimalsNoConversion MeasurementToFractionDecmialDecimals =
			new MeasurementToDisplayDecimalsNoConversion (Measurements.FractionDecimal);

		public static readonly MeasurementToDisplayDecimalsNoConversion MeasurementToFractionPercentDecimals =
			new MeasurementToDisplayDecimalsNoConversion (Measurements.FractionPercent);
		#endregion

		/// <summary>
		/// Latitude and longitude share Measurements.GpsPosition and differ only in the bool
		/// argument: true for the latitude field and false for the longitude field.
		/// </summary>
		public static readonly LatLonToDisplayUnitsString LatitudeToDisplayUnitsString =
			new LatLonToDisplayUnitsString (Measurements.GpsPosition, true);

		public static readonly LatLonToDisplayUnitsString LongitudeToDisplayUnitsString =
			new LatLonToDisplayUnitsString (Measurements.GpsPosition, false);

		/// <summary>
		/// Same class for both fields, with the flag false for the IsNullOrWhiteSpace field and
		/// true for the IsNotNullOrWhiteSpace field.
		/// </summary>
		public static readonly StringIsNullOrWhiteSpaceConverter StringIsNullOrWhiteSpaceConverter =
			new StringIsNullOrWhiteSpaceConverter (false);

		public static readonly StringIsNullOrWhiteSpaceConverter StringIsNotNullOrWhiteSpaceConverter =
			new StringIsNullOrWhiteSpaceConverter (true);

		/// <summary>
		/// Single shared instance, like the other parameterless converters above.
		/// </summary>
		public static readonly InvertBoolConverter InvertBoolConverter =
			new InvertBoolConverter ();

		public static readonly ProgressToVisibilityConverter ProgressToVisibilityConverter =
			new ProgressToVisibilityConverter ();

		/// <summary>
		/// The three StringNullOrWhiteSpaceToVisibilityConverter fields all pass Visible as the
		/// second argument. The first two differ only in the first Visibility, Hidden versus
		/// Collapsed, and both pass false as the last argument.
		/// </summary>
		public static readonly StringNullOrWhiteSpaceToVisibilityConverter EmptyStringToHiddenConverter =
			new StringNullOrWhiteSpaceToVisibilityConverter (Visibility.Hidden, Visibility.Visible, false);

		public static readonly StringNullOrWhiteSpaceToVisibilityConverter EmptyStringToCollapsedConverter =
			new StringNullOrWhiteSpaceToVisibilityConverter (Visibility.Collapsed, Visibility.Visible, false);

		/// <summary>
		/// Same arguments as EmptyStringToCollapsedConverter except that the last flag is true,
		/// which is the only difference between the two fields.
		/// </summary>
		public static readonly StringNullOrWhiteSpaceToVisibilityConverter NullStringToCollapsedConverter =
			new StringNullOrWhiteSpaceToVisibilityConverter (Visibility.Collapsed, Visibility.Visible, true);
	}
}
