using System.Runtime.InteropServices;

namespace DRAROVIO
{
    /// <summary>
    /// A 2-D world position in metres, as the native geodesy and drawing interfaces pass it.
    /// </summary>
    [StructLayout(LayoutKind.Sequential)]
    public struct pt2D_t
    {
        public double x;
        public double y;
    }

    [StructLayout(LayoutKind.Sequential)]
    public struct pt3D_t
    {
        public double x;
        public double y;
        public double z;
    }

    [StructLayout(LayoutKind.Sequential)]
    public struct LRect_t
    {
        public double left;
        public double top;
        public double right;
        public double bottom;
    }

    [StructLayout(LayoutKind.Sequential)]
    public struct tagSIZE
    {
        public int cx;
        public int cy;
    }
}
