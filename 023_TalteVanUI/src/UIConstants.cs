/*
 * Shared layout and font values for dialogs, plus a flag telling whether the code runs inside the
 * XAML designer. The spacing values exist both as raw doubles and as GridLength copies built from
 * them.
 */
using System.ComponentModel;
using System.Windows;
using TalteVan.Globals;

namespace TalteVan.UI
{
    public static class UIConstants
    {
        public static readonly double DialogColumnSpacingFloat = 10.0;
        public static readonly double DialogRowSpacingFloat = 10.0;
        public static readonly double DialogDoubleRowSpacingFloat = 20.0;
        public static readonly double DialogRelatedRowSpacingFloat = 3.0;

        public static readonly Thickness DialogFrameMargin = new Thickness(10.0);
        public static readonly GridLength DialogColumnSpacing = new GridLength(DialogColumnSpacingFloat);
        public static readonly GridLength DialogRowSpacing = new GridLength(DialogRowSpacingFloat);
        public static readonly GridLength DialogDoubleRowSpacing = new GridLength(DialogDoubleRowSpacingFloat);
        public static readonly GridLength DialogRelatedRowSpacing = new GridLength(DialogRelatedRowSpacingFloat);
        
        /// <summary>
        /// At a scale of 1.0 or less this is 11; above that, 11 is divided by the scale, so a scale
        /// of 2.0 gives 5.5.
        /// </summary>
        public static readonly double D3FontSize = AppSettings.Scale <= 1.0 ? 11.0 : 11.0 / AppSettings.Scale;

        /// <summary>
        /// Reads the default value of the designer property's metadata, which is true only while
        /// hosted by the designer.
        /// </summary>
        public static bool IsInDesignMode = (bool)DesignerProperties.IsInDesignModeProperty.GetMetadata(typeof(DependencyObject)).DefaultValue;
    }
}
