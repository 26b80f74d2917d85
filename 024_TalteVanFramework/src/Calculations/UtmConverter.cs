using System;

namespace TalteVan.Framework.Calculations
{
	/// <summary>
	/// UTM Converter,
	/// Ported from ADVisorX tGPSAdvisor.cpp
	/// </summary>
	public class UtmConverter
	{
		/// <summary>
		/// Convert from DD to UTM coordinates, automatically find UTM zone, and return zone number and letter.
		/// </summary>
		/// <param name="referenceEllipsoid">Specify referenceEllipsoid</param>
		/// <param name="lat">decimal latitude</param>
		/// <param name="Long">decimal longitude</param>
		/// <param name="easting">projected easting</param>
		/// <param name="northing">projected northing</param>
		/// <param name="zoneNumber">UTM zonenumber</param>
		/// <param name="zoneLetter">UTM zoneLetter</param>
		public static void LatLonToUtm(int referenceEllipsoid, double lat, double Long, out double easting, out double northing, out int zoneNumber, out string zoneLetter)
		{
			// NaN input returns NaN coordinates with a fixed zone of 30 "N", so callers must check
			// the coordinates and not the zone.
			if (double.IsNaN(lat) || double.IsNaN(Long))
			{
				easting = double.NaN;
				northing = double.NaN;
				zoneNumber = 30;
				zoneLetter = "N";
				return;
			}

			double equatorialRadius, eccintricitySquared;
			var Long2 = Long;
			// Longitudes below -180 are wrapped by adding 360, for example -190 becomes 170, and
			// longitudes above 180 by subtracting it, for example 190 becomes -170.
			if (Long < -180)
			{
				Long2 = Long + 360;
			}
			if (Long > 180)
			{
				Long2 = Long - 360;
			}
			zoneLetter = "N";
			// The letter is only a hemisphere marker, "N" or "S", and not a UTM latitude band.
			if (lat < 0)
			{
				zoneLetter = "S";
			}
			// Convert deg to radians
			var lat1 = lat * Math.PI / 180;
			var Long1 = Long2 * Math.PI / 180;
			string ellipsoidName;
			GetEllipsoidInfo(referenceEllipsoid, out equatorialRadius, out eccintricitySquared, out ellipsoidName);
			// Zones are 6 degrees wide starting at -180. For example, longitude -75 gives
			// floor(105 / 6) + 1 = 18.
			zoneNumber = Convert.ToInt32(Math.Floor((Long2 + 180) / 6)) + 1; //automatically calculates zonenumber
			// Exception band: zone 32 is widened to cover 3 to 12 degrees east between 56 and 64
			// degrees north.
			if (lat >= 56.0 && lat < 64.0 && Long2 >= 3.0 && Long2 < 12.0)
			{
				zoneNumber = 32;
			}
			// Special zones for Svalbard
			if (lat >= 72.0 && lat < 84.0)
			{
				if (Long2 >= 0.0 && Long2 < 9.0)
				{
					zoneNumber = 31;
				}
				else if (Long2 >= 9.0 && Long2 < 21.0)
				{
					zoneNumber = 33;
				}
				else if (Long2 >= 21.0 && Long2 < 33.0)
				{
					zoneNumber = 35;
				}
				else if (Long2 >= 33.0 && Long2 < 42.0)
				{
					zoneNumber = 37;
				}
			}

			// For zone 18 the central meridian is 17 * 6 - 180 + 3 = -75 degrees.
			var longOrigin = ((zoneNumber - 1.0) * 6.0 - 180.0 + 3.0) * Math.PI / 180.0; // +3 puts origin in middle of zone

			var eccPrimeSquared = eccintricitySquared / (1.0 - eccintricitySquared);

			var N = equatorialRadius / Math.Sqrt(1.0 - eccintricitySquared * Math.Sin(lat1) * Math.Sin(lat1));
			var T = Math.Tan(lat1) * Math.Tan(lat1);
			var C = eccPrimeSquared * Math.Cos(lat1) * Math.Cos(lat1);
			var A = Math.Cos(lat1) * (Long1 - longOrigin);
			var M = equatorialRadius * ((1
				- eccintricitySquared / 4
				- 3 * eccintricitySquared * eccintricitySquared / 64
				- 5 * eccintricitySquared * eccintricitySquared * eccintricitySquared / 256) * lat1
				- (3 * eccintricitySquared / 8
				+ 3 * eccintricitySquared * eccintricitySquared / 32
				+ 45 * eccintricitySquared * eccintricitySquared * eccintricitySquared / 1024) * Math.Sin(2 * lat1)
				+ (15 * eccintricitySquared * eccintricitySquared / 256 + 45 * eccintricitySquared * eccintricitySquared * eccintricitySquared / 1024)
					* Math.Sin(4 * lat1) - 35 * eccintricitySquared * eccintricitySquared * eccintricitySquared / 3072 * Math.Sin(6 * lat1));
			// The 0.9996 is the central meridian scale factor, and 500000 is the false easting, so
			// a point on the central meridian gives an easting of 500000.
			easting = (0.9996 * N * (A + (1 - T + C) * A * A * A / 6
				+ (5 - 18 * T + T * T + 72 * C - 58 * eccPrimeSquared) * A * A * A * A * A / 120) + 500000.0); //also note the .9996
			northing = (0.9996 * (M + N * Math.Tan(lat1) * (A * A / 2 + (5 - T + 9 * C + 4 * C * C) * A * A * A * A / 24
					+ (61 - 58 * T + T * T + 600 * C - 330 * eccPrimeSquared) * A * A * A * A * A * A / 720)));
			if (lat < 0)
			{
				// For lat < 0 the computed northing is negative, and the false northing keeps it
				// positive.
				northing = northing + 10000000.0; //10000000 meter offset for southern hemisphere
			}
		}

		/// <summary>
		/// Convert DD to UTM coordinates, your UTM zone is in fixed format.
		/// </summary>
		/// <param name="referenceEllipsoid">Specify referenceEllipsoid</param>
		/// <param name="lat">decimal latitude</param>
		/// <param name="Long">decimal longitude</param>
		/// <param name="zoneNumber">zone number</param>
		/// <param name="zoneLetter">zone letter</param>
		/// <param name="easting">projected easting</param>
		/// <param name="northing">projected northing</param>
		public static void LatLonToUtm(int referenceEllipsoid, double lat, double Long, int zoneNumber, string zoneLetter, out double easting, out double northing)
		{
			if (double.IsNaN(lat) || double.IsNaN(Long))
			{
				easting = double.NaN;
				northing = double.NaN;
				return;
			}

			double equatorialRadius, eccintricitySquared;
			var Long2 = Long;
			if (Long < -180)
			{
				Long2 = Long + 360;
			}
			if (Long > 180)
			{
				Long2 = Long - 360;
			}
			// Convert deg to radians
			var lat1 = lat * Math.PI / 180;
			var Long1 = Long2 * Math.PI / 180;
			string ellipsoidName;
			GetEllipsoidInfo(referenceEllipsoid, out equatorialRadius, out eccintricitySquared, out ellipsoidName);

			var longOrigin = ((zoneNumber - 1.0) * 6.0 - 180.0 + 3.0) * Math.PI / 180.0; // +3 puts origin in middle of zone

			var eccPrimeSquared = eccintricitySquared / (1.0 - eccintricitySquared);

			var N = equatorialRadius / Math.Sqrt(1.0 - eccintricitySquared * Math.Sin(lat1) * Math.Sin(lat1));
			var T = Math.Tan(lat1) * Math.Tan(lat1);
			var C = eccPrimeSquared * Math.Cos(lat1) * Math.Cos(lat1);
			var A = Math.Cos(lat1) * (Long1 - longOrigin);
			var M = equatorialRadius * ((1
				- eccintricitySquared / 4
				- 3 * eccintricitySquared * eccintricitySquared / 64
				- 5 * eccintricitySquared * eccintricitySquared
				 * eccintricitySquared / 256) * lat1
				- (3 * eccintricitySquared / 8
				+ 3 * eccintricitySquared * eccintricitySquared / 32
				+ 45 * eccintricitySquared * eccintricitySquared
				 * eccintricitySquared / 1024) * Math.Sin(2 * lat1)
				+ (15 * eccintricitySquared * eccintricitySquared / 256
				 + 45 * eccintricitySquared * eccintricitySquared * eccintricitySquared / 1024)
					* Math.Sin(4 * lat1) - 35
				 * eccintricitySquared * eccintricitySquared * eccintricitySquared / 3072
				 * Math.Sin(6 * lat1));
			easting = (0.9996 * N * (A + (1 - T + C) * A * A * A / 6
				+ (5 - 18 * T + T * T + 72 * C - 58 * eccPrimeSquared) * A * A * A * A * A / 120) + 500000.0);
			//also note the .9996
			northing = (0.9996 * (M + N * Math.Tan(lat1)
				* (A * A / 2 + (5 - T + 9 * C + 4 * C * C) * A * A * A * A / 24
				+ (61 - 58 * T + T * T + 600 * C - 330 * eccPrimeSquared)
				* A * A * A * A * A * A / 720)));
			// The false northing follows the given letter, as the inverse conversion removes it, so
			// a point just across the equator stays next to the others of its zone.
			if (zoneLetter == "S")
			{
				northing = northing + 10000000.0; //10000000 meter offset for southern hemisphere
			}
		}

		/// <summary>
		/// Convert DD to UTM coordinates, your UTM zone is in fixed format.
		/// </summary>
		/// <param name="referenceEllipsoid">Specify referenceEllipsoid</param>
		/// <param name="lat">decimal latitude</param>
		/// <param name="Long">decimal longitude</param>
		/// <param name="zoneNumber">zone number</param>
		/// <param name="easting">projected easting</param>
		/// <param name="northing">projected northing</param>
		public static void LatLonToUtm(int referenceEllipsoid, double lat, double Long, int zoneNumber, out double easting, out double northing)
		{
			// This overload trusts the given zone and uses only the sign of lat for the southern
			// offset. A point outside the zone still projects, with a large offset from 500000.
			if (double.IsNaN(lat) || double.IsNaN(Long))
			{
				easting = double.NaN;
				northing = double.NaN;
				return;
			}

			double equatorialRadius, eccintricitySquared;
			var Long2 = Long;
			if (Long < -180)
			{
				Long2 = Long + 360;
			}
			if (Long > 180)
			{
				Long2 = Long - 360;
			}

			// Convert deg to radians
			var lat1 = lat * Math.PI / 180;
			var Long1 = Long2 * Math.PI / 180;
			string ellipsoidName;
			GetEllipsoidInfo(referenceEllipsoid, out equatorialRadius, out eccintricitySquared, out ellipsoidName);

			var longOrigin = ((zoneNumber - 1.0) * 6.0 - 180.0 + 3.0) * Math.PI / 180.0; // +3 puts origin in middle of zone

			var eccPrimeSquared = eccintricitySquared / (1.0 - eccintricitySquared);

			var N = equatorialRadius / Math.Sqrt(1.0 - eccintricitySquared * Math.Sin(lat1) * Math.Sin(lat1));
			var T = Math.Tan(lat1) * Math.Tan(lat1);
			var C = eccPrimeSquared * Math.Cos(lat1) * Math.Cos(lat1);
			var A = Math.Cos(lat1) * (Long1 - longOrigin);
			var M = equatorialRadius * ((1
				- eccintricitySquared / 4
				- 3 * eccintricitySquared * eccintricitySquared / 64
				- 5 * eccintricitySquared * eccintricitySquared
				 * eccintricitySquared / 256) * lat1
				- (3 * eccintricitySquared / 8
				+ 3 * eccintricitySquared * eccintricitySquared / 32
				+ 45 * eccintricitySquared * eccintricitySquared
				 * eccintricitySquared / 1024) * Math.Sin(2 * lat1)
				+ (15 * eccintricitySquared * eccintricitySquared / 256
				 + 45 * eccintricitySquared * eccintricitySquared * eccintricitySquared / 1024)
					* Math.Sin(4 * lat1) - 35
				 * eccintricitySquared * eccintricitySquared * eccintricitySquared / 3072
				 * Math.Sin(6 * lat1));
			easting = (0.9996 * N * (A + (1 - T + C) * A * A * A / 6
				+ (5 - 18 * T + T * T + 72 * C - 58 * eccPrimeSquared) * A * A * A * A * A / 120) + 500000.0);
			//also note the .9996
			northing = (0.9996 * (M + N * Math.Tan(lat1)
				* (A * A / 2 + (5 - T + 9 * C + 4 * C * C) * A * A * A * A / 24
				+ (61 - 58 * T + T * T + 600 * C - 330 * eccPrimeSquared)
				* A * A * A * A * A * A / 720)));
			if (lat < 0)
			{
				northing = northing + 10000000.0; //10000000 meter offset for southern hemisphere
			}
		}

		/// <summary>
		/// Convert UTM to DD, your UTM zone is in fixed format.
		/// </summary>
		/// <param name="referenceEllipsoid">Specify referenceEllipsoid</param>
		/// <param name="easting">projected easting</param>
		/// <param name="northing">projected northing</param>
		/// <param name="zoneNumber">zone number</param>
		/// <param name="zoneLetter">zone letter</param>
		/// <param name="latitude">decimal latitude</param>
		/// <param name="longitude">decimal longitude</param>
		public static void UtmToLatLon(int referenceEllipsoid, double easting, double northing, int zoneNumber, string zoneLetter, out double latitude, out double longitude)
		{
			// The zone letter is only compared with "S"; any other value is treated as northern.
			if (double.IsNaN(easting) || double.IsNaN(northing))
			{
				latitude = double.NaN;
				longitude = double.NaN;
				return;
			}

			double equatorialRadius, eccintricitySquared;
			string ellipsoidName;
			GetEllipsoidInfo(referenceEllipsoid, out equatorialRadius, out eccintricitySquared, out ellipsoidName);

			// e1 is the footprint series term; with eccentricity squared 0.00669438, e1 is about
			// 0.00168.
			var e1 = (1 - Math.Sqrt(1 - eccintricitySquared)) / (1 + Math.Sqrt(1 - eccintricitySquared));

			var x = easting - 500000.0; //remove 500,000 meter offset for longitude
			var y = northing;

			if (zoneLetter == "S")
			{
				y -= 10000000.0; //remove 10,000,000 meter offset used for southern hemisphere
			}
			// Integer degrees here, unlike the radians used in the forward methods, because the
			// result is added to degrees further down.
			var longOrigin = (zoneNumber - 1) * 6 - 180 + 3; //+3 puts origin in middle of zone
			var eccPrimeSquared = (eccintricitySquared) / (1 - eccintricitySquared);

			var M = y / 0.9996;
			var mu = M / (equatorialRadius * (1 - eccintricitySquared / 4 - 3 * eccintricitySquared * eccintricitySquared / 64 - 5 * eccintricitySquared * eccintricitySquared * eccintricitySquared / 256));
			// Footpoint latitude in radians, from the rectifying latitude mu.
			var lat1 = mu + (3 * e1 / 2 - 27 * e1 * e1 * e1 / 32) * Math.Sin(2 * mu) + (21 * e1 * e1 / 16 - 55 * e1 * e1 * e1 * e1 / 32) * Math.Sin(4 * mu) + (151 * e1 * e1 * e1 / 96) * Math.Sin(6 * mu);

			var N1 = equatorialRadius / Math.Sqrt(1 - eccintricitySquared * Math.Sin(lat1) * Math.Sin(lat1));
			var T1 = Math.Tan(lat1) * Math.Tan(lat1);
			var C1 = eccPrimeSquared * Math.Cos(lat1) * Math.Cos(lat1);
			var R1 = equatorialRadius * (1 - eccintricitySquared) / Math.Pow(1 - eccintricitySquared * Math.Sin(lat1) * Math.Sin(lat1), 1.5);
			var D = x / (N1 * 0.9996);

			latitude = lat1 - (N1 * Math.Tan(lat1) / R1) *
						(D * D / 2 - (5 + 3 * T1 + 10 * C1 - 4 * C1 * C1 - 9 * eccPrimeSquared) * D * D * D * D / 24 + (61 + 90 * T1 + 298 * C1 + 45 * T1 * T1 - 252 * eccPrimeSquared - 3 * C1 * C1) * D * D * D * D * D * D / 720);
			latitude = latitude * 180 / Math.PI;

			longitude = (D - (1 + 2 * T1 + C1) * D * D * D / 6 + (5 - 2 * C1 + 28 * T1 - 3 * C1 * C1 + 8 * eccPrimeSquared + 24 * T1 * T1) * D * D * D * D * D / 120) / Math.Cos(lat1);

			longitude = longOrigin + longitude * 180 / Math.PI;
		}

		/// <summary>
		/// Get Ellipsoid info
		/// </summary>
		/// <param name="i">Ellipsoid number</param>
		/// <param name="equatorialRadius">Output equatorial radius</param>
		/// <param name="eccintricitySquared">Output eccintricity squared</param>
		/// <param name="ellipsoidName">Output ellipsoid name</param>
		private static void GetEllipsoidInfo(int i, out double equatorialRadius, out double eccintricitySquared, out string ellipsoidName)
		{
			// Ellipsoid parameters are selected by index. Index 0 gives radius 0, and an index
			// outside 0 to 23 throws IndexOutOfRangeException. Index 11 is GRS 1980 and 23 is
			// WGS-84.
			var equatorialRadiusValues = new double[] { 0.0, 6377563, 6378160, 6377397, 6377484, 6378206.4, 6378249, 6377276, 6378166, 6378150, 6378160, 6378137, 6378200, 6378270, 6378388, 6378245, 6377340, 6377304, 6378155, 6378160, 6378165, 6378145, 6378135, 6378137 };
			var eccintricitySquaredValues = new double[] { 0.0, 0.00667054, 0.006694542, 0.006674372, 0.006674372, 0.006768658, 0.006803511, 0.006637847, 0.006693422, 0.006693422, 0.006694605, 0.00669438, 0.006693422, 0.0067226700, 0.0067226700, 0.006693422, 0.00667054, 0.006637847, 0.006693422, 0.006694542, 0.006693422, 0.006694542, 0.006694318, 0.00669438 };
			var ellipsoidNames = new string[] { "Placeholder", "Airy", "Australian National", "Bessel 1841", "Bessel 1841 (Nambia) ", "Clarke 1866", "Clarke 1880", "Everest", "Fischer 1960 (Mercury) ", "Fischer 1968", "GRS 1967", "GRS 1980", "Helmert 1906", "Hough", "International", "Krassovsky", "Modified Airy", "Modified Everest", "Modified Fischer 1960", "South American 1969", "WGS 60", "WGS 66", "WGS-72", "WGS-84" };

			equatorialRadius = equatorialRadiusValues[i];
			eccintricitySquared = eccintricitySquaredValues[i];
			ellipsoidName = ellipsoidNames[i];
		}
	}
}
