/*
 * Builds a beam check's JSON file name from its Guid, so a BeamCheck and a BeamCheckSummary with
 * the same Id map to the same file.
 */
using System;
using System.Globalization;

namespace TalteVan.Framework.Data
{
    public static class BeamCheckHelper
    {
        public static string GetFileName(this BeamCheck beamCheck)
        {
            return GetFileName(beamCheck.Id);
        }

        public static string GetFileName(this BeamCheckSummary beamCheckSummary)
        {
            return GetFileName(beamCheckSummary.Id);
        }

        /// <summary>
        /// The "N" format gives 32 hex digits with no hyphens or braces. The result is
        /// "BeamCheck_", then those digits, then ".json".
        /// </summary>
        private static string GetFileName(Guid guid)
        {
            return "BeamCheck_" + guid.ToString("N", NumberFormatInfo.InvariantInfo) + ".json";
        }
    }
}
