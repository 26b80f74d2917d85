using System;
using System.Runtime.InteropServices;
using System.Text;

namespace DRAROVIO
{
    /// <summary>
    /// Project folders handed out by the host runtime.
    /// </summary>
    public enum dir_id
    {
        dir_prj,
        dir_raw,
        dir_brd
    }

    /// <summary>
    /// Kinds of project file GetNextProjFileW enumerates.
    /// </summary>
    [Flags]
    public enum gnpf_flags
    {
    }

    /// <summary>
    /// The host runtime's project interface: project folders and the charts loaded with the
    /// project. Members are called through the vtable in declaration order.
    /// </summary>
    [ComImport, Guid("5B0E4C1A-2F63-4D8B-9A71-0C8E3D6F2B14"), InterfaceType(ComInterfaceType.InterfaceIsIUnknown)]
    public interface IProject
    {
        /// <summary>
        /// Returns an ANSI path of the folder; with slash set it ends in a separator.
        /// </summary>
        [PreserveSig]
        IntPtr GetProjDir(dir_id id, bool slash);
        [PreserveSig]
        bool GetNextProjFileW(ref int iterator, gnpf_flags flags, [MarshalAs(UnmanagedType.LPWStr)] StringBuilder name, int size);
        [PreserveSig]
        void InitChart(IChart chart);
        /// <summary>
        /// Opens the help file at the given topic.
        /// </summary>
        [PreserveSig]
        void HelpIdx(IntPtr hwnd, [MarshalAs(UnmanagedType.LPStr)] string helpFile, uint topic);
    }

    /// <summary>
    /// Profile (ini) file interface handed to IGeodesy.DefaultGeodesy.
    /// </summary>
    [ComImport, Guid("9D3A6E21-7C4B-4F0A-B5E8-2A1D6C9F3E57"), InterfaceType(ComInterfaceType.InterfaceIsIUnknown)]
    public interface IProFile
    {
    }
}
