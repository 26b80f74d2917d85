/*
 * Holds the result of one compass calibration and turns it into a property bag and back, or into a
 * report section. The eight values are fixed in the constructor and never change afterwards. Blank
 * and IsBlank describe the same empty state. Serialize writes the keys that the property-bag
 * constructor reads back. Angle values go through angle units in both directions. GetReportSection
 * derives a pass/fail status from the calibration error and, in real-time mode, from the
 * calibration's age. It uses the missing-calibration section when the time is too early.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Globalization;
using System.Linq;
using TalteVan.Framework.Reports;
using TalteVan.Framework.Tools;
using TalteVan.Framework.Tools.SerializationAttributes;
using TalteVan.Framework.UI.Charting.Tools;
using TalteVan.Globals;
using TalteVan.Globals.Persistence;
using TalteVan.Globals.Tools;
using TalteVan.Localization;
using TalteVan.Units;
using TalteVan.Units.MeasurementTypeImplementations;

namespace TalteVan.Framework.Data
{
	/// <summary>
	/// Immutable value object. Use the constructor to make a changed copy instead of modifying an
	/// instance.
	/// </summary>
	[Immutable]
	public class CompassCalibrationInfo : IPropertyBagSerializable
	{
		/// <summary>
		/// Threshold in the same units as CalibrationError. An error of exactly 0.5 already counts
		/// as failed, because the checks use &gt;= and &lt;.
		/// </summary>
		public const double MaxCalibrationError = 0.5;
		/// <summary>
		/// One hour in seconds (1 × 60 × 60 = 3600). In real-time mode, a calibration older than
		/// this is flagged as an error.
		/// </summary>
		public const int MaxCompassCalibrationTimeElapsed = 1 * 60 * 60;

	    /// <summary>
	    /// Empty placeholder instance. IsBlank tests for exactly these values: the minimum date,
	    /// zero duration and sample count, NaN field and error, an empty distribution and undefined
	    /// ranges.
	    /// </summary>
	    public static CompassCalibrationInfo Blank = new CompassCalibrationInfo(FrameworkConstants.MinSensibleDate
	                                                                                                                , TimeSpan.Zero
	                                                                                                                , 0
	                                                                                                                , double.NaN
	                                                                                                                , double.NaN
	                                                                                                                , new double[] { }
	                                                                                                                , Range.Undefined
	                                                                                                                , Range.Undefined);
		/// <summary>
		/// The error distribution is enumerated once and copied into an array here. A null sequence
		/// makes ToArray throw.
		/// </summary>
		public CompassCalibrationInfo (DateTime calibrationTime , TimeSpan calibrationDuration , int sampleCount , double meanMagneticField , double calibrationError , IEnumerable< double > calibrationErrorDistribution , Range pitchRange , Range rollRange)
		{
			CalibrationTime = calibrationTime;
			CalibrationDuration = calibrationDuration;
			SampleCount = sampleCount;
			MeanMagneticField = meanMagneticField;
			CalibrationError = calibrationError;
			// Copying detaches the stored values from the caller's sequence, so later changes to
			// that sequence are not seen.
			CalibrationErrorDistribution = new ReadOnlyCollection <double>(calibrationErrorDistribution.ToArray());
			PitchRange = pitchRange;
			RollRange = rollRange;
		}

		public DateTime CalibrationTime{ get; }

		public TimeSpan CalibrationDuration{ get; }

		public int SampleCount{ get; }

		public double MeanMagneticField{ get; }

		[PropertyBagSerialization ("deg")]
		public double CalibrationError{ get; }

		[PropertyBagSerialization ("deg")]
		public ReadOnlyCollection <double> CalibrationErrorDistribution{ get; }

		[PropertyBagSerialization ("deg")]
		public Range PitchRange{ get; }

		[PropertyBagSerialization ("deg")]
		public Range RollRange{ get; }

		/// <summary>
		/// Uses IsNaN because NaN never compares equal to itself. The time check is &lt;= rather
		/// than ==, so any earlier time also counts as blank.
		/// </summary>
		[ PropertyBagSerialization(PropertyPersistence.NotPersisted) ]
		/// <summary>Returns true if this instance is blank (equal to Blank).</summary>
		public bool IsBlank{ get{ return CalibrationTime <= FrameworkConstants.MinSensibleDate && CalibrationDuration == TimeSpan.Zero && SampleCount == 0 && Double.IsNaN(MeanMagneticField) && Double.IsNaN(CalibrationError) && CalibrationErrorDistribution.Count == 0 && PitchRange.IsUndefined && RollRange.IsUndefined; } }

		#region IPropertyBagSerializable
		/// <summary>
		/// The key names written here must match the ones read by the PropertyBag constructor
		/// below, or a round trip loses values. The four angle values are stored with angle units,
		/// and the rest as plain numbers.
		/// </summary>
		public PropertyBag Serialize()
		{
			var propertyBag = new PropertyBag();

			propertyBag.SetDateTime("CalibrationTime" , CalibrationTime);

			propertyBag.SetTimeSpan("CalibrationDuration" , CalibrationDuration);

			propertyBag.SetInt("SampleCount" , SampleCount);

			propertyBag.SetDouble("MeanMagneticField" , MeanMagneticField);

			propertyBag.SetValueWithUnits("CalibrationError" , AngleMeasurementType.Instance , CalibrationError);

			propertyBag.SetValueWithUnitsArray("CalibrationErrorDistribution" , AngleMeasurementType.Instance , CalibrationErrorDistribution);

			propertyBag.SetSerializableWithUnits("PitchRange" , AngleMeasurementType.Instance , PitchRange);

			propertyBag.SetSerializableWithUnits("RollRange" , AngleMeasurementType.Instance , RollRange);

			return propertyBag;
		}

		/// <summary>
		/// Reads each key and chains to the main constructor, so the distribution is copied into a
		/// read-only array in the same way.
		/// </summary>
		public CompassCalibrationInfo (PropertyBag propertyBag) : this(propertyBag.GetDateTime("CalibrationTime")
		                                                                     , propertyBag.GetTimeSpan("CalibrationDuration")
		                                                                     , propertyBag.GetInt("SampleCount")
		                                                                     , propertyBag.GetDouble("MeanMagneticField")
		                                                                     , propertyBag.GetValueWithUnits("CalibrationError" , MeasurementTypes.Angle)
		                                                                     , propertyBag.GetValueWithUnitsArray("CalibrationErrorDistribution" , MeasurementTypes.Angle)
		                                                                     , propertyBag.GetSerializableWithUnits("PitchRange" , MeasurementTypes.Angle , Range.Deserialize)
		                                                                     , propertyBag.GetSerializableWithUnits("RollRange" , MeasurementTypes.Angle , Range.Deserialize)) {}

		/// <summary>
		/// Static factory whose signature fits the deserializer delegates passed to
		/// GetSerializable-style calls, as Range.Deserialize is used below.
		/// </summary>
		public static CompassCalibrationInfo Deserialize (PropertyBag propertyBag)
		{
			return new CompassCalibrationInfo(propertyBag);
		}

		/// <summary>
		/// Builds a section with a single calibration-time field whose value is null. It keeps the
		/// same section id, title and edit label as the full section.
		/// </summary>
		public static Section GetReportSectionForMissingCalibration (ReportFormat reportFormat , string editLabel)
		{
			return new Section("CompassCalibrationInfo" ,
			                   Lang.Common_CompassCalibration
			                   , new ISectionItem[]
			                     {
			                       Field.CreateFieldWithErrorOnMissing(Lang.Common_CompassCalibration_Time , (string) null) ,
			                     }
			                   , false
			                   , new[] { editLabel });
		}

		/// <summary>Display in local time (don't forget to pass in timeOffset because most display time lookups use UTC times).</summary>
		/// <remarks>dataCollectionTimeOffset can be null in real time mode.</remarks>
		public Section GetReportSection (ReportFormat reportFormat , TimeSpan? dataCollectionTimeOffset , string editLabel , bool isRealTime)
		{
		    // Any calibration dated before MinCompassCalibrationDate is reported as missing rather
		    // than shown with its values.
		    if (CalibrationTime < FrameworkConstants.MinCompassCalibrationDate)
		    {
		        return GetReportSectionForMissingCalibration(reportFormat , editLabel);
		    }

			// CalibrationTime is stored as UTC. It is shifted by the collection offset before it
			// is displayed or aged.
			var calibrationTime = UnitsUtilities.ConvertUtcTimeToDisplayTime(CalibrationTime, dataCollectionTimeOffset);
		 
			// The status starts as Ok and can only be raised to Error by the two checks below. For
			// example, an error of 0.3 keeps Ok, and 0.5 gives Error.
			var calibrationTimeStatus = ReportItemStatus.Ok;
			 
			if (CalibrationError >= MaxCalibrationError)
				calibrationTimeStatus = ReportItemStatus.Error;

			if (isRealTime)
			{
				// Age check for real time only. A calibration 61 minutes old gives 3660 s > 3600,
				// which is Error; exactly 3600 s stays Ok.
				if ((DateTime.Now - calibrationTime) .TotalSeconds > MaxCompassCalibrationTimeElapsed)
					calibrationTimeStatus = ReportItemStatus.Error;
			}
			 
			// The Status field carries the combined status. An error of 0.3 with a two-hour-old
			// real-time calibration therefore reads "Passed" yet is marked Error. The items then
			// go through AdjustOrder for the given report format.
			return new Section("CompassCalibrationInfo"
			                   , Lang.Common_CompassCalibration
			                   , new ISectionItem[]
			                     {
										 Field.CreateField(Lang.Common_CompassCalibration_Time,calibrationTime.ToString("yyyy-MM-dd HH:mm") + " (" + UnitsUtilities.GetDisplayTimeZoneName(dataCollectionTimeOffset, true) + ")"),
			                       new Field(Lang.Common_CompassCalibration_Duration , CalibrationDuration.TotalSeconds , Measurements.TimeSpan , null , ReportItemStatus.Ok) ,
								   new Field(Lang.Common_CompassCalibration_Status, CalibrationError < MaxCalibrationError 
			                                ? Lang.Common_Passed
			                                : Lang.Common_Failed, calibrationTimeStatus) ,
			                       Field.CreateFieldWithErrorOnMissing(Lang.Common_CompassCalibration_Error, CalibrationError , Measurements.Angle , null) ,
			                       new Field(Lang.Common_CompassCalibration_MeanMagnitude , MeanMagneticField.ToString("0" , NumberFormatInfo.InvariantInfo) , ReportItemStatus.Ok) ,
			                       Field.CreateFieldWithErrorOnMissing(Lang.Parameters_System_Pitch
			                                                                           , Measurements.Angle.ConvertToDisplayUnitAndFormat(PitchRange.Min)
			                                                                             + "/" + Measurements.Angle.ConvertToDisplayUnitAndFormat(PitchRange.Max)
			                                                                             + " " + Measurements.Angle.DisplayUnit.Abbreviation) ,
			                       Field.CreateFieldWithErrorOnMissing(Lang.Parameters_System_Roll
			                                                                           , Measurements.Angle.ConvertToDisplayUnitAndFormat(RollRange.Min)
			                                                                             + "/" + Measurements.Angle.ConvertToDisplayUnitAndFormat(RollRange.Max)
			                                                                             + " " + Measurements.Angle.DisplayUnit.Abbreviation) ,
			                     }.AdjustOrder(reportFormat)
			                   , false
			                   , new[] { editLabel });
		}
		#endregion
	}
}
