/*
 * Carries a millivolt reading in a battery event argument, and maps each CPU speed client to the
 * processor power mode it requires.
 */
using System;
using TalteVan.Globals;
using TalteVan.Globals.HardwareLibraryMappings;
using MicroQuantum.Syntax;
using MicroQuantum.AccessToNatives;

namespace TalteVan.Framework.Device
{
    #region Event Args

    public class BatteryDriverEventArgs : EventArgs
    {
        /// <summary>
        /// Only this constructor assigns Millivolts. The private setter keeps the value fixed after
        /// construction.
        /// </summary>
        public BatteryDriverEventArgs(int millivolts)
        {
            Millivolts = millivolts;
        }
        public int Millivolts { get; private set; }
    }

    #endregion

    public static class CpuSpeedDriverClientExtensions
    {
        public static MainboardCpuPowerMode GetPowerModeNeeded(this CpuSpeedDriverClient client)
        {
            // Probe and Communication get the Xscale416Mhz mode, and the other listed clients get
            // Xscale624Mhz. Any value not listed here returns Unknown, so a new client member gets
            // Unknown until it is added to a case.
            switch (client)
            {
                case CpuSpeedDriverClient.Probe:
                case CpuSpeedDriverClient.Communication:
                    return MainboardCpuPowerMode.Xscale416Mhz;

                case CpuSpeedDriverClient.ProbeDirect:
                case CpuSpeedDriverClient.Animation:
                case CpuSpeedDriverClient.Drawing:
                case CpuSpeedDriverClient.SlowOperation:
                case CpuSpeedDriverClient.SlowOperationNoWaitIcon:
                case CpuSpeedDriverClient.DataFileWriteCache:
                case CpuSpeedDriverClient.Restart:
                    return MainboardCpuPowerMode.Xscale624Mhz;
                default:
                    return MainboardCpuPowerMode.Unknown;
            }
        }
    }
}
