/*
 * Builds the colour palette that views read, fixed once for the whole run by the theme kind in the
 * app settings. The static constructor reads that kind first. It then fills every field either
 * through GetValue, which returns the dark, light or grayscale variant, or from fields set earlier
 * in the constructor. Several colours are derived from MainColor, TextColor or FocusColor through
 * WithFactorValue or by plain copying, so the order of assignments matters. A field read before
 * its assignment would still hold the default Color.
 */
using System;
using System.Drawing;
using TalteVan.UI.Core;
using TalteVan.UI.Tools;

namespace TalteVan.UI.Appearance
{
    /// <summary>
    /// Theme colors used in views.
    /// </summary>
    public class Theme
    {
        /// <summary>
        /// Set from AppSettings.ThemeKind when the type is first used and never changed afterwards,
        /// so switching the setting has no effect until the application restarts.
        /// </summary>
        public static readonly ThemeKind Kind;
        
        public static readonly Color Background;

        public static readonly Color MainColor;

        public static readonly Color TextColor;

        public static readonly Color FocusColor;

        public static readonly Color FocusTextColor;

        public static readonly Color WindowHeaderFooterColor;

        public static readonly Color WindowHeaderFooterSeparatorColor;

        public static readonly Color ButtonColor;

        public static readonly Color ButtonPressedColor;

        public static readonly Color ButtonTextColor;

        public static readonly Color ButtonFocusedColor;

        public static readonly Color ButtonFocusedPressedColor;

        public static readonly Color ButtonFocusedTextColor;

        public static readonly Color DisabledButtonColor;

        public static readonly Color BlueTextColor;

        public static readonly Color BatteryIndicatorIconNormalColor;

        public static readonly Color BatteryIndicatorIconLowColor;
        
        public static readonly Color GpsIndicatorIconNoDataColor;

        public static readonly Color GpsIndicatorIconLowQualityDataColor;
        
        public static readonly Color GpsIndicatorIconHighQualityDataColor;

        public static readonly Color ErrorFocusColor;

        public static readonly Color? ScrollBarColor;

        public static readonly Color ScrollBarThumbColor;

        public static readonly Color ChartAxisColor;

        public static readonly Color[] ChartVariableColors;

        public static readonly Color ChartGridlinesColor;

        public static readonly Color StationDischargePercentGoodColor;

        public static readonly Color StationDischargePercentMediumColor;

        public static readonly Color StationDischargePercentBadColor;

        public static readonly Color StationIceColor;

        public static readonly Color WadingRodHandleColor;

        public static readonly Color WadingRodHandleTextColor;

        public static readonly Color WadingRodCircularRodColor;

        public static readonly Color WadingRodWaterLevel;

        public static readonly Color IndicatorsGoodColor;

        public static readonly Color IndicatorsMediumColor;

        public static readonly Color IndicatorsBadColor;

        public static readonly Color BeamcheckRecording;

        public static readonly Color BeamcheckAveraging;
        
        /// <summary>
        /// All three candidate values are evaluated by the caller before the switch picks one. Any
        /// ThemeKind other than Dark, Light or Grayscale throws, and because this runs inside the
        /// static constructor, the first access to Theme would then fail.
        /// </summary>
        private static T GetValue<T>(T dark, T light, T grayscale)
        {
            switch (Kind)
            {
                case ThemeKind.Dark:
                    return dark;
                case ThemeKind.Light:
                    return light;
                case ThemeKind.Grayscale:
                    return grayscale;
                default:
                    throw new InvalidOperationException();
            }
        }

        /// <summary>
        /// Base colours come from integer RGB values converted with UIUtilities.ToColor; most of
        /// the rest come from named System.Drawing colours.
        /// </summary>
        static Theme()
        {
            // Must come first, because every GetValue call below switches on Kind.
            Kind = AppSettings.ThemeKind;
            
            Background = UIUtilities.ToColor(GetValue(0x000000, 0xffffff, 0x000000));

            MainColor = UIUtilities.ToColor(GetValue(0x3B6363, 0xADEBFF, 0x505050));

            TextColor = UIUtilities.ToColor(GetValue(0xffffff, 0x000000, 0xffffff));

            FocusColor = UIUtilities.ToColor(GetValue(0xffff00, 0x11A4FF, 0xffffff));

            FocusTextColor = UIUtilities.ToColor(GetValue(0x000000, 0xffffff, 0x000000));

            // Header, footer and button colours alias the base colours, so a change to MainColor,
            // TextColor, FocusColor or FocusTextColor carries over to them.
            WindowHeaderFooterColor = MainColor;

            // The separator factor depends on the theme: 1.15 for dark and grayscale, 0.85 for
            // light.
            WindowHeaderFooterSeparatorColor = WindowHeaderFooterColor.WithFactorValue(GetValue(1.15, 0.85, 1.15));

            ButtonColor = MainColor;

            // The pressed button colour applies factor 0.75 to ButtonColor in every theme, while
            // the focused and pressed colour below uses 0.85.
            ButtonPressedColor = ButtonColor.WithFactorValue(0.75);

            ButtonTextColor = TextColor;

            ButtonFocusedColor = FocusColor;

            ButtonFocusedPressedColor = ButtonFocusedColor.WithFactorValue(0.85);

            ButtonFocusedTextColor = FocusTextColor;

            DisabledButtonColor = Color.Silver;

            BlueTextColor = GetValue(Color.LightBlue, Color.Blue, Color.White);

            BatteryIndicatorIconNormalColor = GetValue(Color.LightGreen, Color.Green, Color.White);

            BatteryIndicatorIconLowColor = GetValue(Color.Red, Color.Red, Color.White);

            // The GPS no-data and high-quality colours reuse the battery low and normal colours,
            // so all of these stay white in grayscale.
            GpsIndicatorIconNoDataColor = BatteryIndicatorIconLowColor;

            GpsIndicatorIconLowQualityDataColor = Color.Yellow;

            GpsIndicatorIconHighQualityDataColor = BatteryIndicatorIconNormalColor;

            // In grayscale, the error focus falls back to MainColor, which must already be
            // assigned above.
            ErrorFocusColor = GetValue(Color.Red, Color.Red, MainColor);

            // Left null for every theme; ScrollBarColor is the only nullable field here.
            ScrollBarColor = null;

            ScrollBarThumbColor = FocusColor;

            ChartAxisColor = TextColor;

            // Each theme gets its own three-element array, and only the chosen one is stored. The
            // grayscale set uses three shades so that chart variables can still be told apart.
            ChartVariableColors = GetValue(new[] {Color.Red, Color.Blue, Color.LawnGreen},
                new[] {Color.Red, Color.Blue, Color.LawnGreen}, new[] {Color.White, Color.LightGray, Color.Gray});

            ChartGridlinesColor = GetValue(Color.FromArgb(45, 45, 45),
                Color.AntiqueWhite, Color.DarkSlateGray);

            // In grayscale, the "good" discharge colour equals Background, so it relies on
            // Background being assigned first.
            StationDischargePercentGoodColor = GetValue(Color.LawnGreen, Color.LawnGreen, Background);

            StationDischargePercentMediumColor = GetValue(Color.Gold, Color.Gold, Color.Gray);

            StationDischargePercentBadColor = GetValue(Color.Red, Color.Red, Color.LightGray);

            StationIceColor = Color.LightBlue;

            WadingRodHandleColor = GetValue(Color.DeepSkyBlue, Color.DeepSkyBlue, Color.LightGray);

            WadingRodHandleTextColor = Color.Black;

            WadingRodCircularRodColor = Color.Gray;

            WadingRodWaterLevel = Color.CornflowerBlue;

            IndicatorsGoodColor = GetValue(Color.LawnGreen, Color.LawnGreen, Color.White);

            IndicatorsMediumColor = GetValue(Color.Gold, Color.Gold, Color.LightGray);

            IndicatorsBadColor = GetValue(Color.Red, Color.Red, Color.Gray);

            BeamcheckRecording = GetValue(Color.Red, Color.Red, Color.Gray);

            BeamcheckAveraging = GetValue(Color.Blue, Color.Blue, Color.Gray);
        }
    }
}
