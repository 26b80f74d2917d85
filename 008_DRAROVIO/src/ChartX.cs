using System;
using System.Text;
using System.Runtime.InteropServices;

namespace DRAROVIO
{
    /// <summary>
    /// Pack = 1 removes padding, so the int projid is followed directly by the next double. The
    /// field order and types must match the native layout exactly.
    /// </summary>
    [StructLayout(LayoutKind.Sequential, Pack = 1)]
    public struct GEOPARAMS_t
    {
        double a;
        double f_1;
        int projid;
        double _unit;
        double scale;
        double reflon;
        double reflat;
        double northpar;
        double southpar;
        double azskew;
        double feast;
        double fnorth;
    };


    /// <summary>
    /// The methods are called through the vtable in declaration order. Reordering, inserting or
    /// removing a method shifts every later slot and would call the wrong native function.
    /// </summary>
    [ComImport, Guid("63786B5D-85A0-4AE2-A02E-4A5BBA1DB7A1"), InterfaceTypeAttribute(ComInterfaceType.InterfaceIsIUnknown)]
    public interface ID32
    {
        [PreserveSig]
        void Destroy();
        [PreserveSig]
        IntPtr GetInterface(ref Guid GUID, out IntPtr obj);
        /// <summary>
        /// PreserveSig returns the native result directly instead of mapping an HRESULT to an
        /// exception. The bool is marshalled as a 4-byte Win32 BOOL.
        /// </summary>
        [PreserveSig]
        bool MapLoad([MarshalAs(UnmanagedType.LPStr)]String mapname, out IntPtr obj);
        [PreserveSig]
        IntPtr GetFileMasks();
        [PreserveSig]
        void SetGeoID(IntPtr geoid);
        [PreserveSig]
        IntPtr SetInterface(ref Guid GUID, out IntPtr obj);
        /// <summary>
        /// A StringBuilder is used so that a writable buffer is passed to the native side.
        /// </summary>
        [PreserveSig]
        bool LoadChartW(System.Text.StringBuilder filename, out IntPtr obj);
        [PreserveSig]
        IntPtr GetFileMasksW([MarshalAs(UnmanagedType.LPWStr)]System.Text.StringBuilder buffer, int sz);
    }

    //ichart
    [ComImport, Guid("52884DC0-D007-11D4-9D64-94D4C8850D73"), InterfaceTypeAttribute(ComInterfaceType.InterfaceIsIUnknown)]
    public interface IChart
    {
        /// <summary>
        /// Destroys a listening ChartFX interface
        /// </summary>
        [PreserveSig]
        void Destroy();
        /// <summary>
        /// animate map to new location by pushing old view RECT into history
        /// </summary>
        [PreserveSig]
        void pushRC(ref LRect_t r);
        /// <summary>
        /// draws the associated map in the linked window
        /// </summary>
        [PreserveSig]
        void MapDraw(IDC2 dc);
        /// <summary>
        /// Returns SCALE, VECTOR or RASTER
        /// </summary>
        [PreserveSig]
        int Type();
        /// <summary>
        /// Returns name of loaded map
        /// </summary>
        [PreserveSig]
        IntPtr GetName();
        /// <summary>
        /// loads a vector chart from disk
        /// </summary>
        [PreserveSig]
        bool Load([In, MarshalAs(UnmanagedType.LPStr)]String srcFile);
        /// <summary>
        /// saves a vector chart disk
        /// </summary>
        [PreserveSig]
        bool Save([In, MarshalAs(UnmanagedType.LPStr)]String dstFile);
        /// <summary>
        /// assigns vector map a name
        /// </summary>
        [PreserveSig]
        void SetName([In, MarshalAs(UnmanagedType.LPStr)]String newName);
    }
};
