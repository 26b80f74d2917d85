using CALDAREX.Systems.Rs2;
using CALDAREX.Yss;
using CALDAREX;
using CALDAREX.SessionModel;
using CALDAREX.Peldetro;
using TalteVan.Globals;
using TalteVan.Framework.HardwareDriver.Connection;
using TalteVan.Framework.HardwareDriver.C4Lib;
using TalteVan.Framework.UI.Mvvm;
using System;
using TalteVan.Localization;

namespace TalteVan.AppLogic.Screens.Stationary.TaglineAzimuth
{
    /// <summary>
    /// TaglineAzimuthScreenModel.
    /// </summary>
    public partial class TaglineAzimuthScreenModel : ScreenModelBase, IDisposable
    {        

        #region Private Fields & Properties

        /// <summary>
        /// These fields back notifying properties; set them through the properties so that bound
        /// views get change notifications.
        /// </summary>
        private bool _isRunning;
        /// <summary>
        /// NumberOfSamples and the heading values have private setters, so only this model can
        /// change them.
        /// </summary>
        private int _numberOfSamples;
        private double _currentInstrumentHeading;
        private double _averageInstrumentHeading;
        private double _taglineAzimuth;
        private bool _isDisposed;

        #endregion

        #region Public Properties

        /// <summary>
        /// Gets or sets a value indicating whether this TaglineAzimuthScreenModel is running.
        /// </summary>
        public bool IsRunning { get => _isRunning; set => SetProperty(ref _isRunning, value); }

        /// <summary>
        /// Gets the number of samples.
        /// </summary>
        public int NumberOfSamples { get => _numberOfSamples; private set => SetProperty(ref _numberOfSamples, value); }

        /// <summary>
        /// Gets the current instrument heading.
        /// </summary>
        public double CurrentInstrumentHeading { get => _currentInstrumentHeading; private set => SetProperty(ref _currentInstrumentHeading, value); }

        /// <summary>
        /// Gets the average instrument heading.
        /// </summary>
        public double AverageInstrumentHeading { get => _averageInstrumentHeading; private set => SetProperty(ref _averageInstrumentHeading, value); }

        /// <summary>
        /// Gets the tagline azimuth.
        /// </summary>
        public double TaglineAzimuth { get => _taglineAzimuth; private set => SetProperty(ref _taglineAzimuth, value); }

        #endregion

        #region Dispose Function

        /// <inheritdoc/>
        public void Dispose()
        {
            // The guard makes repeated Dispose calls harmless; this model holds no other resources
            // to release.
            if (_isDisposed) return;
            _isDisposed = true;
        }

        #endregion
    }
}
