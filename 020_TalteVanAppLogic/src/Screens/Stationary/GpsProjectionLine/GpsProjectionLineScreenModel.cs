/*
 * Holds the values for the GPS projection line screen: the start and end coordinates of the line,
 * the latest position with its HDOP, quality byte and satellite count, and a sample count. Each
 * public property reads its backing field and writes through the base class's SetProperty. Dispose
 * only marks the object as disposed, so later calls return at once.
 */
using System;
using CALDAREX;
using CALDAREX.SessionModel;
using CALDAREX.Systems.Rs2;
using TalteVan.Framework.HardwareDriver.Connection;
using TalteVan.Framework.UI.Mvvm;
using TalteVan.Globals;

namespace TalteVan.AppLogic.Screens.Stationary.GpsProjectionLine
{
  /// <summary>
  /// View model for the GPS Projection Line screen.
  /// </summary>
  public partial class GpsProjectionLineScreenModel : ScreenModelBase, IDisposable
  {
    // Start/end coordinates
    private double _startLatitude;
    private double _startLongitude;
    private double _endLatitude;
    private double _endLongitude;
    /// <summary>
    /// These fields hold the latest fix and back the Current properties.
    /// </summary>
    private double _currentLatitude;
    private double _currentLongitude;
    private float _currentHdop;
    private byte _currentQuality;
    private byte _currentSatelliteCount;
    private int _sampleCount;
    private bool _isRunning;
    /// <summary>
    /// Dispose checks this flag before it does anything.
    /// </summary>
    private bool _isDisposed;

    /// <summary>
    /// CurrentLatitude and CurrentLongitude give the latest position. The Start and End pairs give
    /// the two ends of the line.
    /// </summary>
    public double CurrentLatitude
    {
      get => _currentLatitude;
      set => SetProperty(ref _currentLatitude, value);
    }

    public double CurrentLongitude
    {
      get => _currentLongitude;
      set => SetProperty(ref _currentLongitude, value);
    }

    public double StartLatitude
    {
      get => _startLatitude;
      set => SetProperty(ref _startLatitude, value);
    }

    public double StartLongitude
    {
      get => _startLongitude;
      set => SetProperty(ref _startLongitude, value);
    }

    public double EndLatitude
    {
      get => _endLatitude;
      set => SetProperty(ref _endLatitude, value);
    }

    public double EndLongitude
    {
      get => _endLongitude;
      set => SetProperty(ref _endLongitude, value);
    }

    public float CurrentHdop
    {
      get => _currentHdop;
      set => SetProperty(ref _currentHdop, value);
    }

    public byte CurrentQuality
    {
      get => _currentQuality;
      set => SetProperty(ref _currentQuality, value);
    }

    public byte CurrentSatelliteCount
    {
      get => _currentSatelliteCount;
      set => SetProperty(ref _currentSatelliteCount, value);
    }

    public int SampleCount
    {
      get => _sampleCount;
      set => SetProperty(ref _sampleCount, value);
    }

    public void Dispose()
    {
      if (_isDisposed)
      {
        return;
      }

      _isDisposed = true;
    }
  }
}
