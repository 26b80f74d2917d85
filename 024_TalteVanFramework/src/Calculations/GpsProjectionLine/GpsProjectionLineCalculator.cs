using System;
using TalteVan.Framework.Data;

namespace TalteVan.Framework.Calculations.GpsProjectionLine
{
	/// <summary>
	/// Calculate distance projected on fixed tagline for stationary measurement
	/// </summary>
	public static class GpsProjectionLineCalculator
	{
		#region Constants

		/// <summary>
		/// Min distance of line start-end
		/// </summary>
		public const double MinDistance = 0.5;
		/// <summary>
		/// Max distance of line start-end, comparing to ADVisorX tGPSAdvisor.cpp
		/// </summary>
		public const double MaxDistance = 20000;

		#endregion Constants

		/// <summary>
		/// Projects latitude and longitude onto a line defined by 2 points using
		/// perpendicular projections.  Based on ADVisorX tGPSAdvisor.cpp -> DistanceAcrossTransect
		/// </summary>
		/// <param name="startLatitude">Tagline start point</param>
		/// <param name="startLongitude">Tagline start point</param>
		/// <param name="endLatitude">Tagline end point</param>
		/// <param name="endLongitude">Tagline end point</param>
		/// <param name="pointLatitude">Point to be projected onto the tagline</param>
		/// <param name="pointLongitude">Point to be projected onto the tagline</param>
		/// <returns>NaN if error with distance, otherwise returns the projected along-track distance</returns>
		public static double FindProjectedDistance(double startLatitude, double startLongitude, double endLatitude, double endLongitude, double pointLatitude, double pointLongitude)
		{
			// Convert lat/lon to UTM
			double easting1, northing1, easting2, northing2, easting3, northing3;
			// The start point picks the zone and hemisphere letter, and the end point and measured
			// point are projected into that same zone, so that all three points share one plane.
			int zoneNumber;
			string zoneLetter;

			// Using referenceEllipsoid 11 (GRS 1980)
			UtmConverter.LatLonToUtm(11, startLatitude, startLongitude, out easting1, out northing1, out zoneNumber, out zoneLetter);
			var pt1 = new XyData(easting1, northing1);
			// The overload with a zone letter is used so that all three points fall on the same
			// side of the hemisphere offset.
			UtmConverter.LatLonToUtm(11, endLatitude, endLongitude, zoneNumber, zoneLetter, out easting2, out northing2);
			var pt2 = new XyData(easting2, northing2);
			UtmConverter.LatLonToUtm(11, pointLatitude, pointLongitude, zoneNumber, zoneLetter, out easting3, out northing3);
			var pt = new XyData(easting3, northing3);

			// Make sure shotline is not too big or too little
			if (pt1.DistanceTo(pt2) < MinDistance)
			{
				// Start and end points closer than 0.5 m give no reliable line direction. NaN
				// input also ends here, because NaN comparisons are false except through later
				// checks.
				return double.NaN;
			}

			// Lines or points farther than 20 km from the start are rejected, since one fixed zone
			// would distort over that range.
			if (pt1.DistanceTo(pt2) > MaxDistance || pt1.DistanceTo(pt) > MaxDistance)
			{
				return double.NaN;
			}

			// Move origin to (pt1.x,pt1.y)
			pt2 = pt2 - pt1;
			pt = pt - pt1;
			// After translation, pt1 is the origin, so distances are measured from the tagline
			// start.
			pt1 = XyData.Zero;

			// Rotate to align line with x-axis (maximize x-component of pt2)
			var rad = -Math.Atan2(pt2.Y, pt2.X);
			// For example, a point at (3, 4) on a line toward (3, 4) gives x = 5, meaning 5 m
			// along the line from the start.
			var rotatedPoint = new XyData((pt.X * Math.Cos(rad)) - (pt.Y * Math.Sin(rad)), (pt.X * Math.Sin(rad)) + (pt.Y * Math.Cos(rad)));

			// The rotated point's x-coord now will represent the distance across the transect (distance across the line)
			return rotatedPoint.X;    // tGPSAdvisor uses Math.Abs() but I feel like allowing negative values gives the user more info as to where the gps was in relative terms
		}
	}
}
