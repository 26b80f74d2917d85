using System;
using System.IO;
using System.Runtime.InteropServices;
using System.Threading;

namespace Colibri.Vybrid
{
  /// <summary>
  /// SD card format and flush helpers over Windows CE and the FAT utility library.
  /// </summary>
  class ToradexUtils
  {
    [DllImport("fatutil.dll", SetLastError = true)]
    static extern int FormatVolumeEx(IntPtr hVolume, ref FormatParams pfp);

    internal static void FlushDisks()
    {
      // The flush is only a fixed 10 second wait for pending writes, not a call to a flush API.
      Thread.Sleep(10000);
    }

    // Return disk name like "DSK5:" for /Drivers/Active/x registry key whose value "Key" contains "SDCARD"
    private static string GetSdCardDiskName()
    {
      // Each active driver key is checked; the first whose "Key" value contains "SDCARD" gives the
      // device name, else null.
      using (Microsoft.Win32.RegistryKey key = Microsoft.Win32.Registry.LocalMachine.OpenSubKey(@"Drivers\Active"))
      {
        string[] subkeys = key.GetSubKeyNames();

        foreach (string subkey in subkeys)
        {
          using (Microsoft.Win32.RegistryKey key1 = Microsoft.Win32.Registry.LocalMachine.OpenSubKey(@"Drivers\Active\" + subkey))
          {
            string s = key1.GetValue("Key") as string;
            if (s != null)
            {
              if (s.Contains("SDCARD"))
              {
                string name = key1.GetValue("Name") as string;		// e.g. "DSK2:"
                return name;
              }
            }
          }
        }
      }
      return null;
    }


    /// <summary>
    /// Sequential layouts must match the native format structures field by field for
    /// FormatVolumeEx.
    /// </summary>
    [StructLayout(LayoutKind.Sequential)]
    struct FormatParams
    {
      public int Size;
      public FormatOptions FormatOptions;
      public FormatResults FormatResults;
      public IntPtr ProgressCallback;
      public IntPtr MessageCallback;
    }

    [StructLayout(LayoutKind.Sequential)]
    struct FormatOptions
    {
      public int ClusterSize;				// In bytes; If 0, defer to Windows CE for determining cluster size
      public int RootEntries;				// Number of root entries in FAT12 and FAT16 volumes;
      public int FatVersion;				// Specifies whether you want FAT12, 16, or 32
      public int NumFats;					// Can be 1 or 2; 0 Defers to Windows CE for determining number of FATS
      public int Flags;
    }

    [StructLayout(LayoutKind.Sequential)]
    struct FormatResults
    {
      public int SectorsPerFat;
      public int ReservedSectors;
      public int SectorsPerCluster;
      public int RootSectors;
      public int TotalSectors;
      public int NumFats;
      public int FatVersion;
    }

    internal static void FormatSdCard()
    {
      string name = GetSdCardDiskName();
      if (name == null)
        throw new IOException("SD card not found");

      FlushDisks();

      const uint GENERIC_READ = 0x80000000;
      const uint GENERIC_WRITE = 0x40000000;
      const uint OPEN_EXISTING = 3;

      // Opened with no sharing so other users cannot access the volume during the format.
      IntPtr hVolume = CoreDll.CreateFileW(name, GENERIC_READ | GENERIC_WRITE, 0, IntPtr.Zero, OPEN_EXISTING, 0, IntPtr.Zero);

      try
      {
        FormatParams fp = new FormatParams();

        // Size must be set from the marshalled size so the native side accepts the structure.
        fp.Size = Marshal.SizeOf(fp);

        fp.FormatOptions.ClusterSize = 4096;
        fp.FormatOptions.RootEntries = 512;
        fp.FormatOptions.FatVersion = 32;
        fp.FormatOptions.NumFats = 2;
        fp.FormatOptions.Flags = 6;

        fp.MessageCallback = IntPtr.Zero;
        fp.ProgressCallback = IntPtr.Zero;

        // Non-zero is failure; the handle value goes into the message to show whether CreateFile
        // failed.
        int hr = FormatVolumeEx(hVolume, ref fp);
        if (hr != 0)
          throw new IOException("Format failed: CreateFile=0x" + hVolume.ToInt32().ToString("X") + ", FormatVolumeEx result=0x" + hr.ToString("X"));
      }
      finally
      {
        // The volume handle is always closed, even when the format throws.
        CoreDll.CloseHandle(hVolume);
      }
    }

    internal static void SaveRegistry()
    {
      // This function does not flush registry hives from RAM to flash,
      // but it does flush everything from CE's RAM to flash incliding registry.
      if (CoreDll.RegFlushKey(0x80000002) != 0)
        throw new IOException("Registry save failed.");
    }
  }
}
