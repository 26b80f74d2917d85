/*
 * P/Invoke bindings into BritezaAllLibrariesDll.dll for reading an ADC through a port handle. The
 * generic class and the iMX6, iMX7 and Tegra classes declare the same eight functions with the
 * same signatures; only the name prefix differs. Every handle-based call takes the IntPtr returned
 * by the matching Init. The BritezaCommon types are shared by all four sets: ParamStorageType goes
 * to SetConfigInt, and tVersion is filled by GetVersion.
 */
using System;
using System.Runtime.InteropServices;

namespace Briteza.Vyb.Imports
{
  class BritezaCommon
  {
    /// <summary>
    /// Backed by int, so each value is passed to the native SetConfigInt functions as a 32-bit
    /// integer, 0 or 1.
    /// </summary>
    public enum ParamStorageType : int
    {
      StoreToRegistry = 0, StoreVolatile = 1
    } ;

    /// <summary>
    /// Sequential layout keeps Major, Minor and Build as three consecutive 32-bit unsigned fields
    /// in declared order, so GetVersion can fill the struct through the ref parameter.
    /// </summary>
    [StructLayout(LayoutKind.Sequential)]
    public struct tVersion
    {
      public uint Major;
      public uint Minor;
      public uint Build;
    }
  }

#region ADC classes
  /// <summary>
  /// Imports of the generic ADC API from BritezaAllLibrariesDll.dll; a handle from Adc_Init must be
  /// opened before reading and closed and deinitialised afterward.
  /// </summary>
  class adc
  {
    [DllImport("BritezaAllLibrariesDll.dll")]
    public static extern IntPtr Adc_Init(string portName);

    [DllImport("BritezaAllLibrariesDll.dll")]
    public static extern bool Adc_Deinit(IntPtr hPort);

    [DllImport("BritezaAllLibrariesDll.dll")]
    public static extern bool Adc_Open(IntPtr hPort);

    [DllImport("BritezaAllLibrariesDll.dll")]
    public static extern bool Adc_Close(IntPtr hPort);

    /// <summary>
    /// microVolts is an unmanaged buffer that the caller allocates and owns, and maxBytes is its
    /// size in bytes, not a count of samples.
    /// </summary>
    [DllImport("BritezaAllLibrariesDll.dll")]
    public static extern UInt32 Adc_Read(IntPtr hPort, IntPtr microVolts, UInt32 maxBytes);

    /// <summary>
    /// The setting is returned through the ref argument, so the caller must pass an initialised
    /// variable.
    /// </summary>
    [DllImport("BritezaAllLibrariesDll.dll")]
    public static extern UInt32 Adc_GetConfigInt(IntPtr hPort, string paramName, ref UInt32 Value);

    [DllImport("BritezaAllLibrariesDll.dll")]
    public static extern bool Adc_SetConfigInt(IntPtr hPort, string paramName, UInt32 pValue, BritezaCommon.ParamStorageType storageType);

    [DllImport("BritezaAllLibrariesDll.dll")]
    public static extern void Adc_GetVersion(ref BritezaCommon.tVersion ver);
  }
#endregion

#region ADC classes iMX6
  /// <summary>
  /// Entry points are taken from the method names, because no EntryPoint is given, so these bind to
  /// the Imx6Adc_ exports.
  /// </summary>
  class adc_imx6
  {
    [DllImport("BritezaAllLibrariesDll.dll")]
    public static extern IntPtr Imx6Adc_Init(string portName);

    [DllImport("BritezaAllLibrariesDll.dll")]
    public static extern bool Imx6Adc_Deinit(IntPtr hPort);

    [DllImport("BritezaAllLibrariesDll.dll")]
    public static extern bool Imx6Adc_Open(IntPtr hPort);

    [DllImport("BritezaAllLibrariesDll.dll")]
    public static extern bool Imx6Adc_Close(IntPtr hPort);

    [DllImport("BritezaAllLibrariesDll.dll")]
    public static extern UInt32 Imx6Adc_Read(IntPtr hPort, IntPtr microVolts, UInt32 maxBytes);

    [DllImport("BritezaAllLibrariesDll.dll")]
    public static extern UInt32 Imx6Adc_GetConfigInt(IntPtr hPort, string paramName, ref UInt32 pValue);

    [DllImport("BritezaAllLibrariesDll.dll")]
    public static extern bool Imx6Adc_SetConfigInt(IntPtr hPort, string paramName, UInt32 value, BritezaCommon.ParamStorageType storageType);

    [DllImport("BritezaAllLibrariesDll.dll")]
    public static extern void Imx6Adc_GetVersion(ref BritezaCommon.tVersion ver);
  }
#endregion

#region ADC classes iMX7
  /// <summary>
  /// Same signatures as adc, bound to the Imx7Adc_ exports through the method names.
  /// </summary>
  class adc_imx7
  {
    [DllImport("BritezaAllLibrariesDll.dll")]
    public static extern IntPtr Imx7Adc_Init(string portName);

    [DllImport("BritezaAllLibrariesDll.dll")]
    public static extern bool Imx7Adc_Deinit(IntPtr hPort);

    [DllImport("BritezaAllLibrariesDll.dll")]
    public static extern bool Imx7Adc_Open(IntPtr hPort);

    [DllImport("BritezaAllLibrariesDll.dll")]
    public static extern bool Imx7Adc_Close(IntPtr hPort);

    [DllImport("BritezaAllLibrariesDll.dll")]
    public static extern UInt32 Imx7Adc_Read(IntPtr hPort, IntPtr microVolts, UInt32 maxBytes);

    [DllImport("BritezaAllLibrariesDll.dll")]
    public static extern UInt32 Imx7Adc_GetConfigInt(IntPtr hPort, string paramName, ref UInt32 pValue);

    [DllImport("BritezaAllLibrariesDll.dll")]
    public static extern bool Imx7Adc_SetConfigInt(IntPtr hPort, string paramName, UInt32 value, BritezaCommon.ParamStorageType storageType);

    [DllImport("BritezaAllLibrariesDll.dll")]
    public static extern void Imx7Adc_GetVersion(ref BritezaCommon.tVersion ver);
  }
#endregion

#region ADC classes Tegra
  /// <summary>
  /// Same signatures as adc, bound to the TegAdc_ exports through the method names.
  /// </summary>
  class adc_teg
  {
    [DllImport("BritezaAllLibrariesDll.dll")]
    public static extern IntPtr TegAdc_Init(string portName);

    [DllImport("BritezaAllLibrariesDll.dll")]
    public static extern bool TegAdc_Deinit(IntPtr hPort);

    [DllImport("BritezaAllLibrariesDll.dll")]
    public static extern bool TegAdc_Open(IntPtr hPort);

    [DllImport("BritezaAllLibrariesDll.dll")]
    public static extern bool TegAdc_Close(IntPtr hPort);

    [DllImport("BritezaAllLibrariesDll.dll")]
    public static extern UInt32 TegAdc_Read(IntPtr hPort, IntPtr microVolts, UInt32 maxBytes);

    [DllImport("BritezaAllLibrariesDll.dll")]
    public static extern UInt32 TegAdc_GetConfigInt(IntPtr hPort, string paramName, ref UInt32 pValue);

    [DllImport("BritezaAllLibrariesDll.dll")]
    public static extern bool TegAdc_SetConfigInt(IntPtr hPort, string paramName, UInt32 value, BritezaCommon.ParamStorageType storageType);

    [DllImport("BritezaAllLibrariesDll.dll")]
    public static extern void TegAdc_GetVersion(ref BritezaCommon.tVersion ver);
  }
#endregion
}
