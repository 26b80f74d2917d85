/*
 * Declares the native entry points in AdcLib.dll for AC97 setup and teardown, channel reads and
 * per-channel scaling.
 */
namespace Colibri.PXA.Imports 
{
	using System.Runtime.InteropServices;

	internal class AdcImports
	{
		[DllImport("AdcLib.dll", CharSet = CharSet.Auto)]
		public static extern bool Ac97Init();

		[DllImport("AdcLib.dll", CharSet = CharSet.Auto)]
		public static extern bool Ac97DeInit();

		/// <summary>
		/// Returns success as a bool and passes the reading back through the out parameter data.
		/// </summary>
		[DllImport("AdcLib.dll", CharSet = CharSet.Auto)]
		public static extern bool ReadADCChannel(int channel, out int data, int samples);

		[DllImport("AdcLib.dll", CharSet = CharSet.Auto)]
		public static extern int MicrovoltsPerLsb(byte channel);
	}
}
