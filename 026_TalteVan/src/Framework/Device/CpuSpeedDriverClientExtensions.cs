/*
 * Maps each CPU speed client to the mainboard power mode it needs. Probe and Communication run at
 * Normal, the heavy clients listed below at High, and every other value falls back to Minimum.
 */
using TalteVan.Globals.HardwareLibraryMappings;
namespace TalteVan.Framework.Device
{
	public static class CpuSpeedDriverClientExtensions
	{
		public static MainboardCpuPowerMode GetPowerModeNeeded(this CpuSpeedDriverClient client)
		{
			switch (client)
			{
				case CpuSpeedDriverClient.Probe: return MainboardCpuPowerMode.Normal;
				case CpuSpeedDriverClient.Communication: return MainboardCpuPowerMode.Normal;
				case CpuSpeedDriverClient.ProbeDirect: return MainboardCpuPowerMode.High;
				case CpuSpeedDriverClient.Animation: return MainboardCpuPowerMode.High;
				case CpuSpeedDriverClient.Drawing: return MainboardCpuPowerMode.High;
				case CpuSpeedDriverClient.SlowOperation: return MainboardCpuPowerMode.High;
				case CpuSpeedDriverClient.SlowOperationNoWaitIcon: return MainboardCpuPowerMode.High;
				case CpuSpeedDriverClient.DataFileWriteCache: return MainboardCpuPowerMode.High;
				case CpuSpeedDriverClient.Restart: return MainboardCpuPowerMode.High;
			}
			// Reached for any enum value without a case, so a client missing from the switch
			// silently gets Minimum.
			return MainboardCpuPowerMode.Minimum;
		}
	}
}
