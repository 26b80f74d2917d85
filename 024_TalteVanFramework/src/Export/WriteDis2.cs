/*
 * Builds a delimited-text export of one measurement file and writes it to disk in a single call.
 * WriteFile fills one StringBuilder with two sections separated by a blank line. The overview
 * section holds site details, handheld and probe details, file-level results, quality-control
 * pass/fail rows, uncertainty breakdowns, supplemental data and beam checks. The point-measurement
 * section has an optional two-row header and then one row per point measurement, or one row per
 * station that has none. The localize flag and the separator from ExportText.GetSeparator are
 * passed to every helper. The flag picks either resource labels or fixed English labels.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Text;
using TalteVan.Framework.Configuration;
using TalteVan.Framework.Data;
using TalteVan.Framework.Data.Calculations;
using TalteVan.Framework.Data.Probe;
using TalteVan.Framework.FlowCalculations;
using TalteVan.Framework.Handheld;
using TalteVan.Framework.Utilities;
using TalteVan.Globals.Persistence;
using TalteVan.Localization;
using TalteVan.Units;

namespace TalteVan.Framework.Export
{
  /// <summary>
  /// Stateless static writer. Every helper appends to the StringBuilder it is given, so the file
  /// text follows the order in which WriteFile and WriteOverviewSection call them.
  /// </summary>
  public static class WriteDis2
  {
    /// <summary>
    /// The provider is called only while the handheld details are being looked up. When showHeaders
    /// is false, the point-measurement section starts straight with data rows. The file is written
    /// only after all text has been built, so an exception thrown while building leaves no partial
    /// file from this call.
    /// </summary>
    public static void WriteFile(string outputFileName, DataFile dataFile, Func<PointMeasurement,IPropertyBagSerializable> pointMeasurementDetailsProvider, bool showHeaders, bool localize)
    {
      var result = new StringBuilder();

      // The separator is chosen from the localize flag alone. Every row is split with this one
      // value, so a reader must use the same delimiter for the whole file.
      var separator = ExportText.GetSeparator(localize);

      WriteOverviewSection(dataFile, pointMeasurementDetailsProvider, result, localize, separator);

      // The empty AppendLine adds one blank line between the overview and the point-measurement
      // table.
      result.AppendLine("");

      WritePointMeasurementSection(dataFile, result, showHeaders, localize, separator);

      // The whole buffer goes to ExportText.WriteFileIfWritable. What happens when the target
      // cannot be written is decided there.
      ExportText.WriteFileIfWritable(outputFileName, result);
    }

    /// <summary>
    /// Returns "Fail" if any bit of warningToCheck is also set in warnings, and "Pass" otherwise.
    /// Passing a combined mask turns several flags into one check. For example, warnings = LowSnr
    /// checked against LowSnr | ApproachingLowSnr | SnrDiffersBetweenBeams gives a nonzero AND, so
    /// the result is "Fail".
    /// </summary>
    private static string QualityControlWarningStatusString(QualityControlWarnings warnings, QualityControlWarnings warningToCheck, bool localize)
    {
      // The nested conditionals pick the Lang resource text when localize is true, so the words
      // Pass and Fail follow the same labelling choice as the row names.
      var resultString = ((warnings & warningToCheck) != 0)
        ? localize ? Lang.PC_Export_QualityControl_Fail : "Fail"
        : localize ? Lang.PC_Export_QualityControl_Pass : "Pass";
      return resultString;
    }

    /// <summary>
    /// Writes four rows. The first holds the number of distinct probes. The next three hold one
    /// column per probe for serial number, firmware version and beam count.
    /// </summary>
    private static void WriteAllProbeInfo(IList<Station> stations, StringBuilder result, bool localize, string separator)
    {
      // The dictionary is keyed by serial number, so a probe used at many point measurements is
      // listed once. The ProbeInfoSummary kept is the one from the first point measurement met
      // with that serial.
      var probeDictionary = new Dictionary<string, ProbeInfoSummary>();
      foreach (var station in stations)
      {
        foreach (var pointMeasurement in station.PointMeasurements)
        {
          // Each station's point measurements are read in order. A later point measurement with a
          // serial already seen is skipped, even if its firmware or beam count differs.
          if (!probeDictionary.ContainsKey(pointMeasurement.ProbeInfo.SerialNumber))
          {
            probeDictionary.Add(pointMeasurement.ProbeInfo.SerialNumber, pointMeasurement.ProbeInfo);
          }
        }
      }
      // The dictionary is turned into one list, and all three detail rows loop over that same
      // list. That way column n in each row belongs to the same probe.
      var dictionaryAsList = probeDictionary.ToList();


      // The two separators leave an empty second column, like the other single-value overview
      // rows. With no point measurements at all, the count is 0 and the three rows below hold only
      // their labels.
      result.AppendLine((localize ? Lang.PC_Export_NumberOfProbes : "Number_Of_Probes") + separator + separator + dictionaryAsList.Count);

      // Each row starts as label plus separator, and each probe adds separator plus value. The
      // probe values therefore begin in the third column, matching the count row above.
      var serialNumberStr = (localize ? Lang.PC_Export_AdvSerialNumber : "ADV_Serial_Number") + separator;
      foreach (var pair in dictionaryAsList)
      {
        serialNumberStr += separator + pair.Value.SerialNumber;
      }
      result.AppendLine(serialNumberStr);

      // Same layout as the serial-number row, in the same probe order.
      var firmwareStr = (localize ? Lang.PC_Export_AdvFirmwareVersion : "ADV_Firmware_Version") + separator;
      foreach (var pair in dictionaryAsList)
      {
        firmwareStr += separator + pair.Value.FirmwareVersion;
      }
      result.AppendLine(firmwareStr);

      // Same layout again. NumberOfBeams is turned into text by plain string concatenation.
      var numberOfBeamsStr = (localize ? Lang.PC_Export_AdvNumberOfBeams : "ADV_Number_Of_Beams") + separator;
      foreach (var pair in dictionaryAsList)
      {
        numberOfBeamsStr += separator + pair.Value.NumberOfBeams;
      }
      result.AppendLine(numberOfBeamsStr);
    }

    /// <summary>
    /// Appends a blank line and then the beam-check block. A null BeamChecks list writes only a
    /// count row of 0. A non-null list, even an empty one, writes its count, a column-header row
    /// and one row per check.
    /// </summary>
    private static void WriteBeamCheckSummary(DataFile dataFile, StringBuilder result, bool localize, string separator)
    {
      result.AppendLine("");

      if (dataFile.BeamChecks == null)
      {
        result.AppendLine((localize ? Lang.PC_Export_BeamCheck : "Automated_Beam_Check") + separator + "#" + separator + "0");
      }
      else
      {
        // Count.ToString("D") gives the plain integer, such as 3.
        result.AppendLine((localize ? Lang.PC_Export_BeamCheck : "Automated_Beam_Check") + separator + "#" + separator + dataFile.BeamChecks.Count.ToString("D"));

        // The six column headers match the six fields built for each check in the loop below.
        result.AppendLine(
          (localize ? Lang.PC_Export_RecordNumber : "Record_Number") + separator +
          (localize ? Lang.PC_Export_BeamCheck_DateTime : "Date_And_Time") + separator +
          (localize ? Lang.PC_Export_BeamCheck_NoiseLevel : "Noise_Level_Check") + separator +
          (localize ? Lang.PC_Export_BeamCheck_Snr : "SNR_Check") + separator +
          (localize ? Lang.PC_Export_BeamCheck_PeakLocation : "Peak_Location_Check") + separator +
          (localize ? Lang.PC_Export_BeamCheck_PeakShape : "Peak_Shape_Check"));

        // Record numbers are 1-based and zero-padded to at least two digits. Index 0 gives "01",
        // index 9 gives "10" and index 99 gives "100".
        for (int i = 0; i < dataFile.BeamChecks.Count; i++)
        {
          var str = (i + 1).ToString("D2");
          // Check times are shifted by the file's LocalTimeUtcOffset before formatting. For
          // example, a time of 14:30 with an offset of -5 hours is written as 09:30. The format
          // has no culture argument, so it uses the current culture's calendar and digits.
          str += separator + (dataFile.BeamChecks[i].Time + dataFile.Properties.LocalTimeUtcOffset).ToString("yyyy-MM-dd HH:mm:ss");
          // Each check column is tested only against that check's own automatic warning flags, not
          // against the file-level Calculations.Warnings used in WriteQualityControlWarnings.
          str += separator + QualityControlWarningStatusString(dataFile.BeamChecks[i].AutoQualityControlWarnings, QualityControlWarnings.NoiseLevel, localize);
          // The SNR column fails if any of the three SNR-related flags is set on this beam check.
          str += separator + QualityControlWarningStatusString(dataFile.BeamChecks[i].AutoQualityControlWarnings, QualityControlWarnings.LowSnr | QualityControlWarnings.ApproachingLowSnr | QualityControlWarnings.SnrDiffersBetweenBeams, localize);
          str += separator + QualityControlWarningStatusString(dataFile.BeamChecks[i].AutoQualityControlWarnings, QualityControlWarnings.PeakPosition, localize);
          str += separator + QualityControlWarningStatusString(dataFile.BeamChecks[i].AutoQualityControlWarnings, QualityControlWarnings.PeakShape, localize);

          result.AppendLine(str);
        }
      }
    }

    /// <summary>
    /// Writes four rows: handheld serial number, handheld software version, wading rod and unit
    /// system. The first two come from the first point measurement whose details carry handheld
    /// information. Stations are searched in order, and the search stops at the first match.
    /// </summary>
    private static void WriteHandheldInfo(DataFile dataFile, Func<PointMeasurement,IPropertyBagSerializable> pointMeasurementDetailsProvider, StringBuilder result, bool localize, string separator)
    {
      // These defaults are written only when the file has no point measurements at all. Otherwise
      // the loop below overwrites them.
      WadingRod rod = WadingRod.Unknown;
      UnitType units = UnitType.Metric;
      bool foundHandheld = false;
      // The foundHandheld test in the outer loop condition ends the station loop once the inner
      // loop breaks after a match.
      for (var k = 0; !foundHandheld && k < dataFile.Stations.Count; k++)
      {
        foreach (var pm in dataFile.Stations[k].PointMeasurements)
        {
          // Rod and units are taken from every point measurement visited, before the handheld
          // check. After a match they come from the matching point measurement. With no match they
          // come from the last point measurement of the last station.
          rod = pm.HandheldInfo.WadingRod;
          units = pm.HandheldInfo.Units;

          // The provider's object is serialized and rebuilt as PointMeasurementDetails so that its
          // HandheldInfo can be read. This runs once for each point measurement visited until a
          // match is found.
          var pmd = new PointMeasurementDetails(pointMeasurementDetailsProvider(pm).Serialize());
          if (pmd.HandheldInfo != null)
          {
            result.AppendLine((localize ? Lang.PC_Export_HandheldSerialNumber : "Handheld_Serial_Number") + separator + separator + pmd.HandheldInfo.SerialNumber);
            result.AppendLine((localize ? Lang.PC_Export_HandheldSoftwareVersion : "Handheld_Software_Version") + separator + separator + pmd.HandheldInfo.SoftwareVersion);
            foundHandheld = true;
            // The break leaves only the inner loop. The outer loop then stops through the
            // foundHandheld condition.
            break;
          }
        }
      }

      // With no handheld details anywhere, both value columns get double.NaN, whose text comes
      // from the current culture's number formatting.
      if (!foundHandheld)
      {
        result.AppendLine((localize ? Lang.PC_Export_HandheldSerialNumber : "Handheld_Serial_Number") + separator + separator + double.NaN);
        result.AppendLine((localize ? Lang.PC_Export_HandheldSoftwareVersion : "Handheld_Software_Version") + separator + separator + double.NaN);
      }

      // WadingRod and UnitType enum values are written as their names. Note that this row's
      // English label uses a space, not an underscore.
      result.AppendLine((localize ? Lang.PC_Export_WadingRod : "Wading Rod") + separator + separator + rod);
      result.AppendLine((localize ? Lang.PC_Export_HandheldUnitsSystem : "Handheld_Units_System") + separator + separator + units);
    }

    /// <summary>
    /// Writes the whole first section in a fixed order. Site and time rows come first, then
    /// handheld and probe details, comment, engine and station count, then file-level results,
    /// quality-control checks, the ISO and IVE uncertainty blocks, supplemental data and beam
    /// checks. Most single-value rows are label, an empty column and the value.
    /// </summary>
    private static void WriteOverviewSection(DataFile dataFile, Func<PointMeasurement,IPropertyBagSerializable> pointMeasurementDetailsProvider, StringBuilder result, bool localize, string separator)
    {
      // The first line of the file is the software build string from ExportText.
      result.AppendLine(ExportText.GetSoftwareBuildString(localize));
      result.AppendLine((localize ? Lang.PC_Export_SiteName : "Site_Name") + separator + separator + dataFile.Properties.SiteName);
      result.AppendLine((localize ? Lang.PC_Export_SiteNumber : "Site_Number") + separator + separator + dataFile.Properties.SiteNumber);
      // Start and end times are stored values plus LocalTimeUtcOffset. The same offset is added to
      // every time written in this file.
      result.AppendLine((localize ? Lang.PC_Export_LocalStartTime : "Local_Start_Time") + separator + separator + (dataFile.Properties.StartTime + dataFile.Properties.LocalTimeUtcOffset).ToString("yyyy-MM-dd HH:mm:ss"));
      result.AppendLine((localize ? Lang.PC_Export_LocalEndTime : "Local_End_Time") + separator + separator + (dataFile.Properties.EndTime + dataFile.Properties.LocalTimeUtcOffset).ToString("yyyy-MM-dd HH:mm:ss"));
      // This row puts the unit word in the second column. The offset in hours is formatted with
      // four decimals in the current culture, so -5 hours becomes "-5.0000" and 5.5 hours becomes
      // "5.5000".
      result.AppendLine((localize ? Lang.PC_Export_LocalTimeUtcOffsetHours : "Local_Time_UTC_Offset_Hours") + separator + (localize ? Lang.PC_Export_LocalTimeUtcOffsetHoursUnits : "Hours") + separator + dataFile.Properties.LocalTimeUtcOffset.TotalHours.ToString("F4"));
      result.AppendLine((localize ? Lang.PC_Export_Operator : "Operator") + separator + separator + dataFile.Properties.Operator);
      // The handheld and probe rows are written in the middle of the overview, between the
      // Operator row and the Comment row.
      WriteHandheldInfo(dataFile, pointMeasurementDetailsProvider, result, localize, separator);
      WriteAllProbeInfo(dataFile.Stations, result, localize, separator);
      result.AppendLine((localize ? Lang.PC_Export_Comment : "Comment") + separator + separator + dataFile.Properties.Comment);
      result.AppendLine((localize ? Lang.PC_Export_CalculationsEngine : "Calculations_Engine") + separator + separator + dataFile.Properties.CalculationsEngine);
      result.AppendLine((localize ? Lang.PC_Export_NumberOfStations : "Number_Of_Stations") + separator + separator + dataFile.Stations.Count);
      // In General data collection mode the equation column reads "None" or its localized form. In
      // any other mode it reads the name of the configured discharge equation.
      result.AppendLine((localize ? Lang.PC_Export_DischargeEquation : "Discharge_Equation") + separator + separator +
        (dataFile.Configuration.DataCollectionMode == DataCollectionMode.General ? (localize ? Lang.PC_Export_None : "None") : dataFile.Configuration.Discharge.DischargeEquation.ToString()));
      // Rows built with a WithUnitName formatter have only one separator after the label. The
      // formatter gets the separator and builds the rest of the row, so a NaN value is still
      // written instead of being left out.
      result.AppendLine((localize ? Lang.PC_Export_RatedDischarge : "Rated_Discharge") + separator + Measurements.Flow.ConvertToDisplayUnitAndFormatWithUnitNameShowNaN(dataFile.Calculations.RatedDischarge, separator));
      result.AppendLine((localize ? Lang.PC_Export_RatedHeight : "Rated_Height") + separator + Measurements.Distance.ConvertToDisplayUnitAndFormatWithUnitNameShowNaN(dataFile.Calculations.GaugeHeight, separator));
      // The boundary status is worked out over the whole file by FlowCalculationsMain and written
      // as text with no unit column.
      result.AppendLine((localize ? Lang.PC_Export_MinimumBoundaryStatus : "Minimum_Boundary_Status") + separator + separator + FlowCalculationsMain.WorstBoundaryAvoidanceStatus(dataFile));
      result.AppendLine((localize ? Lang.PC_Export_TotalWidth : "Total_Width") + separator + Measurements.Distance.ConvertToDisplayUnitAndFormatWithUnitNameShowNaN(dataFile.Calculations.Width, separator));
      result.AppendLine((localize ? Lang.PC_Export_TotalArea : "Total_Area") + separator + Measurements.Area.ConvertToDisplayUnitAndFormatWithUnitNameShowNaN(dataFile.Calculations.Area, separator));
      result.AppendLine((localize ? Lang.PC_Export_TotalDischarge : "Total_Discharge") + separator + Measurements.Flow.ConvertToDisplayUnitAndFormatWithUnitNameShowNaN(dataFile.Calculations.Discharge, separator));
      result.AppendLine((localize ? Lang.PC_Export_MeanDepth : "Mean_Depth") + separator + Measurements.Depth.ConvertToDisplayUnitAndFormatWithUnitNameShowNaN(dataFile.Calculations.Depth, separator));
      result.AppendLine((localize ? Lang.PC_Export_MeanVelocityVx : "Mean_Velocity_Vx") + separator + Measurements.WaterSpeed.ConvertToDisplayUnitAndFormatWithUnitNameShowNaN(dataFile.Calculations.Velocity.X, separator));
      result.AppendLine((localize ? Lang.PC_Export_MeanVelocityVy : "Mean_Velocity_Vy") + separator + Measurements.WaterSpeed.ConvertToDisplayUnitAndFormatWithUnitNameShowNaN(dataFile.Calculations.Velocity.Y, separator));
      result.AppendLine((localize ? Lang.PC_Export_MeanVelocityVz : "Mean_Velocity_Vz") + separator + Measurements.WaterSpeed.ConvertToDisplayUnitAndFormatWithUnitNameShowNaN(dataFile.Calculations.Velocity.Z, separator));
      result.AppendLine((localize ? Lang.PC_Export_MeanSnr : "Mean_SNR") + separator + Measurements.Snr.ConvertToDisplayUnitAndFormatWithUnitNameShowNaN(dataFile.Calculations.Snr, separator));
      result.AppendLine((localize ? Lang.PC_Export_MeanVelocityStandardErrorX : "Mean_VxErr") + separator + Measurements.WaterSpeed.ConvertToDisplayUnitAndFormatWithUnitNameShowNaN(dataFile.Calculations.VelocityStandardError.X, separator));
      result.AppendLine((localize ? Lang.PC_Export_MeanVelocityStandardErrorY : "Mean_VyErr") + separator + Measurements.WaterSpeed.ConvertToDisplayUnitAndFormatWithUnitNameShowNaN(dataFile.Calculations.VelocityStandardError.Y, separator));
      result.AppendLine((localize ? Lang.PC_Export_MeanVelocityStandardErrorZ : "Mean_VzErr") + separator + Measurements.WaterSpeed.ConvertToDisplayUnitAndFormatWithUnitNameShowNaN(dataFile.Calculations.VelocityStandardError.Z, separator));
      result.AppendLine((localize ? Lang.PC_Export_MeanTemperature : "Mean_Temp") + separator + Measurements.Temperature.ConvertToDisplayUnitAndFormatWithUnitNameShowNaN(dataFile.Calculations.Temperature, separator));
      // The quality-control block begins with its own blank line and title row. It is followed by
      // the two uncertainty blocks.
      WriteQualityControlWarnings(dataFile, result, localize, separator);

      result.AppendLine("");
      // The ISO block has seven rows, including Method and #_Stations. Each value is formatted as
      // a percent from a fraction.
      result.AppendLine(localize ? Lang.PC_Export_DischargeUncertainty_Iso : "Discharge_Uncertainty_ISO");
      result.AppendLine((localize ? Lang.PC_Export_DischargeUncertainty_Overall : "Overall") + separator + Measurements.FractionPercent.ConvertToDisplayUnitAndFormatWithUnitNameShowNaN(dataFile.Calculations.UncertaintyIso.Overall, separator));
      result.AppendLine((localize ? Lang.PC_Export_DischargeUncertainty_Accuracy : "Accuracy") + separator + Measurements.FractionPercent.ConvertToDisplayUnitAndFormatWithUnitNameShowNaN(dataFile.Calculations.UncertaintyIso.Accuracy, separator));
      result.AppendLine((localize ? Lang.PC_Export_DischargeUncertainty_Depth : "Depth") + separator + Measurements.FractionPercent.ConvertToDisplayUnitAndFormatWithUnitNameShowNaN(dataFile.Calculations.UncertaintyIso.Depth, separator));
      result.AppendLine((localize ? Lang.PC_Export_DischargeUncertainty_Velocity : "Velocity") + separator + Measurements.FractionPercent.ConvertToDisplayUnitAndFormatWithUnitNameShowNaN(dataFile.Calculations.UncertaintyIso.Velocity, separator));
      result.AppendLine((localize ? Lang.PC_Export_DischargeUncertainty_Width : "Width") + separator + Measurements.FractionPercent.ConvertToDisplayUnitAndFormatWithUnitNameShowNaN(dataFile.Calculations.UncertaintyIso.Width, separator));
      result.AppendLine((localize ? Lang.PC_Export_DischargeUncertainty_Method : "Method") + separator + Measurements.FractionPercent.ConvertToDisplayUnitAndFormatWithUnitNameShowNaN(dataFile.Calculations.UncertaintyIso.Method, separator));
      result.AppendLine((localize ? Lang.PC_Export_DischargeUncertainty_NumberOfStations : "#_Stations") + separator + Measurements.FractionPercent.ConvertToDisplayUnitAndFormatWithUnitNameShowNaN(dataFile.Calculations.UncertaintyIso.NumberOfStations, separator));

      result.AppendLine("");
      // The IVE block uses the same row labels as ISO but has only five rows, without Method and
      // #_Stations.
      result.AppendLine(localize ? Lang.PC_Export_DischargeUncertainty_Ive : "Discharge_Uncertainty_IVE");
      result.AppendLine((localize ? Lang.PC_Export_DischargeUncertainty_Overall : "Overall") + separator + Measurements.FractionPercent.ConvertToDisplayUnitAndFormatWithUnitNameShowNaN(dataFile.Calculations.UncertaintyIve.Overall, separator));
      result.AppendLine((localize ? Lang.PC_Export_DischargeUncertainty_Accuracy : "Accuracy") + separator + Measurements.FractionPercent.ConvertToDisplayUnitAndFormatWithUnitNameShowNaN(dataFile.Calculations.UncertaintyIve.Accuracy, separator));
      result.AppendLine((localize ? Lang.PC_Export_DischargeUncertainty_Depth : "Depth") + separator + Measurements.FractionPercent.ConvertToDisplayUnitAndFormatWithUnitNameShowNaN(dataFile.Calculations.UncertaintyIve.Depth, separator));
      result.AppendLine((localize ? Lang.PC_Export_DischargeUncertainty_Velocity : "Velocity") + separator + Measurements.FractionPercent.ConvertToDisplayUnitAndFormatWithUnitNameShowNaN(dataFile.Calculations.UncertaintyIve.Velocity, separator));
      result.AppendLine((localize ? Lang.PC_Export_DischargeUncertainty_Width : "Width") + separator + Measurements.FractionPercent.ConvertToDisplayUnitAndFormatWithUnitNameShowNaN(dataFile.Calculations.UncertaintyIve.Width, separator));

      // The supplemental-data and beam-check blocks each start with their own blank line and close
      // the overview section.
      WriteSupplementalDataInfo(dataFile, result, localize, separator);
      WriteBeamCheckSummary(dataFile, result, localize, separator);
    }

    /// <summary>
    /// Writes the table section. When showHeaders is true, two header rows come first: column
    /// names, then units in parentheses. After that each station adds one row per point
    /// measurement, or a single row if it has none. Stations are written in list order.
    /// </summary>
    private static void WritePointMeasurementSection(DataFile dataFile, StringBuilder result, bool showHeaders, bool localize, string separator)
    {
      if (showHeaders)
      {
        // There are 32 column names here. Both row writers below add exactly 32 fields in this
        // same order, so any column added or moved must be changed in all four places.
        result.AppendLine((localize ? Lang.PC_Export_Header_Station : "St") +
          separator + (localize ? Lang.PC_Export_Header_Clock : "Clock") +
          separator + (localize ? Lang.PC_Export_Header_GPSLatitude : "GPSLat") +
          separator + (localize ? Lang.PC_Export_Header_GPSLongitude : "GPSLon") +
          separator + (localize ? Lang.PC_Export_Header_Loc : "Loc") +
          separator + (localize ? Lang.PC_Export_Header_LocY : "LocY") +
          separator + (localize ? Lang.PC_Export_Header_FinalD : "FinalD") +
          separator + (localize ? Lang.PC_Export_Header_IceThickness : "IceD") +
          separator + (localize ? Lang.PC_Export_Header_WaterSurfaceToBottomOfIce : "WsIceD") +
          separator + (localize ? Lang.PC_Export_Header_WaterSurfaceToBottomOfSlush : "WsSlushD") +
          separator + (localize ? Lang.PC_Export_Header_PercentDepth : "%Dep") +
          separator + (localize ? Lang.PC_Export_Header_MeasD : "MeasD") +
          separator + (localize ? Lang.PC_Export_Header_NPts : "Npts") +
          separator + (localize ? Lang.PC_Export_Header_Spike : "Spike") +
          separator + (localize ? Lang.PC_Export_Header_VelX : "VelX") +
          separator + (localize ? Lang.PC_Export_Header_VelY : "VelY") +
          separator + (localize ? Lang.PC_Export_Header_VelZ : "VelZ") +
          separator + (localize ? Lang.PC_Export_Header_Angle : "Angle") +
          separator + (localize ? Lang.PC_Export_Header_VxErr : "VxErr") +
          separator + (localize ? Lang.PC_Export_Header_VyErr : "VyErr") +
          separator + (localize ? Lang.PC_Export_Header_VzErr : "VzErr") +
          separator + (localize ? Lang.PC_Export_Header_Snr1 : "SNR1") +
          separator + (localize ? Lang.PC_Export_Header_Snr2 : "SNR2") +
          separator + (localize ? Lang.PC_Export_Header_Snr3 : "SNR3") +
          separator + (localize ? Lang.PC_Export_Header_Bnd : "Bnd") +
          separator + (localize ? Lang.PC_Export_Header_Temp : "Temp") +
          separator + (localize ? Lang.PC_Export_Header_Tilt : "Tilt") +
          separator + (localize ? Lang.PC_Export_Header_CorrFact : "CorrFact") +
          separator + (localize ? Lang.PC_Export_Header_PanelVelocity : "MeanV") +
          separator + (localize ? Lang.PC_Export_Header_Area : "Area") +
          separator + (localize ? Lang.PC_Export_Header_Flow : "Flow") +
          separator + (localize ? Lang.PC_Export_Header_PercentQ : "%Q"));
        // The unit row matches the 32 columns above. Unit abbreviations are read from the current
        // display units, the same ones the row writers use when converting values. Columns without
        // a unit show "()" and count columns show "(#)".
        result.AppendLine("(#)" +
          separator + "()" +
          separator + "(" + (localize ? Lang.PC_Export_Header_DegreesNorthAbbreviation : "deg N") + ")" +
          separator + "(" + (localize ? Lang.PC_Export_Header_DegreesEastAbbreviation : "deg E") + ")" +
          separator + "(" + Measurements.Distance.DisplayUnit.Abbreviation + ")" +
          separator + "(" + Measurements.Distance.DisplayUnit.Abbreviation + ")" +
          separator + "(" + Measurements.Depth.DisplayUnit.Abbreviation + ")" +
          separator + "(" + Measurements.Distance.DisplayUnit.Abbreviation + ")" +
          separator + "(" + Measurements.Distance.DisplayUnit.Abbreviation + ")" +
          separator + "(" + Measurements.Distance.DisplayUnit.Abbreviation + ")" +
          separator + "(" + Measurements.FractionDecimal.DisplayUnit.Abbreviation + ")" +
          separator + "(" + Measurements.Depth.DisplayUnit.Abbreviation + ")" +
          separator + "(#)" +
          separator + "(#)" +
          separator + "(" + Measurements.WaterSpeed.DisplayUnit.Abbreviation + ")" +
          separator + "(" + Measurements.WaterSpeed.DisplayUnit.Abbreviation + ")" +
          separator + "(" + Measurements.WaterSpeed.DisplayUnit.Abbreviation + ")" +
          separator + "(" + Measurements.Angle.DisplayUnit.Abbreviation + ")" +
          separator + "(" + Measurements.WaterSpeed.DisplayUnit.Abbreviation + ")" +
          separator + "(" + Measurements.WaterSpeed.DisplayUnit.Abbreviation + ")" +
          separator + "(" + Measurements.WaterSpeed.DisplayUnit.Abbreviation + ")" +
          separator + "(" + Measurements.Snr.DisplayUnit.Abbreviation + ")" +
          separator + "(" + Measurements.Snr.DisplayUnit.Abbreviation + ")" +
          separator + "(" + Measurements.Snr.DisplayUnit.Abbreviation + ")" +
          separator + "()" +
          separator + "(" + Measurements.Temperature.DisplayUnit.Abbreviation + ")" +
          separator + "(" + Measurements.Angle.DisplayUnit.Abbreviation + ")" +
          separator + "(" + Measurements.FractionDecimal.DisplayUnit.Abbreviation + ")" +
          separator + "(" + Measurements.WaterSpeed.DisplayUnit.Abbreviation + ")" +
          separator + "(" + Measurements.Area.DisplayUnit.Abbreviation + ")" +
          separator + "(" + Measurements.Flow.DisplayUnit.Abbreviation + ")" +
          separator + "(" + MeasurementTypeImplementations.FractionMeasurementType.PercentUnit.Abbreviation + ")");
      }

      // The loop index is passed down as the station number, so stations are numbered from 000.
      for (int i = 0; i < dataFile.Stations.Count; i++)
      {
        // Any() decides which row layout a station gets. A station with an empty PointMeasurements
        // list still gets one row, so every station appears in the table.
        if (dataFile.Stations[i].PointMeasurements.Any())
        {
          WriteStationWithPointMeasurements(dataFile, result, separator, i);
        }
        else
        {
          WriteStationWithoutPointMeasurements(dataFile, result, separator, i);
        }
      }
    }

    /// <summary>
    /// Writes one row for each point measurement of the given station. Station-level fields such as
    /// location, depth, ice values and correction factor repeat on every row. The station totals
    /// appear only on the first row.
    /// </summary>
    private static void WriteStationWithPointMeasurements(
      DataFile dataFile, StringBuilder result, string separator, int iStation)
    {
      for (int pm = 0; pm < dataFile.Stations[iStation].PointMeasurements.Count; pm++)
      {
        var cm = dataFile.Stations[iStation].PointMeasurements[pm];
        // The station index is zero-padded to at least three digits: index 7 becomes "007" and
        // index 1234 stays "1234".
        var str = string.Format(CultureInfo.InvariantCulture, "{0}", iStation.ToString("D3"));
        // The clock column is the point measurement's own start time shifted to local time,
        // written with no date.
        str += separator + (cm.StartTime + dataFile.Properties.LocalTimeUtcOffset).ToString("HH:mm:ss");
        // Without a GPS fix on the station, both position columns are NaN formatted as angles.
        if (dataFile.Stations[iStation].Gps == null)
        {
          str += separator + Measurements.Angle.ConvertToDisplayUnitAndFormatShowNaN(double.NaN) + separator + Measurements.Angle.ConvertToDisplayUnitAndFormatShowNaN(double.NaN);
        }
        else
        {
          // Each of these three blocks checks for one GPS display format and adds the latitude and
          // longitude columns in that format. The first flag is true for the latitude call and
          // false for the longitude call.
          if (Measurements.GpsPosition.DisplayUnit == MeasurementTypeImplementations.GpsPositionMeasurementType.DecimalDegrees)
          {
            str += separator + LatitudeLongitudeConverter.NumberToStringDigits(dataFile.Stations[iStation].Gps.Latitude, true, false, LatitudeLongitudeFormat.DecimalDegreesDirection, Measurements.GpsPosition.DisplayDecimals)
              + separator + LatitudeLongitudeConverter.NumberToStringDigits(dataFile.Stations[iStation].Gps.Longitude, false, false, LatitudeLongitudeFormat.DecimalDegreesDirection, Measurements.GpsPosition.DisplayDecimals);
          }

          if (Measurements.GpsPosition.DisplayUnit == MeasurementTypeImplementations.GpsPositionMeasurementType.DegreesDecimalMinutes)
          {
            str += separator + LatitudeLongitudeConverter.NumberToStringDigits(dataFile.Stations[iStation].Gps.Latitude, true, false, LatitudeLongitudeFormat.DegreesDecimalMinutesDirection, Measurements.GpsPosition.DisplayDecimals)
              + separator + LatitudeLongitudeConverter.NumberToStringDigits(dataFile.Stations[iStation].Gps.Longitude, false, false, LatitudeLongitudeFormat.DegreesDecimalMinutesDirection, Measurements.GpsPosition.DisplayDecimals);
          }

          if (Measurements.GpsPosition.DisplayUnit == MeasurementTypeImplementations.GpsPositionMeasurementType.DegreesMinutesDecimalSeconds)
          {
            str += separator + LatitudeLongitudeConverter.NumberToStringDigits(dataFile.Stations[iStation].Gps.Latitude, true, false, LatitudeLongitudeFormat.DegreesMinutesDecimalSecondsDirection, Measurements.GpsPosition.DisplayDecimals)
              + separator + LatitudeLongitudeConverter.NumberToStringDigits(dataFile.Stations[iStation].Gps.Longitude, false, false, LatitudeLongitudeFormat.DegreesMinutesDecimalSecondsDirection, Measurements.GpsPosition.DisplayDecimals);
          }
        }
        // Location and LocationY are station values, so every point-measurement row of a station
        // shows the same numbers.
        str += separator + Measurements.Distance.ConvertToDisplayUnitAndFormatShowNaN(dataFile.Stations[iStation].Location) +
                            separator + Measurements.Distance.ConvertToDisplayUnitAndFormatShowNaN(dataFile.Stations[iStation].LocationY);
        // Final depth is taken from StationHelper.GetFinalDepth, and the next-but-one column uses
        // the same value.
        str += separator + Measurements.Depth.ConvertToDisplayUnitAndFormatShowNaN(StationHelper.GetFinalDepth(dataFile.Stations[iStation]));
        str += separator + Measurements.Distance.ConvertToDisplayUnitAndFormatShowNaN(dataFile.Stations[iStation].IceThickness) +
                            separator + Measurements.Distance.ConvertToDisplayUnitAndFormatShowNaN(dataFile.Stations[iStation].WaterSurfaceToBottomOfIce) +
                            separator + Measurements.Distance.ConvertToDisplayUnitAndFormatShowNaN(dataFile.Stations[iStation].WaterSurfaceToBottomOfSlush);
        // %Dep is the point measurement's fractional depth, shown in decimal-fraction display
        // units.
        str += separator + Measurements.FractionDecimal.ConvertToDisplayUnitAndFormatShowNaN(cm.FractionalDepth);
        // The measurement depth is the final depth minus the point measurement's distance from the
        // bottom. For example, a final depth of 1.20 and a distance of 0.48 give 0.72, converted
        // to depth display units afterwards.
        str += separator + Measurements.Depth.ConvertToDisplayUnitAndFormatShowNaN(StationHelper.GetFinalDepth(dataFile.Stations[iStation]) - cm.DistanceFromBottom);
        // Sample and spike counts are integers formatted with "D", with no unit conversion.
        str += separator + cm.Calculations.Samples.ToString("D");
        str += separator + cm.Calculations.Spikes.ToString("D");

        str += separator + Measurements.WaterSpeed.ConvertToDisplayUnitAndFormatShowNaN(cm.Calculations.Velocity.X) +
                          separator + Measurements.WaterSpeed.ConvertToDisplayUnitAndFormatShowNaN(cm.Calculations.Velocity.Y) +
                          separator + Measurements.WaterSpeed.ConvertToDisplayUnitAndFormatShowNaN(cm.Calculations.Velocity.Z);
        // Angle is the point measurement's flow angle.
        str += separator + Measurements.Angle.ConvertToDisplayUnitAndFormatShowNaN(cm.Calculations.FlowAngle);
        str += separator + Measurements.WaterSpeed.ConvertToDisplayUnitAndFormatShowNaN(cm.Calculations.VelocityStandardError.X) +
                          separator + Measurements.WaterSpeed.ConvertToDisplayUnitAndFormatShowNaN(cm.Calculations.VelocityStandardError.Y) +
                          separator + Measurements.WaterSpeed.ConvertToDisplayUnitAndFormatShowNaN(cm.Calculations.VelocityStandardError.Z);
        // Three SNR columns, one per beam, Beam0 to Beam2, in header columns SNR1 to SNR3.
        str += separator + Measurements.Snr.ConvertToDisplayUnitAndFormatShowNaN(cm.Calculations.Snr.Beam0) +
                          separator + Measurements.Snr.ConvertToDisplayUnitAndFormatShowNaN(cm.Calculations.Snr.Beam1) +
                          separator + Measurements.Snr.ConvertToDisplayUnitAndFormatShowNaN(cm.Calculations.Snr.Beam2);
        // The boundary-avoidance value is added as its own ToString text, with no unit formatter.
        str += separator + cm.Calculations.BoundaryAvoidance;
        // Temperature and tilt are the averages from the point measurement's sample statistics.
        str += separator + Measurements.Temperature.ConvertToDisplayUnitAndFormatShowNaN(cm.SampleStatistics.Temperature.Average);
        str += separator + Measurements.Angle.ConvertToDisplayUnitAndFormatShowNaN(cm.SampleStatistics.Tilt.Average);
        // The correction factor is always written with two decimals in the current culture, for
        // example 0.9 becomes "0.90".
        str += separator + dataFile.Stations[iStation].CorrectionFactor.ToString("F2");
        // The station-level MeanV, Area, Flow and %Q go only on the first row of each station.
        // Later rows get formatted NaN, so each station's discharge appears once in the Flow
        // column.
        if (pm == 0)
        {
          // MeanV is the X component of the station's mean panel velocity.
          str += separator + Measurements.WaterSpeed.ConvertToDisplayUnitAndFormatShowNaN(dataFile.Stations[iStation].Calculations.MeanPanelVelocity.X);
          str += separator + Measurements.Area.ConvertToDisplayUnitAndFormatShowNaN(dataFile.Stations[iStation].Calculations.Area);
          str += separator + Measurements.Flow.ConvertToDisplayUnitAndFormatShowNaN(dataFile.Stations[iStation].Calculations.Discharge);
          str += separator + Measurements.FractionPercent.ConvertToDisplayUnitAndFormatShowNaN(dataFile.Stations[iStation].Calculations.FractionOfTotalDischarge);
        }
        else
        {
          // These NaN values still go through the unit formatters, so the placeholder text matches
          // how NaN looks in filled rows.
          str += separator + Measurements.WaterSpeed.ConvertToDisplayUnitAndFormatShowNaN(double.NaN);
          str += separator + Measurements.Area.ConvertToDisplayUnitAndFormatShowNaN(double.NaN);
          str += separator + Measurements.Flow.ConvertToDisplayUnitAndFormatShowNaN(double.NaN);
          str += separator + Measurements.FractionPercent.ConvertToDisplayUnitAndFormatShowNaN(double.NaN);

        }
        result.AppendLine(str);
      }
    }

    /// <summary>
    /// Writes the single row for a station with no point measurements. It follows the same
    /// 32-column layout as the other row writer. The per-measurement fields are filled with literal
    /// "NaN" and zero counts, while station fields and station totals are filled in.
    /// </summary>
    private static void WriteStationWithoutPointMeasurements(DataFile dataFile, StringBuilder result, string separator, int iStation)
    {
      // The zero is formatted with "F0" below and gives "0" for the Npts and Spike columns.
      var doubleZero = 0.0;

      var str = string.Format(CultureInfo.InvariantCulture, "{0}", iStation.ToString("D3"));
      // With no point measurement to give a start time, the clock column uses the station's
      // creation time shifted to local time.
      str += separator + (dataFile.Stations[iStation].CreationTime + dataFile.Properties.LocalTimeUtcOffset).ToString("HH:mm:ss");
      if (dataFile.Stations[iStation].Gps == null)
      {
        str += separator + Measurements.Angle.ConvertToDisplayUnitAndFormatShowNaN(double.NaN) + separator + Measurements.Angle.ConvertToDisplayUnitAndFormatShowNaN(double.NaN);
      }
      else
      {
        // Here the GPS latitude and longitude go through the Angle formatter, not
        // LatitudeLongitudeConverter, so they do not follow the GPS display format used in the
        // other row writer.
        str += separator + Measurements.Angle.ConvertToDisplayUnitAndFormatShowNaN(dataFile.Stations[iStation].Gps.Latitude) + separator + Measurements.Angle.ConvertToDisplayUnitAndFormatShowNaN(dataFile.Stations[iStation].Gps.Longitude);
      }
      str += separator + Measurements.Distance.ConvertToDisplayUnitAndFormatShowNaN(dataFile.Stations[iStation].Location) +
                          separator + Measurements.Distance.ConvertToDisplayUnitAndFormatShowNaN(dataFile.Stations[iStation].LocationY);
      str += separator + Measurements.Depth.ConvertToDisplayUnitAndFormatShowNaN(StationHelper.GetFinalDepth(dataFile.Stations[iStation]));
      str += separator + Measurements.Distance.ConvertToDisplayUnitAndFormatShowNaN(dataFile.Stations[iStation].IceThickness) +
                          separator + Measurements.Distance.ConvertToDisplayUnitAndFormatShowNaN(dataFile.Stations[iStation].WaterSurfaceToBottomOfIce) +
                          separator + Measurements.Distance.ConvertToDisplayUnitAndFormatShowNaN(dataFile.Stations[iStation].WaterSurfaceToBottomOfSlush);

      // These literal "NaN" strings fill %Dep and MeasD. They are written directly, not through a
      // formatter.
      str += separator + "NaN";
      str += separator + "NaN";
      // Npts and Spike are written as "0", not NaN.
      str += separator + doubleZero.ToString("F0");
      str += separator + doubleZero.ToString("F0");

      // NaN for VelX, VelY, VelZ and Angle.
      str += separator + "NaN";
      str += separator + "NaN";
      str += separator + "NaN";
      str += separator + "NaN";

      // NaN for VxErr, VyErr and VzErr, then NaN for SNR1 to SNR3.
      str += separator + "NaN";
      str += separator + "NaN";
      str += separator + "NaN";

      str += separator + "NaN";
      str += separator + "NaN";
      str += separator + "NaN";

      // Boundary avoidance here comes from the station's own calculations, since there is no point
      // measurement to take it from.
      str += separator + dataFile.Stations[iStation].Calculations.BoundaryAvoidance;

      // NaN for Temp and Tilt, then the correction factor with two decimals as in the other row
      // writer.
      str += separator + "NaN";
      str += separator + "NaN";
      str += separator + dataFile.Stations[iStation].CorrectionFactor.ToString("F2");
      // The station totals are always written, since this station has only this one row.
      str += separator + Measurements.WaterSpeed.ConvertToDisplayUnitAndFormatShowNaN(dataFile.Stations[iStation].Calculations.MeanPanelVelocity.X);
      str += separator + Measurements.Area.ConvertToDisplayUnitAndFormatShowNaN(dataFile.Stations[iStation].Calculations.Area);
      str += separator + Measurements.Flow.ConvertToDisplayUnitAndFormatShowNaN(dataFile.Stations[iStation].Calculations.Discharge);
      str += separator + Measurements.FractionPercent.ConvertToDisplayUnitAndFormatShowNaN(dataFile.Stations[iStation].Calculations.FractionOfTotalDischarge);

      result.AppendLine(str);
    }

    /// <summary>
    /// Appends a blank line and the supplemental-data block. A null list writes only a count row of
    /// 0. A non-null list writes its count, a header row with the current display-unit
    /// abbreviations, and one row per record.
    /// </summary>
    private static void WriteSupplementalDataInfo(DataFile dataFile, StringBuilder result, bool localize, string separator)
    {
      result.AppendLine("");

      if (dataFile.SupplementalData == null)
      {
        result.AppendLine((localize ? Lang.PC_Export_SupplementalData : "Supplemental_Data") + separator + "#" + separator + "0");
      }
      else
      {
        // The "#" sits in the second column and the count in the third, the same layout as the
        // beam-check count row.
        result.AppendLine((localize ? Lang.PC_Export_SupplementalData : "Supplemental_Data") + separator + "#" + separator + dataFile.SupplementalData.Count.ToString("D"));

        // The seven headers match the seven fields in each row below. Unit abbreviations are put
        // inside each header because the rows hold bare converted numbers.
        result.AppendLine(
          (localize ? Lang.PC_Export_RecordNumber : "Record_Number") + separator +
          (localize ? Lang.PC_Export_SupplementalData_DateTime : "Date_And_Time") + separator +
          (localize ? Lang.PC_Export_SupplementalData_GaugeHeight : "Gauge_Height") + " (" + Measurements.Depth.DisplayUnit.Abbreviation + ")" + separator +
          (localize ? Lang.PC_Export_SupplementalData_RatedDischarge : "Rated_Discharge") + " (" + Measurements.Flow.DisplayUnit.Abbreviation + ")" + separator +
          (localize ? Lang.PC_OpenFile_FileTab_Settings_DataCollectionSettings_Temperature : "Temperature") + " (" + Measurements.Temperature.DisplayUnit.Abbreviation + ")" + separator +
          (localize ? Lang.PC_OpenFile_FileTab_Settings_DataCollectionSettings_Salinity : "Salinity") + " (" + Measurements.Salinity.DisplayUnit.Abbreviation + ")" + separator +
          (localize ? Lang.PC_Export_SupplementalData_Comments : "Comments"));

        for (int i = 0; i < dataFile.SupplementalData.Count; i++)
        {
          // Record numbers start at 1 and are zero-padded to at least two digits, as in the
          // beam-check rows.
          var str = (i + 1).ToString("D2");
          // The time is shifted by the file's local offset and formatted with date and time.
          str += separator + (dataFile.SupplementalData[i].Time + dataFile.Properties.LocalTimeUtcOffset).ToString("yyyy-MM-dd HH:mm:ss");
          // The gauge height value is converted with the Distance formatter, while its header
          // shows the Depth unit abbreviation.
          str += separator + Measurements.Distance.ConvertToDisplayUnitAndFormatShowNaN(dataFile.SupplementalData[i].GaugeHeight);
          str += separator + Measurements.Flow.ConvertToDisplayUnitAndFormatShowNaN(dataFile.SupplementalData[i].RatedDischarge);
          str += separator + Measurements.Temperature.ConvertToDisplayUnitAndFormatShowNaN(dataFile.SupplementalData[i].Temperature);
          str += separator + Measurements.Salinity.ConvertToDisplayUnitAndFormatShowNaN(dataFile.SupplementalData[i].Salinity);
          // The comment is added as it is. A comment that holds the separator or a line break
          // would add fields or lines to this block.
          str += separator + dataFile.SupplementalData[i].Comment;

          result.AppendLine(str);
        }
      }
    }

    /// <summary>
    /// Writes a blank line, a title row and 20 pass/fail rows, each checked against the file-level
    /// Calculations.Warnings flags. Every row is label, an empty column and "Pass" or "Fail".
    /// </summary>
    private static void WriteQualityControlWarnings(DataFile dataFile, StringBuilder result, bool localize, string separator)
    {
      string str;
      result.AppendLine("");

      str = localize ? Lang.PC_Export_QualityControl : "Quality_Control_Checks";
      result.AppendLine(str);

      // Each row reuses the str variable and appends it right away, so the rows come out in the
      // order written here.
      str = (localize ? Lang.PC_Export_QualityControl_StationSpacing : "Station_Spacing") + separator + separator + QualityControlWarningStatusString(dataFile.Calculations.Warnings, QualityControlWarnings.StationSpacing, localize);
      result.AppendLine(str);

      // Station_Order fails if either StationOrder or LocationOutsideEdge is set.
      str = (localize ? Lang.PC_Export_QualityControl_StationOrder : "Station_Order") + separator + separator + QualityControlWarningStatusString(dataFile.Calculations.Warnings, QualityControlWarnings.StationOrder | QualityControlWarnings.LocationOutsideEdge, localize);
      result.AppendLine(str);

      str = (localize ? Lang.PC_Export_QualityControl_WaterDepth : "Water_Depth") + separator + separator + QualityControlWarningStatusString(dataFile.Calculations.Warnings, QualityControlWarnings.WaterDepth, localize);
      result.AppendLine(str);

      str = (localize ? Lang.PC_Export_QualityControl_BoundaryInterference : "Boundary_Interference") + separator + separator + QualityControlWarningStatusString(dataFile.Calculations.Warnings, QualityControlWarnings.BoundaryInterference, localize);
      result.AppendLine(str);

      str = (localize ? Lang.PC_Export_QualityControl_FractionalDepthOutOfRange : "Fractional_Depth") + separator + separator + QualityControlWarningStatusString(dataFile.Calculations.Warnings, QualityControlWarnings.FractionalDepthOutOfRange, localize);
      result.AppendLine(str);

      str = (localize ? Lang.PC_Export_QualityControl_LowSnr : "Low_SNR") + separator + separator + QualityControlWarningStatusString(dataFile.Calculations.Warnings, QualityControlWarnings.LowSnr, localize);
      result.AppendLine(str);

      str = (localize ? Lang.PC_Export_QualityControl_ApproachingLowSnr : "Approaching_Low_SNR") + separator + separator + QualityControlWarningStatusString(dataFile.Calculations.Warnings, QualityControlWarnings.ApproachingLowSnr, localize);
      result.AppendLine(str);

      // This row's English label names the passing case: it reads Pass when the
      // SnrDiffersBetweenBeams flag is clear.
      str = (localize ? Lang.PC_Export_QualityControl_SnrDiffersBetweenBeams : "Beam_SNRs_Similar") + separator + separator + QualityControlWarningStatusString(dataFile.Calculations.Warnings, QualityControlWarnings.SnrDiffersBetweenBeams, localize);
      result.AppendLine(str);

      str = (localize ? Lang.PC_Export_QualityControl_SingleBeamSnrVariation : "Large_SNR_Variation") + separator + separator + QualityControlWarningStatusString(dataFile.Calculations.Warnings, QualityControlWarnings.SingleBeamSnrVariation, localize);
      result.AppendLine(str);

      str = (localize ? Lang.PC_Export_QualityControl_SnrChangeMidTransect : "SNR_Threshold_Variation") + separator + separator + QualityControlWarningStatusString(dataFile.Calculations.Warnings, QualityControlWarnings.SnrChangeMidTransect, localize);
      result.AppendLine(str);

      str = (localize ? Lang.PC_Export_QualityControl_BadVelocityStandardError : "Velocity_Standard_Error") + separator + separator + QualityControlWarningStatusString(dataFile.Calculations.Warnings, QualityControlWarnings.BadVelocityStandardError, localize);
      result.AppendLine(str);

      str = (localize ? Lang.PC_Export_QualityControl_TooManyVelocitySpikes : "Percent_Of_Spikes") + separator + separator + QualityControlWarningStatusString(dataFile.Calculations.Warnings, QualityControlWarnings.TooManyVelocitySpikes, localize);
      result.AppendLine(str);

      str = (localize ? Lang.PC_Export_QualityControl_LargeVelocityAngle : "Velocity_Angle") + separator + separator + QualityControlWarningStatusString(dataFile.Calculations.Warnings, QualityControlWarnings.LargeVelocityAngle, localize);
      result.AppendLine(str);

      str = (localize ? Lang.PC_Export_QualityControl_LargeWadingRodAngle : "Rod_Angle") + separator + separator + QualityControlWarningStatusString(dataFile.Calculations.Warnings, QualityControlWarnings.LargeWadingRodAngle, localize);
      result.AppendLine(str);

      str = (localize ? Lang.PC_Export_QualityControl_HighPercentOfDischarge : "Station_Discharge") + separator + separator + QualityControlWarningStatusString(dataFile.Calculations.Warnings, QualityControlWarnings.HighPercentOfDischarge, localize);
      result.AppendLine(str);

      str = (localize ? Lang.PC_Export_QualityControl_EndEdgeLocation : "End_Edge_Location") + separator + separator + QualityControlWarningStatusString(dataFile.Calculations.Warnings, QualityControlWarnings.EndEdgeLocation, localize);
      result.AppendLine(str);

      // The file-level noise, peak location and peak shape rows check the same flags the
      // beam-check block checks for each beam check.
      str = (localize ? Lang.PC_Export_QualityControl_NoiseLevel : "Noise_Level") + separator + separator + QualityControlWarningStatusString(dataFile.Calculations.Warnings, QualityControlWarnings.NoiseLevel, localize);
      result.AppendLine(str);

      str = (localize ? Lang.PC_Export_QualityControl_PeakPositionDiffersBetweenBeams : "Peak_Location") + separator + separator + QualityControlWarningStatusString(dataFile.Calculations.Warnings, QualityControlWarnings.PeakPosition, localize);
      result.AppendLine(str);

      str = (localize ? Lang.PC_Export_QualityControl_PeakShape : "Peak_Shape") + separator + separator + QualityControlWarningStatusString(dataFile.Calculations.Warnings, QualityControlWarnings.PeakShape, localize);
      result.AppendLine(str);

      // The last row reports ValidationFailed. The ISO uncertainty block follows it in
      // WriteOverviewSection.
      str = (localize ? Lang.PC_Export_QualityControl_ValidationFailed : "Pre_Calculation_Validation") + separator + separator + QualityControlWarningStatusString(dataFile.Calculations.Warnings, QualityControlWarnings.ValidationFailed, localize);
      result.AppendLine(str);
    }
  }
}
