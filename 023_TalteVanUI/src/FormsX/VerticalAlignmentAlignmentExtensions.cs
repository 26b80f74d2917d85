/*
 * Converts VerticalAlignment to the GDI StringAlignment used as a StringFormat's LineAlignment:
 * Top becomes Near, Middle becomes Center and Bottom becomes Far.
 */
using System;
using System.Drawing;

namespace TalteVan.UI.FormsX
{
    public static class VerticalAlignmentAlignmentExtensions
    {
        public static StringAlignment ToStringAlignment(this VerticalAlignment alignment)
        {
            switch (alignment)
            {
                case VerticalAlignment.Top:
                    return StringAlignment.Near;
                case VerticalAlignment.Middle:
                    return StringAlignment.Center;
                case VerticalAlignment.Bottom:
                    return StringAlignment.Far;
                default:
                    // Any other value, such as an undefined integer cast to the enum, throws
                    // NotImplementedException instead of falling back to a default.
                    throw new NotImplementedException();
            }
        }
    }
}
