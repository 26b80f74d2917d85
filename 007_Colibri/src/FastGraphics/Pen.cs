/*
 * Holds a native pen handle that is created from a color's ARGB value and a width.
 */
namespace FastGraphics
{
	using System;
	using System.Drawing;
	using Colibri.PXA.Imports;

	public class Pen : IDisposable
	{
		internal IntPtr fp;
		public Pen(Color color, int width)
		{
			fp = Imports.FastGraphics_CreatePen((uint)color.ToArgb(), (uint)width);
		}
		/// <summary>
		/// Because this is an explicit implementation, Dispose can only be called through an
		/// IDisposable reference or a using block.
		/// </summary>
		void IDisposable.Dispose()
		{
			Imports.FastGraphics_DestroyPen(fp);
		}
	}
}
