/*
 * Arbitrates the mainboard CPU power mode among several clients. Each client enum value has a
 * fixed required mode, clients are switched on and off, and the hardware is set to the highest
 * mode required by any client that is on, or Default when none is. On the desktop only the
 * bookkeeping runs and the hardware is never touched. Both arrays are indexed by the client's enum
 * value.
 */
using System.Linq;
using TalteVan.Globals;
using TalteVan.Globals.HardwareLibraryMappings;

namespace TalteVan.Framework.Device
{
    public class CpuSpeedDriver
    {
        #region Constructor

        public CpuSpeedDriver()
        {
            if (!GlobalConstants.IsRunningOnDesktop)
                HardwareBridge.MainboardCpuMode = MainboardCpuPowerMode.Default;

            var clients = GlobalUtilities.GetEnumValues<CpuSpeedDriverClient>();
            // Sized to the largest enum value plus one so any client indexes directly; unused
            // slots stay Default and are never on.
            _clientCpuRequirements = new MainboardCpuPowerMode[(int)clients.Max() + 1];
            for (int i = 0; i < _clientCpuRequirements.Length; i++)
            {
                _clientCpuRequirements[i] = MainboardCpuPowerMode.Default;
            }
            foreach (CpuSpeedDriverClient client in clients)
            {
                _clientCpuRequirements[(int)client] = client.GetPowerModeNeeded();
            }

            _clientsCurrentlyOn = new bool[_clientCpuRequirements.Length];
        }

        #endregion

        #region Methods - Public

        public void ClientOn(CpuSpeedDriverClient client)
        {
            lock (_syncRoot)
            {
                // Repeated calls for a client that is already on return early without recomputing;
                // ClientOff does the same for clients that are off.
                if (_clientsCurrentlyOn[(int)client])
                    return;

                _clientsCurrentlyOn[(int)client] = true;
                UpdateCpu();
            }
        }

        public void ClientOff(CpuSpeedDriverClient client)
        {
            lock (_syncRoot)
            {
                if (!_clientsCurrentlyOn[(int)client])
                    return;

                _clientsCurrentlyOn[(int)client] = false;
                UpdateCpu();
            }
        }

        public bool IsClientOn(CpuSpeedDriverClient client)
        {
            // Read without taking the lock.
            return _clientsCurrentlyOn[(int)client];
        }

        #endregion

        private void UpdateCpu()
        {
            MainboardCpuPowerMode powerModeNeeded = MainboardCpuPowerMode.Default;
            for (int i = 0; i < _clientsCurrentlyOn.Length; i++)
            {
                // Relies on the power mode enum order: a larger value counts as a higher demand.
                // Example: with one Default client and one higher-mode client on, the higher mode
                // wins.
                if (_clientsCurrentlyOn[i] && powerModeNeeded < _clientCpuRequirements[i])
                    powerModeNeeded = _clientCpuRequirements[i];
            }

            if (GlobalConstants.IsRunningOnDesktop)
                return;

            if (HardwareBridge.MainboardCpuMode != powerModeNeeded)
            {
                // The callers already hold _syncRoot, and C# locks are re-entrant, so this nested
                // lock doesn't block.
                lock (_syncRoot)
                {
                    if (HardwareBridge.MainboardCpuMode != powerModeNeeded)
                        HardwareBridge.MainboardCpuMode = powerModeNeeded;
                }
            }
        }

        public string GetCurrentInfo()
        {
            if (GlobalConstants.IsRunningOnDesktop)
                return "n/a";

            return HardwareBridge.MainboardCpuMode.ToString();
        }

        #region Fields

        private readonly MainboardCpuPowerMode[] _clientCpuRequirements;
        private readonly bool[] _clientsCurrentlyOn;
        private readonly object _syncRoot = new object();

        #endregion
    }
}
