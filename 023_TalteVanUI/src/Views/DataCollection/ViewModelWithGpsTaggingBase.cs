/*
 * Base for view models that tag their record with a GPS fix. While no fix is set and GPS mode is
 * Auto, AdjustGpsListener subscribes to the driver's GPS events, marks GPS as needed and passes
 * each record to GpsAveraging through AppContext.SafeInvoke. The base constructor does not
 * subscribe, so a subclass calls AdjustGpsListener itself. Setting Gps updates the navigator's
 * location indicator, and Dispose clears it and, through the same method, unsubscribes and drops
 * the GPS need.
 */
using System;
using TalteVan.Framework;
using TalteVan.Framework.Data.Probe;
using TalteVan.Framework.Device;
using TalteVan.UI.Core;
using TalteVan.UI.Mvvm;
using TalteVan.Framework.UI.Mvvm;
using TalteVan.Framework.Utilities;

namespace TalteVan.UI.Views.DataCollection
{
    public class ViewModelWithGpsTaggingBase : ModelBase, IDisposable
    {
        #region -Constructor-
        public ViewModelWithGpsTaggingBase()
        {
            GpsAveraging = new GpsAveraging();
        }
        #endregion -Constructor-

        #region -Data Members-
        private GpsRecord _gps;
        private EventHandler<GpsDriverEventArgs> _gpsListener;
        protected bool IsDisposed;

        public GpsRecord Gps
        {
            get { return _gps; }
            set
            {
                var isChanged = SetProperty(ref _gps, value, "Gps");
                if (isChanged)
                {
                    // The indicator shows only whether a fix is set, and is touched only when the
                    // value really changes.
                    AppContext.Navigator.GpsAndTimeIndicator.ActiveClientHasLocation = _gps != null;
                }
            }
        }

        public GpsAveraging GpsAveraging { get; private set; }
        #endregion -Data Members-

        #region -Methods-
        /// <summary>
        /// Serves both to start listening and, once disposed, to stop; the early returns make
        /// repeat calls do nothing while a listener exists or a fix is set.
        /// </summary>
        protected void AdjustGpsListener()
        {
            // Dispose or ensure GPS is not needed if no longer needed
            if (IsDisposed)
            {
                if (_gpsListener != null)
                {
                    AppContext.HardwareManager.PowerModuleAndGpsDriver.IsGpsNeeded = false;
                    AppContext.HardwareManager.PowerModuleAndGpsDriver.GpsEvent -= _gpsListener;
                    _gpsListener = null;
                }
                return;
            }
            
            // Check if GPS is needed in the first place. If not, return.
            if (_gps != null) return;
            if (_gpsListener != null) return;
            if (FrameworkSettings.GpsMode != GpsMode.Auto) return;

            // Disposal is checked when the event arrives and again inside the invoked action,
            // which may run after Dispose.
            _gpsListener = (o, args) => 
            {
                if (IsDisposed) return;
                if (args.GpsRecord == null) return;
                AppContext.SafeInvoke(() => { if (!IsDisposed) GpsAveraging.AddRecord(args.GpsRecord); });
            };

            AppContext.HardwareManager.PowerModuleAndGpsDriver.GpsEvent += _gpsListener;
            AppContext.HardwareManager.PowerModuleAndGpsDriver.IsGpsNeeded = true;
        }
        #endregion -Methods-

        #region -Dispose-
        public void Dispose()
        {
            // Avoid double disposing
            if (IsDisposed) return;
            // Set before AdjustGpsListener so that call takes the unsubscribe branch.
            IsDisposed = true;

            AppContext.Navigator.GpsAndTimeIndicator.ActiveClientHasLocation = false;
            AdjustGpsListener();
        }
        #endregion -Dispose-
    }
}
