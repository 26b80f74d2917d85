/*
 * Moves the selected sample of the session's helper ADCP measurement back or forward, one step at
 * a time or in jumps of 20, and never past the first or last sample. Each method returns false and
 * changes nothing when there is no helper measurement, no sample list, or the selection is already
 * at the end it would move toward. Otherwise it returns true after moving.
 */
using System;
using TalteVan.AppLogic.Screens.MovingBoat.DataSession;

// ReSharper disable once CheckNamespace
namespace TalteVan.AppLogic.Screens.Stationary.DataSession
{
  /// <summary>
  /// A processor class for processing <see cref="StationaryDataSessionModel"/> commands.
  /// </summary>
  public static class StationaryCommandProcessor
  {
    public static bool ProcessPreviousSampleCommand(this StationaryDataSessionModel session)
    {
      MovingBoatAdcpMeasurementModel helperMeasurement = session.DisplayHelperAdcpMeasurement;

      // The null-conditional gives false when either the helper measurement or its Samples list is
      // null.
      if (helperMeasurement?.Samples == null)
      {
        return false;
      }

      // Stopping at index 0 keeps the decrement from reaching -1.
      if (helperMeasurement.SelectedSampleIndex <= 0)
      {
        return false;
      }

      helperMeasurement.SelectedSampleIndex--;
      return true;
    }

    public static bool ProcessNextSampleCommand(this StationaryDataSessionModel session)
    {
      MovingBoatAdcpMeasurementModel helperMeasurement = session.DisplayHelperAdcpMeasurement;

      if (helperMeasurement?.Samples == null)
      {
        return false;
      }

      // With an empty list, Count - 1 is -1, so any non-negative index fails here and nothing
      // moves.
      if (helperMeasurement.SelectedSampleIndex >= helperMeasurement.Samples.Count - 1)
      {
        return false;
      }

      helperMeasurement.SelectedSampleIndex++;
      return true;
    }

    public static bool ProcessFastPreviousSampleCommand(this StationaryDataSessionModel session)
    {
      MovingBoatAdcpMeasurementModel helperMeasurement = session.DisplayHelperAdcpMeasurement;

      if (helperMeasurement?.Samples == null)
      {
        return false;
      }

      if (helperMeasurement.SelectedSampleIndex <= 0)
      {
        return false;
      }

      // For example, from index 5, Math.Max(0, 5 - 20) gives 0 rather than -15.
      helperMeasurement.SelectedSampleIndex = Math.Max(0, helperMeasurement.SelectedSampleIndex - 20);
      return true;
    }

    public static bool ProcessFastNextSampleCommand(this StationaryDataSessionModel session)
    {
      MovingBoatAdcpMeasurementModel helperMeasurement = session.DisplayHelperAdcpMeasurement;

      if (helperMeasurement?.Samples == null)
      {
        return false;
      }

      if (helperMeasurement.SelectedSampleIndex >= helperMeasurement.Samples.Count - 1)
      {
        return false;
      }

      // For example, with 30 samples at index 15, Math.Min(29, 35) gives 29.
      helperMeasurement.SelectedSampleIndex = Math.Min(helperMeasurement.Samples.Count - 1, helperMeasurement.SelectedSampleIndex + 20);
      return true;
    }
  }
}
