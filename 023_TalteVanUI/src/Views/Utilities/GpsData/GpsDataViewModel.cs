/*
 * Feeds the latest GPS record and GPS time to a view. Construction subscribes to the
 * power-module/GPS driver's event and sets IsGpsNeeded. Each event copies both values onto the
 * model through AppContext.SafeInvoke. Dispose reverses both steps once.
 */
using System;
using TalteVan.Framework.Data.Probe;
using TalteVan.UI.Core;
using TalteVan.UI.Mvvm;
using TalteVan.Framework.UI.Mvvm;

namespace TalteVan.UI.Views.Utilities.GpsData
{
	public class GpsDataViewModel : ModelBase, IDisposable
	{
		private DateTime? _gpsTime;

		private GpsRecord _gpsRecord;

		private bool _isDisposed;

		public DateTime? GpsTime
		{
			get
			{
				return _gpsTime;
			}

			set
			{
				SetProperty(ref _gpsTime, value, "GpsTime");
			}
		}

		public GpsRecord GpsRecord
		{
			get
			{
				return _gpsRecord;
			}

			set
			{
				SetProperty(ref _gpsRecord, value, "GpsRecord");
			}
		}

		public GpsDataViewModel()
		{
			AppContext.HardwareManager.PowerModuleAndGpsDriver.GpsEvent += GpsDriverEventHandler;

			AppContext.HardwareManager.PowerModuleAndGpsDriver.IsGpsNeeded = true;
		}

		/// <summary>
		/// Both properties are set inside one SafeInvoke callback, so observers see the record and
		/// the time of the same event.
		/// </summary>
		private void GpsDriverEventHandler(object sender, Framework.Device.GpsDriverEventArgs e)
		{
			AppContext.SafeInvoke(() => {
				GpsRecord = e.GpsRecord;
				GpsTime = e.GpsTime;
			});
		}

		public void Dispose()
		{
			// Repeated Dispose calls return early, so IsGpsNeeded is cleared and the handler
			// removed only once.
			if (_isDisposed)
				return;

			_isDisposed = true;

			AppContext.HardwareManager.PowerModuleAndGpsDriver.IsGpsNeeded = false;

			AppContext.HardwareManager.PowerModuleAndGpsDriver.GpsEvent -= GpsDriverEventHandler;
		}
	}
}
