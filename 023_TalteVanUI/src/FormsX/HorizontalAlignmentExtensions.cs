/*
 * Converts a horizontal alignment to the System.Drawing StringAlignment used for text layout: Left
 * maps to Near, Center to Center and Right to Far, and any other value throws
 * NotImplementedException.
 */
using System;
using System.Drawing;

namespace TalteVan.UI.FormsX
{
    public static class HorizontalAlignmentExtensions
    {
        public static StringAlignment ToStringAlignment(this HorizontalAlignment alignment)
        {
            switch (alignment)
            {
                case HorizontalAlignment.Left:
                    return StringAlignment.Near;
                case HorizontalAlignment.Center:
                    return StringAlignment.Center;
                case HorizontalAlignment.Right:
                    return StringAlignment.Far;
                default:
                    throw new NotImplementedException();
            }
        }
    }
}
