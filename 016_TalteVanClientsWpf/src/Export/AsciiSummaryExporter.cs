/*
 * Builds a plain-text discharge measurement summary, as a list of lines, from a moving-boat data
 * session. Export starts a new list and calls the section builders in a fixed order, adding a
 * blank line after each one. Most sections read the session's enabled ADCP measurements and take
 * the first one as the reference. The system, setup and calculation sections add a "*" to a value
 * that differs in any other enabled measurement. Rows are "label;value" pairs, except the
 * per-transect results table, which is tab-separated.
 */
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using TalteVan.AppLogic.Screens.MovingBoat.DataSession;
using TalteVan.AppLogic.Screens.MovingBoat.DataSession.Parameters;
using TalteVan.AppLogic.Screens.MovingBoat.DataSession.SessionSummary;
using TalteVan.Framework.Data;
using TalteVan.Framework.Data.MovingBoat;
using TalteVan.Units;

namespace TalteVan.Clients.Wpf.Export
{
  /// <summary>
  /// Each Export call creates a new list from the session's current state, so a list returned
  /// earlier is not changed by a later call.
  /// </summary>
  public class AsciiSummaryExporter
  {
    /// <summary>
    /// Only a reference is stored, so the export reflects whatever the session holds when Export
    /// runs, not when the exporter was built.
    /// </summary>
    private readonly MovingBoatDataSessionModel _dataSession;

    /// <summary>
    /// Output buffer shared by every section builder. It stays null until Export first runs, and
    /// each builder checks for that and writes nothing.
    /// </summary>
    private List<string> _summary;

    public AsciiSummaryExporter(MovingBoatDataSessionModel dataSession)
    {
      _dataSession = dataSession;
    }

    /// <summary>
    /// Returns an empty list when no session summary item has an enabled measurement. Otherwise it
    /// returns a title, a date line, the sections and a two-line footer.
    /// </summary>
    public List<string> Export()
    {
      _summary = new List<string>();

      // Items with a null Measurement are dropped here, so they neither count toward the empty
      // check nor supply the date.
      var enabledSessionSummaryItems = _dataSession.SessionSummary.SessionSummaryItems.Where(ss => ss.Measurement != null && ss.Measurement.IsEnabledInSessionSummary).ToList();
      if (enabledSessionSummaryItems.Count == 0)
        return _summary;

      _summary.Add("Discharge Measurement Summary");
      // The date comes from the first enabled item only and uses the invariant culture, so the
      // digits and separators stay the same in every locale.
      _summary.Add("Date Measured: " + enabledSessionSummaryItems[0].StartTimeInDisplayTimeZone.ToString("yyyy-MM-dd", DateTimeFormatInfo.InvariantInfo));
      _summary.Add("");

      // The order of these calls sets the order of sections in the output. A builder that returns
      // early still gets its trailing blank line, so two blank lines can appear in a row.
      AddSiteInformationSummary();
      _summary.Add("");

      AddSystemInformationSummary();
      _summary.Add("");

      AddSystemSetupSummary();
      _summary.Add("");

      AddUnitsSummary();
      _summary.Add("");

      AddDischargeCalculationSettingsSummary();
      _summary.Add("");

      AddDischargeResultsSummary();
      _summary.Add("");

      AddSupplementalDataInformationSummary();
      _summary.Add("");

      AddMeasurementResultsSummary();
      _summary.Add("");

      // Explains the "*" suffix that the system information, system setup and discharge
      // calculation sections add to values that differ between measurements.
      _summary.Add("Parameters and settings marked with a * are not constant for all files.");
      _summary.Add("Report generated using TalteVan RSQ v3.2");
      return _summary;
    }

    /// <summary>
    /// Copies site and party fields from the first enabled measurement only. Unlike the later
    /// sections, it never compares measurements, so these rows never get a "*". Its labels use "; "
    /// with a trailing space.
    /// </summary>
    private void AddSiteInformationSummary()
    {
      if (_summary == null)
        return;

      if (_dataSession.AdcpMeasurements.Count == 0)
        return;

      var enabledMeasurements = _dataSession.AdcpMeasurements.Where(measurement => measurement.IsEnabledInSessionSummary).ToList();
      if (enabledMeasurements.Count == 0)
        return;

      // Which measurement counts as first depends on the order of AdcpMeasurements. The same
      // choice is made independently in each section.
      var siteInformation = enabledMeasurements[0].TransectSetup.SiteInformation;

      _summary.Add("Site Information");
      _summary.Add("Site Name; " + siteInformation.SiteName);
      _summary.Add("Station Number; " + siteInformation.StationNumber);
      _summary.Add("Location; " + siteInformation.Location);
      _summary.Add("");

      _summary.Add("Measurement Information");
      _summary.Add("Party; " + siteInformation.Operator);
      _summary.Add("Boat/Motor; " + siteInformation.Vessel);
      _summary.Add("Measurement Number; " + siteInformation.MeasurementNumber);
      _summary.Add("Comments; " + siteInformation.Comments);
    }

    /// <summary>
    /// For each system information parameter, compares every enabled measurement with the first one
    /// and writes one row showing the first measurement's value.
    /// </summary>
    private void AddSystemInformationSummary()
    {
      if (_summary == null)
        return;

      if (_dataSession.AdcpMeasurements.Count == 0)
        return;

      var enabledMeasurements = _dataSession.AdcpMeasurements.Where(measurement => measurement.IsEnabledInSessionSummary).ToList();
      if (enabledMeasurements.Count == 0)
        return;

      var systemInstrumentName = enabledMeasurements[0].AdcpSessionInfo.SystemInfo.InstrumentFullName;
      var instrumentSerialNumber = enabledMeasurements[0].AdcpSessionInfo.SystemInfo.SerialNumber;
      var firmwareVersion = enabledMeasurements[0].AdcpSessionInfo.SystemInfo.InstrumentVersionText;

      _summary.Add("System Information");
      // Walks every enum value from the first one up to, but not including, the End sentinel. A
      // new parameter needs a value placed before the sentinel and a matching case. An index with
      // no case leaves format and text empty and writes an empty row.
      for (var i = (int)SystemInformationParameter.SystemType; i < (int)SystemInformationParameter.SystemInformationParameterEnd; i++)
      {
        var format = "";
        var text = "";
        // The flag is reset for each parameter and, once set, stays true for the rest of the inner
        // loop. The text always shows the first measurement's value. For serials A, A, B the row
        // is "Serial Number;A*".
        bool variableValue = false;
        foreach (var measurement in enabledMeasurements)
        {
          switch ((SystemInformationParameter)i)
          {
            case SystemInformationParameter.SystemType:
              if (measurement.AdcpSessionInfo.SystemInfo.InstrumentFullName != systemInstrumentName)
                variableValue = true;
              format = "System Type;";
              text = variableValue ? systemInstrumentName + "*" : systemInstrumentName;
              break;

            case SystemInformationParameter.SerialNumber:
              if (measurement.AdcpSessionInfo.SystemInfo.SerialNumber != instrumentSerialNumber)
                variableValue = true;
              format = "Serial Number;";
              text = variableValue ? instrumentSerialNumber + "*" : instrumentSerialNumber;
              break;

            case SystemInformationParameter.FirmwareVersion:
              if (measurement.AdcpSessionInfo.SystemInfo.InstrumentVersionText != firmwareVersion)
                variableValue = true;
              format = "Firmware Version;";
              text = variableValue ? firmwareVersion + "*" : firmwareVersion;
              break;
          }
        }
        _summary.Add(format + text);
      }
    }

    /// <summary>
    /// Same comparison scheme as the system information section, but for numeric setup values. They
    /// are converted to display units before they are compared and formatted.
    /// </summary>
    private void AddSystemSetupSummary()
    {
      if (_summary == null)
        return;

      if (_dataSession.AdcpMeasurements.Count == 0)
        return;

      var enabledMeasurements = _dataSession.AdcpMeasurements.Where(measurement => measurement.IsEnabledInSessionSummary).ToList();
      if (enabledMeasurements.Count == 0)
        return;

      // These reference values come from the first enabled measurement. The first iteration
      // compares that measurement with itself, so it never sets the flag.
      var depth = Measurements.Depth.ConvertToDisplayUnit(enabledMeasurements[0].TransectSetup.SystemConfiguration.TransducerDepth);
      var distance = Measurements.Distance.ConvertToDisplayUnit(enabledMeasurements[0].TransectSetup.SystemConfiguration.ScreeningDistance);
      var salinity = Measurements.Salinity.ConvertToDisplayUnit(enabledMeasurements[0].TransectSetup.SystemConfiguration.Salinity);
      var declination = Measurements.Angle.ConvertToDisplayUnit(enabledMeasurements[0].TransectSetup.SystemConfiguration.MagneticDeclination);

      _summary.Add("System Setup");
      for (var i = (int)SystemSetupParameter.TransducerDepth; i < (int)SystemSetupParameter.SystemSetupParameterEnd; i++)
      {
        var format = "";
        var text = "";
        bool variableValue = false;
        foreach (var measurement in enabledMeasurements)
        {
          switch ((SystemSetupParameter)i)
          {
            case SystemSetupParameter.TransducerDepth:
              var measurementDepth = Measurements.Depth.ConvertToDisplayUnit(measurement.TransectSetup.SystemConfiguration.TransducerDepth);
              // Any nonzero difference after conversion marks the row, even a tiny one, so 0.5
              // against 0.5000001 gives a "*". A NaN difference fails the > 0 test and does not
              // mark it.
              if (System.Math.Abs(measurementDepth - depth) > 0)
                variableValue = true;
              // The label carries the current display unit's abbreviation. The value is rendered
              // with the current culture, so its decimal separator follows the user's locale,
              // unlike the invariant dates.
              format = "Transducer Depth (" + Measurements.Depth.DisplayUnit.Abbreviation + ");";
              text = variableValue ? Measurements.Depth.Format(depth).ToString(CultureInfo.CurrentCulture) + "*" : Measurements.Depth.Format(depth).ToString(CultureInfo.CurrentCulture);
              break;

            case SystemSetupParameter.ScreeningDistance:
              var measurementDistance = Measurements.Distance.ConvertToDisplayUnit(measurement.TransectSetup.SystemConfiguration.ScreeningDistance);
              if (System.Math.Abs(measurementDistance - distance) > 0)
                variableValue = true;
              format = "Screening Distance (" + Measurements.Distance.DisplayUnit.Abbreviation + ");";
              text = variableValue ? Measurements.Distance.Format(distance).ToString(CultureInfo.CurrentCulture) + "*" : Measurements.Distance.Format(distance).ToString(CultureInfo.CurrentCulture);
              break;

            case SystemSetupParameter.Salinity:
              var measurementSalinity = Measurements.Salinity.ConvertToDisplayUnit(measurement.TransectSetup.SystemConfiguration.Salinity);
              if (System.Math.Abs(measurementSalinity - salinity) > 0)
                variableValue = true;
              format = "Salinity (" + Measurements.Salinity.DisplayUnit.Abbreviation + ");";
              text = variableValue ? Measurements.Salinity.Format(salinity).ToString(CultureInfo.CurrentCulture) + "*" : Measurements.Salinity.Format(salinity).ToString(CultureInfo.CurrentCulture);
              break;

            case SystemSetupParameter.MagneticDeclination:
              var measurementDeclination = Measurements.Angle.ConvertToDisplayUnit(measurement.TransectSetup.SystemConfiguration.MagneticDeclination);
              if (System.Math.Abs(measurementDeclination - declination) > 0)
                variableValue = true;
              format = "Magnetic Declination (" + Measurements.Angle.DisplayUnit.Abbreviation + ");";
              text = variableValue ? Measurements.Angle.Format(declination).ToString(CultureInfo.CurrentCulture) + "*" : Measurements.Angle.Format(declination).ToString(CultureInfo.CurrentCulture);
              break;
          }
        }
        _summary.Add(format + text);
      }
    }

    /// <summary>
    /// Writes the display unit abbreviations from the global unit settings, not from the session.
    /// These rows appear even when no measurement is enabled, and they have no space after ";".
    /// </summary>
    private void AddUnitsSummary()
    {
      if (_summary == null)
        return;

      _summary.Add("Distance;" + Measurements.Distance.DisplayUnit.Abbreviation);
      _summary.Add("Velocity;" + Measurements.WaterSpeed.DisplayUnit.Abbreviation);
      _summary.Add("Area;" + Measurements.Area.DisplayUnit.Abbreviation);
      _summary.Add("Discharge;" + Measurements.Discharge.DisplayUnit.Abbreviation);
      _summary.Add("Temperature;" + Measurements.Temperature.DisplayUnit.Abbreviation);
    }

    /// <summary>
    /// Compares the translated text of each setting, not the underlying values. Two settings whose
    /// translations are identical therefore count as equal and get no "*".
    /// </summary>
    private void AddDischargeCalculationSettingsSummary()
    {
      if (_summary == null)
        return;

      if (_dataSession.AdcpMeasurements.Count == 0)
        return;

      var enabledMeasurements = _dataSession.AdcpMeasurements.Where(measurement => measurement.IsEnabledInSessionSummary).ToList();
      if (enabledMeasurements.Count == 0)
        return;

      var trackRef = enabledMeasurements[0].TransectSetup.SystemConfiguration.TrackReference.Translate();
      var botFit = enabledMeasurements[0].TransectSetup.ExtrapolationConfiguration.BottomExtrapolation.Method.Translate();
      var leftMethod = enabledMeasurements[0].TransectSetup.EdgeConfiguration.LeftBank.EdgeMethod.Translate();
      var depthRef = enabledMeasurements[0].TransectSetup.SystemConfiguration.DepthReference.Translate();
      var topFit = enabledMeasurements[0].TransectSetup.ExtrapolationConfiguration.TopExtrapolation.Method.Translate();
      var rightMethod = enabledMeasurements[0].TransectSetup.EdgeConfiguration.RightBank.EdgeMethod.Translate();
      var coordinateSystem = enabledMeasurements[0].TransectSetup.SystemConfiguration.CoordinateSystem.Translate();

      _summary.Add("Discharge Calculation Settings");
      // Seven rows are written in the enum's declared order: track reference, bottom fit, left
      // method, depth reference, top fit, right method, coordinate system.
      for (var i = (int)DischargeCalculationSettings.TrackReference; i < (int)DischargeCalculationSettings.DischargeCalculationSettingsEnd; i++)
      {
        var format = "";
        var text = "";
        var variableValue = false;
        foreach (var measurement in enabledMeasurements)
        {
          switch ((DischargeCalculationSettings)i)
          {
            case DischargeCalculationSettings.TrackReference:
              var measurementRef = measurement.TransectSetup.SystemConfiguration.TrackReference.Translate();
              if (measurementRef != trackRef)
                variableValue = true;
              format = "Track Reference;";
              text = variableValue ? trackRef + "*" : trackRef;
              break;

            case DischargeCalculationSettings.BottomFit:
              var measurementBotFit = measurement.TransectSetup.ExtrapolationConfiguration.BottomExtrapolation.Method.Translate();
              if (measurementBotFit != botFit)
                variableValue = true;
              format = "Bottom Fit Type;";
              text = variableValue ? botFit + "*" : botFit;
              break;

            case DischargeCalculationSettings.LeftMethod:
              var measurementLeftMethod = measurement.TransectSetup.EdgeConfiguration.LeftBank.EdgeMethod.Translate();
              if (measurementLeftMethod != leftMethod)
                variableValue = true;
              format = "Left Method;";
              text = variableValue ? leftMethod + "*" : leftMethod;
              break;

            case DischargeCalculationSettings.DepthReference:
              var measurementDepthRef = measurement.TransectSetup.SystemConfiguration.DepthReference.Translate();
              if (measurementDepthRef != depthRef)
                variableValue = true;
              format = "Depth Reference;";
              text = variableValue ? depthRef + "*" : depthRef;
              break;

            case DischargeCalculationSettings.TopFit:
              var measurementTopFit = measurement.TransectSetup.ExtrapolationConfiguration.TopExtrapolation.Method.Translate();
              if (measurementTopFit != topFit)
                variableValue = true;
              format = "Top Fit Type;";
              text = variableValue ? topFit + "*" : topFit;
              break;

            case DischargeCalculationSettings.RightMethod:
              var measurementRightMethod = measurement.TransectSetup.EdgeConfiguration.RightBank.EdgeMethod.Translate();
              if (measurementRightMethod != rightMethod)
                variableValue = true;
              format = "Right Method;";
              text = variableValue ? rightMethod + "*" : rightMethod;
              break;

            case DischargeCalculationSettings.CoordinateSystem:
              var measurementCoordinateSystem = measurement.TransectSetup.SystemConfiguration.CoordinateSystem.Translate();
              if (measurementCoordinateSystem != coordinateSystem)
                variableValue = true;
              format = "Coordinate System;";
              text = variableValue ? coordinateSystem + "*" : coordinateSystem;
              break;
          }
        }
        _summary.Add(format + text);
      }
    }

    /// <summary>
    /// Writes two groups of rows. The first five come from the session's Mean statistics item. The
    /// last four are computed from the raw samples of the enabled measurements.
    /// </summary>
    private void AddDischargeResultsSummary()
    {
      if (_summary == null)
        return;

      // With no summary items at all, nothing is written, not even the sample-based rows that
      // depend only on measurements.
      if (_dataSession.SessionSummary.SessionSummaryItems.Count == 0)
        return;

      // Only the mean item feeds these totals. If there is none, the five rows are still
      // written, with empty values after the separator.
      var item = _dataSession.SessionSummary.SessionSummaryItems.FirstOrDefault(ss => ss.MovingBoatSessionSummaryStatisticsType == MovingBoatSessionSummaryStatisticsType.Mean);
      var width = "";
      var area = "";
      var avgSpeed = "";
      var fracMeas = "";
      var measuredDischarge = "";
      if (item != null)
      {
        width = Measurements.Distance.ConvertToDisplayUnitAndFormat(item.AdcpMeasurementSummary.Width).ToString(CultureInfo.CurrentCulture);
        area = Measurements.Area.ConvertToDisplayUnitAndFormat(item.AdcpMeasurementSummary.Area).ToString(CultureInfo.CurrentCulture);
        avgSpeed = Measurements.WaterSpeed.ConvertToDisplayUnitAndFormat(item.AdcpMeasurementSummary.MeanSpeed).ToString(CultureInfo.CurrentCulture);
        fracMeas = Measurements.FractionPercent.ConvertToDisplayUnitAndFormat(item.AdcpMeasurementSummary.FractionMeasured).ToString(CultureInfo.CurrentCulture);
        // Total Q uses the corrected discharge when it is nonzero, otherwise the uncorrected one.
        // Corrected 0 with total 12.3 gives 12.3; corrected 11.9 gives 11.9.
        measuredDischarge = Measurements.Discharge.ConvertToDisplayUnitAndFormat(System.Math.Abs(item.AdcpMeasurementSummary.TotalDischargeCorrected) > 0 ? item.AdcpMeasurementSummary.TotalDischargeCorrected : item.AdcpMeasurementSummary.TotalDischarge).ToString(CultureInfo.CurrentCulture);
      }

      _summary.Add("Discharge Results");
      _summary.Add("Width (" + Measurements.Distance.DisplayUnit.Abbreviation + ");" + width);
      _summary.Add("Area (" + Measurements.Area.DisplayUnit.Abbreviation + ");" + area);
      _summary.Add("Mean Speed (" + Measurements.WaterSpeed.DisplayUnit.Abbreviation + ");" + avgSpeed);
      _summary.Add("% Measured (" + Measurements.FractionPercent.DisplayUnit.Abbreviation + ");" + fracMeas);
      _summary.Add("Total Q (" + Measurements.Discharge.DisplayUnit.Abbreviation + ");" + measuredDischarge);

      // The sample-based rows need at least one enabled measurement. Without one, the section ends
      // after the five mean rows.
      if (_dataSession.AdcpMeasurements.Count == 0)
        return;

      var enabledMeasurements = _dataSession.AdcpMeasurements.Where(measurement => measurement.IsEnabledInSessionSummary).ToList();
      if (enabledMeasurements.Count == 0)
        return;

      // All four lists collect values across every enabled measurement, so the statistics below
      // cover the whole session, not one transect.
      var sampleNumbers = new List<int>();
      var avgDepth = new List<double>();
      var NumberOfCellsList = new List<double>();
      var maxSpeed = new List<double>();
      foreach (var measurement in enabledMeasurements)
      {
        // The last sample's SampleNumber is used as that transect's sample count. Each enabled
        // measurement must hold at least one sample, because index Count - 1 is read.
        sampleNumbers.Add(measurement.Samples[measurement.Samples.Count - 1].SampleNumber);

        foreach (var sample in measurement.Samples)
        {
          // Adds one depth per sample, read from element 0 of the depth time series. The mean and
          // the maximum are both taken from this single list.
          avgDepth.Add(measurement.DisplayData.Parameters.Depth.GetTimeSeriesData(sample, 0));
          NumberOfCellsList.Add(sample.RiverData.RiverMoving.PResult.NumberOfCells);
        }

        // NumberOfCellsList is not cleared between measurements, so the row bound is the maximum
        // over this measurement and all earlier ones. The cellData.Count check below drops any
        // surplus rows, so they add nothing.
        var numberOfRows = NumberOfCellsList.Max();
        // Each element index of the speed parameter is a separate column with its own profile.
        // Cells are gathered from every column.
        var numberOfCols = measurement.DisplayData.Parameters.Speed.ElementCount;
        foreach (var sample in measurement.Samples)
        {
          for (var rowIdx = 0; rowIdx < numberOfRows; rowIdx++)
          {
            for (var colIdx = 0; colIdx < numberOfCols; colIdx++)
            {
              var profileData = measurement.DisplayData.Parameters.Speed.GetProfileData(measurement, sample, colIdx);
              var cellData = profileData.Cells;
              var firstValidCellIdx = profileData.FirstValidCellIndex;
              var validCellCount = profileData.ValidCellCount;
              var lastValidCellIdx = firstValidCellIdx + validCellCount - 1;
              // Keeps only rows inside the profile's valid range and within its cell list. With
              // first valid index 2 and a valid count of 5, rows 2 to 6 are kept. A valid count of
              // 0 makes the last index 1, so no row passes.
              if (rowIdx < cellData.Count && rowIdx >= firstValidCellIdx && rowIdx <= lastValidCellIdx)
              {
                // Every valid cell speed is collected, and only the maximum over all of them is
                // reported.
                maxSpeed.Add(cellData[rowIdx]);
              }
            }
          }
        }
      }

      // There is one sample number per enabled measurement, so the list is never empty here.
      // Convert.ToInt32 rounds to the nearest even integer at .5, so counts of 120 and 121 average
      // 120.5 and give 120.
      var meanSamples = System.Convert.ToInt32(sampleNumbers.DefaultIfEmpty().Average());
      // DefaultIfEmpty(NaN) makes an empty list give NaN instead of letting Average or Max throw
      // on an empty sequence.
      var meanDepth = avgDepth.DefaultIfEmpty(double.NaN).Average();
      var maxDepth = avgDepth.DefaultIfEmpty(double.NaN).Max();
      var maximumSpeed = maxSpeed.DefaultIfEmpty(double.NaN).Max();

      _summary.Add("Mean Samples Per Transect;" + meanSamples.ToString(CultureInfo.CurrentCulture));
      _summary.Add("Maximum Speed (" + Measurements.WaterSpeed.DisplayUnit.Abbreviation + ");" + Measurements.WaterSpeed.Format(maximumSpeed).ToString(CultureInfo.CurrentCulture));
      _summary.Add("Mean Depth (" + Measurements.Depth.DisplayUnit.Abbreviation + ");" + Measurements.Depth.Format(meanDepth).ToString(CultureInfo.CurrentCulture));
      _summary.Add("Maximum Depth (" + Measurements.Depth.DisplayUnit.Abbreviation + ");" + Measurements.Depth.Format(maxDepth).ToString(CultureInfo.CurrentCulture));
    }

    /// <summary>
    /// Writes a gauge height table with a header and one row per enabled transect whose start or
    /// end gauge height is nonzero. Transects with both heights at zero are left out.
    /// </summary>
    private void AddSupplementalDataInformationSummary()
    {
      if (_summary == null)
        return;

      var transectsSummaryItems = _dataSession.SessionSummary.SessionSummaryItems
        .Where(ss => ss.Measurement != null && ss.Measurement.IsEnabledInSessionSummary)
        .ToList();
      // With no enabled items, not even the header is written.
      if (transectsSummaryItems.Count == 0)
        return;

      // Header
      var summaryString = "Supplemental Data\n";
      summaryString += "Transect";
      summaryString += ";";
      summaryString += "File Name";
      summaryString += ";";
      summaryString += "Start Gauge Height (" + Measurements.Depth.DisplayUnit.Abbreviation + ")";
      summaryString += ";";
      summaryString += "Start Gauge Height Observation Time (" + _dataSession.DisplayTimeZoneName + ")";
      summaryString += ";";
      summaryString += "End Gauge Height (" + Measurements.Depth.DisplayUnit.Abbreviation + ")";
      summaryString += ";";
      summaryString += "End Gauge Height Observation Time (" + _dataSession.DisplayTimeZoneName + ")";
      _summary.Add(summaryString);

      // Add summary for gauge heights
      for (var transectIndex = 0; transectIndex < transectsSummaryItems.Count; transectIndex++)
      {
        var item = transectsSummaryItems[transectIndex];

        var startGaugeHeight = item.AdcpMeasurementSummary.StartGaugeHeight;
        var endGaugeHeight = item.AdcpMeasurementSummary.EndGaugeHeight;

        // Add summary only if start or end gauge height are not 0
        if (System.Math.Abs(startGaugeHeight) > 0 || System.Math.Abs(endGaugeHeight) > 0)
        {
          // Numbers come from the position in the filtered list, so skipped transects leave gaps.
          // With three transects where the second has both heights at zero, the rows are numbered
          // 1 and 3.
          var transectNameAndGaugeHeights = (transectIndex + 1).ToString(CultureInfo.CurrentCulture);
          transectNameAndGaugeHeights += ";";
          transectNameAndGaugeHeights += item.AdcpMeasurementName;
          transectNameAndGaugeHeights += ";";
          // The gauge heights come from the item's ready-made display text rather than from this
          // class's unit formatting. The times use the invariant culture.
          transectNameAndGaugeHeights += item.StartGaugeHeightDisplayText;
          transectNameAndGaugeHeights += ";";
          transectNameAndGaugeHeights += item.StartGaugeHeightObservationTimeInDisplayTimeZone.ToString("yyyy-MM-dd HH:mm:ss", DateTimeFormatInfo.InvariantInfo);
          transectNameAndGaugeHeights += ";";
          transectNameAndGaugeHeights += item.EndGaugeHeightDisplayText;
          transectNameAndGaugeHeights += ";";
          transectNameAndGaugeHeights += item.EndGaugeHeightObservationTimeInDisplayTimeZone.ToString("yyyy-MM-dd HH:mm:ss", DateTimeFormatInfo.InvariantInfo);

          _summary.Add(transectNameAndGaugeHeights);
        }
      }
    }

    /// <summary>
    /// Writes a tab-separated table with one header and one row for every enabled transect, with
    /// nothing skipped. The header and each row hold 19 columns in the same order, so a column
    /// added to one must be added at the same place in the other.
    /// </summary>
    private void AddMeasurementResultsSummary()
    {
      if (_summary == null)
        return;

      var transectsSummaryItems = _dataSession.SessionSummary.SessionSummaryItems
        .Where(ss => ss.Measurement != null && ss.Measurement.IsEnabledInSessionSummary)
        .ToList();

      if (transectsSummaryItems.Count == 0)
        return;

      // Header
      var summaryString = "Transect";
      summaryString += "\t";
      summaryString += "File Name";
      summaryString += "\t";
      summaryString += "Start Edge";
      summaryString += "\t";
      summaryString += "Start Time (" + _dataSession.DisplayTimeZoneName + ")";
      summaryString += "\t";
      summaryString += "Duration";
      summaryString += "\t";
      summaryString += "Track (" + Measurements.Distance.DisplayUnit.Abbreviation + ")";
      summaryString += "\t";
      summaryString += "DMG (" + Measurements.Distance.DisplayUnit.Abbreviation + ")";
      summaryString += "\t";
      summaryString += "Width (" + Measurements.Distance.DisplayUnit.Abbreviation + ")";
      summaryString += "\t";
      summaryString += "Area (" + Measurements.Area.DisplayUnit.Abbreviation + ")";
      summaryString += "\t";
      summaryString += "Boat Speed (" + Measurements.WaterSpeed.DisplayUnit.Abbreviation + ")";
      summaryString += "\t";
      summaryString += "Mean Speed (" + Measurements.WaterSpeed.DisplayUnit.Abbreviation + ")";
      summaryString += "\t";
      summaryString += "Left Q (" + Measurements.Discharge.DisplayUnit.Abbreviation + ")";
      summaryString += "\t";
      summaryString += "Right Q (" + Measurements.Discharge.DisplayUnit.Abbreviation + ")";
      summaryString += "\t";
      summaryString += "Top Q (" + Measurements.Discharge.DisplayUnit.Abbreviation + ")";
      summaryString += "\t";
      summaryString += "Middle Q (" + Measurements.Discharge.DisplayUnit.Abbreviation + ")";
      summaryString += "\t";
      summaryString += "Bottom Q (" + Measurements.Discharge.DisplayUnit.Abbreviation + ")";
      summaryString += "\t";
      summaryString += "Total Q (" + Measurements.Discharge.DisplayUnit.Abbreviation + ")";
      summaryString += "\t";
      summaryString += "Moving Bed Corrected Q (" + Measurements.Discharge.DisplayUnit.Abbreviation + ")";
      summaryString += "\t";
      summaryString += "% Measured (" + Measurements.FractionPercent.DisplayUnit.Abbreviation + ")";

      _summary.Add(summaryString);

      // This uses the same filter over the same list as the supplemental section, so a transect
      // gets the same number in both tables. Here the numbers run from 1 to n without gaps.
      for (var transectIndex = 0; transectIndex < transectsSummaryItems.Count; transectIndex++)
      {
        var transectNumberAndName = (transectIndex + 1).ToString(CultureInfo.CurrentCulture);
        transectNumberAndName += "\t";
        transectNumberAndName += transectsSummaryItems[transectIndex].AdcpMeasurementName;
        transectNumberAndName += "\t";
        transectNumberAndName += transectsSummaryItems[transectIndex].Measurement.TransectSetup.EdgeConfiguration.StartEdge.Translate();
        transectNumberAndName += "\t";
        transectNumberAndName += transectsSummaryItems[transectIndex].StartTimeInDisplayTimeZone.ToString("yyyy-MM-dd HH:mm:ss", DateTimeFormatInfo.InvariantInfo);
        transectNumberAndName += "\t";
        // Duration is written with its type's default ToString, with no culture or format given,
        // unlike the other columns.
        transectNumberAndName += transectsSummaryItems[transectIndex].AdcpMeasurementSummary.Duration.ToString();
        transectNumberAndName += "\t";
        transectNumberAndName += Measurements.Distance.ConvertToDisplayUnitAndFormat(transectsSummaryItems[transectIndex].AdcpMeasurementSummary.TrackDistance).ToString(CultureInfo.CurrentCulture);
        transectNumberAndName += "\t";
        transectNumberAndName += Measurements.Distance.ConvertToDisplayUnitAndFormat(transectsSummaryItems[transectIndex].AdcpMeasurementSummary.Dmg).ToString(CultureInfo.CurrentCulture);
        transectNumberAndName += "\t";
        transectNumberAndName += Measurements.Distance.ConvertToDisplayUnitAndFormat(transectsSummaryItems[transectIndex].AdcpMeasurementSummary.Width).ToString(CultureInfo.CurrentCulture);
        transectNumberAndName += "\t";
        transectNumberAndName += Measurements.Area.ConvertToDisplayUnitAndFormat(transectsSummaryItems[transectIndex].AdcpMeasurementSummary.Area).ToString(CultureInfo.CurrentCulture);
        transectNumberAndName += "\t";
        transectNumberAndName += Measurements.WaterSpeed.ConvertToDisplayUnitAndFormat(transectsSummaryItems[transectIndex].AdcpMeasurementSummary.BoatSpeed).ToString(CultureInfo.CurrentCulture);
        transectNumberAndName += "\t";
        transectNumberAndName += Measurements.WaterSpeed.ConvertToDisplayUnitAndFormat(transectsSummaryItems[transectIndex].AdcpMeasurementSummary.MeanSpeed).ToString(CultureInfo.CurrentCulture);
        transectNumberAndName += "\t";
        transectNumberAndName += Measurements.Discharge.ConvertToDisplayUnitAndFormat(transectsSummaryItems[transectIndex].AdcpMeasurementSummary.LeftDischarge).ToString(CultureInfo.CurrentCulture);
        transectNumberAndName += "\t";
        transectNumberAndName += Measurements.Discharge.ConvertToDisplayUnitAndFormat(transectsSummaryItems[transectIndex].AdcpMeasurementSummary.RightDischarge).ToString(CultureInfo.CurrentCulture);
        transectNumberAndName += "\t";
        transectNumberAndName += Measurements.Discharge.ConvertToDisplayUnitAndFormat(transectsSummaryItems[transectIndex].AdcpMeasurementSummary.TopDischarge).ToString(CultureInfo.CurrentCulture);
        transectNumberAndName += "\t";
        transectNumberAndName += Measurements.Discharge.ConvertToDisplayUnitAndFormat(transectsSummaryItems[transectIndex].AdcpMeasurementSummary.MiddleDischarge).ToString(CultureInfo.CurrentCulture);        
        transectNumberAndName += "\t";
        transectNumberAndName += Measurements.Discharge.ConvertToDisplayUnitAndFormat(transectsSummaryItems[transectIndex].AdcpMeasurementSummary.BottomDischarge).ToString(CultureInfo.CurrentCulture);
        transectNumberAndName += "\t";
        transectNumberAndName += Measurements.Discharge.ConvertToDisplayUnitAndFormat(transectsSummaryItems[transectIndex].AdcpMeasurementSummary.TotalDischarge).ToString(CultureInfo.CurrentCulture);
        transectNumberAndName += "\t";
        // The corrected discharge is written even when it is zero. The Discharge Results section
        // instead falls back to the uncorrected total in that case.
        transectNumberAndName += Measurements.Discharge.ConvertToDisplayUnitAndFormat(transectsSummaryItems[transectIndex].AdcpMeasurementSummary.TotalDischargeCorrected).ToString(CultureInfo.CurrentCulture);
        transectNumberAndName += "\t";
        transectNumberAndName += Measurements.FractionPercent.ConvertToDisplayUnitAndFormat(transectsSummaryItems[transectIndex].AdcpMeasurementSummary.FractionMeasured).ToString(CultureInfo.CurrentCulture);

        _summary.Add(transectNumberAndName);
      }
    }

    #region Transect Parameter
    /// <summary>
    /// The loops cast every integer from the first value up to the End sentinel, so the values must
    /// stay consecutive from 0, with the sentinel last. Their order sets the order of the rows.
    /// </summary>
    private enum DischargeCalculationSettings
    {
      TrackReference = 0,
      BottomFit = 1,
      LeftMethod = 2,
      DepthReference = 3,
      TopFit = 4,
      RightMethod = 5,
      CoordinateSystem = 6,
      DischargeCalculationSettingsEnd = 7
    }

    /// <summary>
    /// Row order and loop bound for the system information section. SystemInformationParameterEnd
    /// only marks the end and gets no row.
    /// </summary>
    private enum SystemInformationParameter
    {
      SystemType = 0,
      SerialNumber = 1,
      FirmwareVersion = 2,
      SystemInformationParameterEnd = 3
    }

    /// <summary>
    /// Row order and loop bound for the system setup section. SystemSetupParameterEnd only marks
    /// the end and gets no row.
    /// </summary>
    private enum SystemSetupParameter
    {
      TransducerDepth = 0,
      ScreeningDistance = 1,
      Salinity = 2,
      MagneticDeclination = 3,
      SystemSetupParameterEnd = 4
    }
    #endregion
  }
}
