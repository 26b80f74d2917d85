/*
 * Keeps the mainboard CPU power mode at the highest level needed by the clients currently switched
 * on. The constructor looks up each client's requirement once and stores it in an array indexed by
 * the client's enum value. ClientOn and ClientOff flip an on/off flag under one lock and recompute
 * the mode. On the desktop the mode is computed but never written.
 */
using System;
using System.Linq;

using TalteVan.Globals;
using TalteVan.Globals.HardwareLibraryMappings;


namespace TalteVan.Framework.Device
{
	public class CpuSpeedDriver
	{
		private readonly MainboardCpuPowerMode[] _clientCpuRequirements;
		private readonly Boolean[] _clientsCurrentlyOn;
		private readonly Object _syncRoot = new Object();
		
		public CpuSpeedDriver()
		{
			if(GlobalConstants.IsRunningOnDesktop == false)
				HardwareBridge.MainboardCpuMode = MainboardCpuPowerMode.Minimum;

			// Get the client requirements
			var clients = GlobalUtilities.EnumGetValues<CpuSpeedDriverClient>();
			// Client values index both arrays directly, so they must be non-negative. Gaps between
			// values keep the Minimum requirement.
			_clientCpuRequirements = new MainboardCpuPowerMode[(Int32)clients.Max() + 1];
			for(var i = 0; i < _clientCpuRequirements.Length; i++)
				_clientCpuRequirements[i] = MainboardCpuPowerMode.Minimum;
			foreach(var client in clients)
				_clientCpuRequirements[(Int32)client] = client.GetPowerModeNeeded();
			
			_clientsCurrentlyOn = new Boolean[_clientCpuRequirements.Length];
		}
		
		public void ClientOn(CpuSpeedDriverClient client)
		{
			lock(_syncRoot)
			{
				if(_clientsCurrentlyOn[(Int32)client]) return;
				_clientsCurrentlyOn[(Int32)client] = true;
				UpdateCpu();
			}
		}
		
		public void ClientOff(CpuSpeedDriverClient client)
		{
			lock(_syncRoot)
			{
				if(_clientsCurrentlyOn[(Int32)client] == false) return;
				_clientsCurrentlyOn[(Int32)client] = false;
				UpdateCpu();
			}
		}
		
		public Boolean IsClientOn(CpuSpeedDriverClient client)
		{
			// Read without the lock, so the result may be stale as soon as it is returned.
			return _clientsCurrentlyOn[(Int32)client];
		}

		private void UpdateCpu()
		{
			var modeNeeded = MainboardCpuPowerMode.Minimum;
			for(var i = 0; i < _clientsCurrentlyOn.Length; i++)
			{
				// Example: with a client needing High switched on, the result is High; once it is
				// switched off, the loop falls back to the next highest requirement, or Minimum.
				if(_clientsCurrentlyOn[i] == false || modeNeeded >= _clientCpuRequirements[i]) continue;
				modeNeeded = _clientCpuRequirements[i];
			}

			if(GlobalConstants.IsRunningOnDesktop) return;

			// Checked again inside the lock so concurrent callers write the mode only once.
			if(HardwareBridge.MainboardCpuMode != modeNeeded)
			{
				lock(_syncRoot)
				{
					if(HardwareBridge.MainboardCpuMode != modeNeeded)
					{
						HardwareBridge.MainboardCpuMode = modeNeeded;
					}
				}
			}
		}
		
		public String GetCurrentInfo()
		{
			if(GlobalConstants.IsRunningOnDesktop) return "n/a";
			return HardwareBridge.MainboardCpuMode.ToString();
		}
	}
}
