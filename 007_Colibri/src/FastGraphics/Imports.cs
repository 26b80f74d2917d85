/*
 * Declares P/Invoke entry points into a native drawing library whose graphics object is created
 * over a caller-supplied bitmap buffer of given width and height. The IntPtr handles returned by
 * the Create functions are passed into every drawing call and into the matching Destroy functions.
 */
using System;

namespace FastGraphics
{
	using System.Runtime.InteropServices;

	class Imports
	{
		#region PInvokes

        [DllImport("Ft2_NativeLib_Pxa310.dll")]
        internal static extern IntPtr FastGraphics_CreateGraphics(IntPtr bitmapBuffer, int width, int height);

        [DllImport("Ft2_NativeLib_Pxa310.dll")]
        internal static extern void FastGraphics_DestroyGraphics(IntPtr fg);

	    /// <summary>
	    /// Colours throughout are passed as a packed uint in ARGB order.
	    /// </summary>
	    [DllImport("Ft2_NativeLib_Pxa310.dll")]
	    internal static extern IntPtr FastGraphics_CreatePen(uint colorArgb, uint width);

        [DllImport("Ft2_NativeLib_Pxa310.dll")]
        internal static extern void FastGraphics_DestroyPen(IntPtr pen);

        [DllImport("Ft2_NativeLib_Pxa310.dll")]
        internal static extern void FastGraphics_SetupView(IntPtr fg, float xMin, float xMax, float yMin, float yMax);

        [DllImport("Ft2_NativeLib_Pxa310.dll")]
        internal static extern void FastGraphics_DrawLine(IntPtr fg, IntPtr pen, float dx1, float dy1, float dx2, float dy2);

        /// <summary>
        /// Takes integer coordinates, unlike FastGraphics_DrawLine, which takes floats.
        /// </summary>
        [DllImport("Ft2_NativeLib_Pxa310.dll")]
        internal static extern void FastGraphics_DrawLineDirect(IntPtr fg, IntPtr pen, int x1, int y1, int x2, int y2);


        /// <summary>
        /// Raw float pointers need an unsafe context, and the caller must keep the memory fixed for
        /// the whole call.
        /// </summary>
        [DllImport("Ft2_NativeLib_Pxa310.dll")]
        internal unsafe static extern void FastGraphics_DrawPolylineXy(IntPtr fg, IntPtr pen, uint pointCount, float* pDataX, float* pDataY);

        /// <summary>
        /// Takes only a Y array, with no X array.
        /// </summary>
        [DllImport("Ft2_NativeLib_Pxa310.dll")]
        internal unsafe static extern void FastGraphics_DrawPolylineY(IntPtr fg, IntPtr pen, uint pointCount, float* pDataY);


        [DllImport("Ft2_NativeLib_Pxa310.dll")]
        internal static extern void FastGraphics_DrawRectangle(IntPtr fg, IntPtr pen, uint fillColorArgb, float x, float y, float width, float height);

        [DllImport("Ft2_NativeLib_Pxa310.dll")]
        internal static extern void FastGraphics_DrawRectangleDirect(IntPtr fg, IntPtr pen, uint fillColorArgb, int x, int y, int width, int height);
		#endregion PInvokes
	}
}
