/*
 * Maps each SoftwareUpdateCheckFrequency value to a localized label for display and to the minimum
 * time between update checks.
 */
using System;
using TalteVan.Globals;
using TalteVan.Localization;
// ReSharper disable StyleCop.SA1633

namespace TalteVan.AppLogic.Tools
{
    /// <summary>
    /// <see cref="SoftwareUpdateCheckFrequency"/> extensions
    /// </summary>
    public static class SoftwareUpdateCheckFrequencyExtensions
    {
        /// <summary>
        /// Translate the <see cref="SoftwareUpdateCheckFrequency"/> enumeration in the cuurrent thread's language.
        /// </summary>
        /// <param name="enumValue">The enumValue.</param>
        /// <returns>The translated string.</returns>
        public static string Translate(this SoftwareUpdateCheckFrequency enumValue)
        {
            switch (enumValue)
            {
                case SoftwareUpdateCheckFrequency.Never:
                    return Lang.Enums_SoftwareCheckFrequency_Never;
                case SoftwareUpdateCheckFrequency.EveryStartup:
                    return Lang.Enums_SoftwareCheckFrequency_EveryStartup;
                case SoftwareUpdateCheckFrequency.Daily:
                    return Lang.Enums_SoftwareCheckFrequency_Daily;
                case SoftwareUpdateCheckFrequency.Weekly:
                    return Lang.Enums_SoftwareCheckFrequency_Weekly;
                case SoftwareUpdateCheckFrequency.Monthly:
                    return Lang.Enums_SoftwareCheckFrequency_Monthly;
                case SoftwareUpdateCheckFrequency.Yearly:
                    return Lang.Enums_SoftwareCheckFrequency_Yearly;
                default:
                    // Any value without a case of its own falls back to DefaultTranslate instead
                    // of throwing.
                    return enumValue.DefaultTranslate();
            }
        }

        /// <summary>
        /// Gets the <see cref="TimeSpan"/> specified by the checking frequency.
        /// </summary>
        /// <param name="enumValue">The enumValue.</param>
        /// <returns>The <see cref="TimeSpan"/> amount.</returns>
        public static TimeSpan GetTimeSpan(this SoftwareUpdateCheckFrequency enumValue)
        {
            switch (enumValue)
            {
                case SoftwareUpdateCheckFrequency.Never:
                    // DateTime addition throws when the result is out of range, so callers cannot
                    // add this value to a date and must compare elapsed time against it instead.
                    return TimeSpan.MaxValue;

                case SoftwareUpdateCheckFrequency.EveryStartup:
                    // Any elapsed time is at least zero, so a check is due every time.
                    return TimeSpan.Zero;

                case SoftwareUpdateCheckFrequency.Daily:
                    return TimeSpan.FromDays(1);

                case SoftwareUpdateCheckFrequency.Weekly:
                    return TimeSpan.FromDays(7);

                case SoftwareUpdateCheckFrequency.Monthly:
                    // Months and years are fixed day counts: 30 and 365 days, with no calendar
                    // months or leap days.
                    return TimeSpan.FromDays(30);

                case SoftwareUpdateCheckFrequency.Yearly:
                    return TimeSpan.FromDays(365);

                default:
                    // Values not listed above fall back to 31 days.
                    return TimeSpan.FromDays(31);
            }
        }
    }
}
