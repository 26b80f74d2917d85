/*
 * Builds NMEA-style sentences from one AdpSample: a GGA position sentence and a VTG
 * course-and-speed sentence for each GPS record, then one GSA sentence per satellite system that
 * has satellites with positive quality. Satellite count, dilution values, differential age and
 * station come from the sample's shared gps block. Time, position, heights and velocity come from
 * each record. Every sentence goes through AddChecksum, and FormatDouble turns NaN values into
 * empty fields.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Data;
using System.Globalization;
using System.Linq;

namespace TalteVan.Framework.Calculations
{
	public static class RawGpsDataFromAdvSampleGenerator
	{
		/// <summary>
		/// XORs every character after the leading '$' and appends the result as two upper-case hex
		/// digits. For "$AB", 0x41 ^ 0x42 = 0x03, giving "$AB*03".
		/// </summary>
		private static string AddChecksum(string message) {
			var checksum = (byte)0;
			for (var i = 1; i < message.Length; i++) {
				checksum ^= (byte)message[i];
			}

			return message + "*" + checksum.ToString("X2");
		}

		public static ReadOnlyCollection<string> GenerateRawGpsData(CALDAREX.Systems.Rs2.AdpSample c4Sample) {
			// Sized for two sentences per record plus one more.
			var outputMessages = new List<string>(c4Sample.gpsRecord.Length * 2 + 1);
			var gps = c4Sample.gps;

			// Satellite count is capped at 12 and written with two digits. The height field after
			// the MSL height is ellipsoid height minus MSL height.
			foreach (var record in c4Sample.gpsRecord) {
				// Format: ddmm.mmmmmmm
				outputMessages.Add(AddChecksum("$GPGGA," +
				          record.utcTime.ToString("HHmmss.ff", DateTimeFormatInfo.InvariantInfo) + "," +
				          LatitudeLongitudeToGgaString(record.latitude_deg, true) + "," +
				          LatitudeLongitudeToGgaString(record.longtitude_deg, false) + "," +
				          AdpSampleParser.GetGgaQualityFromTalteVanGpsQuality(c4Sample, record).ToString(NumberFormatInfo.InvariantInfo) + 
				          "," +
				          Math.Min(gps.sateliteCount, (byte)12).ToString("00", NumberFormatInfo.InvariantInfo) + "," +
				          FormatDouble(gps.hdop_DOP, "0.0") + "," +
				          FormatDouble(record.heightMsl_m, "0.000") + "," +
				          "M," +
				          FormatDouble(record.heightEllipsoid_m - record.heightMsl_m, "0.000") + "," +
				          "M," +
				          FormatDouble(gps.diffAge_s, "0.##") + "," +
				          gps.diffStationId.ToString("0000", NumberFormatInfo.InvariantInfo)));

				// The value from GetVtgSpeed is written as the K field and, divided by 1.852, as
				// the N field; 18.52 gives 10.00.
				var sogKnots = AdpSampleParser.GetVtgSpeed(record);
				outputMessages.Add(AddChecksum("$GPVTG," +
				          FormatDouble(AdpSampleParser.GetVtgCourseOverGroundTrueNorth(record), "0.00") + ",T,," +
				          "M," +
				          FormatDouble(sogKnots / 1.852, "0.00") + ",N," +
				          FormatDouble(sogKnots, "0.00") + ",K,"+
				          AdpSampleParser.GetVtgFaaModeFromTalteVanGpsQuality(c4Sample, record).ToString()));
			}

			// Keeps satellites with any positive quality value, groups them by gnssId and orders
			// the groups by that id, so output order does not depend on input order.
			var satelliteGroups = c4Sample.gpsSat.Where(r => r.quality.Any(q => q > 0)).GroupBy(r => r.gnssId).OrderBy(c => c.Key).ToArray();
			foreach (var satelliteGroup in satelliteGroups) {
				var satelliteIds = satelliteGroup.Select(s => s.satId).ToArray();
				if (satelliteIds.Any()) {
					// Exactly 12 id slots: unused ones are empty and ids past the twelfth are
					// dropped. The gnssId follows the three DOP values as the last field.
					outputMessages.Add(AddChecksum("$GPGSA,M,3,"
                        + String.Join(",", Enumerable.Range(0, 12).Select(ix => ix >= satelliteIds.Length ? "" : satelliteIds[ix].ToString("00", NumberFormatInfo.InvariantInfo)))
                        + "," + FormatDouble(gps.pdop_DOP, "0.0") + "," + FormatDouble(gps.hdop_DOP, "0.0") + "," + FormatDouble(gps.vdop_DOP, "0.0") + "," + satelliteGroup.Key.ToString(CultureInfo.InvariantCulture)));
				}
			}

			return new ReadOnlyCollection<string>(outputMessages.ToArray());
		}

		/// <summary>
		/// Splits decimal degrees into whole degrees and decimal minutes plus a hemisphere letter.
		/// For example, 52.5 gives "5230.0000000,N", and -4.25 as a longitude gives
		/// "00415.0000000,W".
		/// </summary>
		private static string LatitudeLongitudeToGgaString(double value, bool isLatitude) {
			var valueAbs = Math.Abs(value);
			var valueInt = (int)valueAbs;
			var valueVal = (valueAbs - (float)valueInt) * 60.0;

			return
				valueInt.ToString((isLatitude ? "00" : "000"), NumberFormatInfo.InvariantInfo) +
				valueVal.ToString("00.0000000", NumberFormatInfo.InvariantInfo) + "," + (isLatitude ? (value < 0.0 ? "S" : "N") : value < 0.0 ? "W" : "E");
		}

		/// <summary>
		/// Invariant culture keeps the decimal separator a dot whatever the machine's locale.
		/// </summary>
		private static string FormatDouble(double value, string stringFormat) {
			return Double.IsNaN(value) ? "" : value.ToString(stringFormat, NumberFormatInfo.InvariantInfo);
		}
	}
}
