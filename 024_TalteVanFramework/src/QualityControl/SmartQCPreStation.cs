using TalteVan.Framework.Data;
using TalteVan.Framework.Data.Calculations;
using TalteVan.Framework.FlowCalculations;
using System;
using System.Linq;

namespace TalteVan.Framework.QualityControl
{
    /// <summary>
    /// Provides prepoint checks to verify station location and station-interpolated effectivedepth
    /// </summary>
    internal class SmartQCPreStation
    {
        /// <summary>
        /// Warns when the proposed station's effective depth departs from the depth expected at its
        /// location, taken from the nearest end station or interpolated between neighbours. A NaN
        /// percent threshold turns the check off.
        /// </summary>
        public static QualityControlWarnings VerifyStationEffectiveDepth(EdgeOrigin locationOrigin, EdgeOrigin transectOrigin, double[] location, double[] effectiveDepth,
                                                                  SmartQCUserSettings smartQCUserSettings, double proposedLocationX, double proposedEffectiveDepth)
        {
            var depthWarning = QualityControlWarnings.None;
            if (!double.IsNaN(smartQCUserSettings.PercentDepthChangeThreshold) && locationOrigin != EdgeOrigin.Undefined)
            {
                // Determine closest effective depth

                var proposedDepth = DetermineReferenceForEffectiveDepthCheck(locationOrigin, transectOrigin, location, effectiveDepth, proposedLocationX);

                var absoluteChangeThreshold = SmartQCConstants.AbsoluteDepthChangeAlwaysOk; // cm

                var absoluteChange = Math.Abs(proposedEffectiveDepth - proposedDepth);
                // If the reference depth is NaN, both comparisons are false and no warning is
                // raised. With a reference of 1.0 and a proposed depth of 1.5, the change is 50%.
                var percentChange = 100 * (absoluteChange / proposedDepth);
                // Both limits must be exceeded, so small absolute changes on shallow stations
                // never warn. For example, 0.1 against 0.05 is a 100% change but stays under 0.2.
                if (absoluteChange > absoluteChangeThreshold && percentChange > smartQCUserSettings.PercentDepthChangeThreshold)
                {
                    depthWarning |= QualityControlWarnings.WaterDepth;
                }
            }
            return depthWarning;
        }

        /// <summary>
        /// Runs the order and spacing checks together and sets no flags when the percent location
        /// threshold is NaN.
        /// </summary>
        public static QualityControlWarnings VerifyStationLocation(EdgeOrigin locationOrigin, EdgeOrigin transectOrigin, double[] location,
                                                                    SmartQCUserSettings smartQCUserSettings, double proposedLocationX,
                                                                    bool isNewStation)
        {
            var locationWarning = QualityControlWarnings.None;
            if (!double.IsNaN(smartQCUserSettings.PercentLocationChangeThreshold))
            {
                locationWarning |= CheckStationInputLocationOrder(locationOrigin, transectOrigin, location, proposedLocationX, isNewStation);
                locationWarning |= CheckStationInputLocationChange(locationOrigin, transectOrigin, location, smartQCUserSettings, proposedLocationX);
            }
            return locationWarning;
        }

        /// <summary>
        /// Compares the spacing the proposed station would create against the spacing already
        /// present at that point in the station list. The list must not contain the proposed
        /// station itself.
        /// </summary>
        private static QualityControlWarnings CheckStationInputLocationChange(EdgeOrigin locationOrigin, EdgeOrigin transectOrigin, double[] location,
                                                                              SmartQCUserSettings smartQCUserSettings, double proposedLocationX)
        {
            var locationWarning = QualityControlWarnings.None;
            if (locationOrigin != EdgeOrigin.Undefined && transectOrigin != EdgeOrigin.Undefined &&
                location.Count() >= 2)
            {
                var canCompute = false; // Flag that lets us know if the stations needed for determining the new station spacing are there
                var proposedStationSpacing = 0.0;
                // When the location origin equals the transect origin, locations increase along
                // the list. Otherwise they decrease, which flips every comparison with First and
                // Last below.
                var isAnEndSpacing = locationOrigin == transectOrigin;
                var index = 0;
                var currentLocationSpacing = 0.0;
                if ((isAnEndSpacing && proposedLocationX >= location.Last()) || (!isAnEndSpacing && proposedLocationX <= location.Last()))
                {
                    // End station spacing
                    index = location.Count() - 1; // position in array for the started station (proposed last station)
                    // In the decreasing case this spacing is zero or negative. Only the percentage
                    // of difference is used, so the sign matters through the subtraction alone.
                    proposedStationSpacing = proposedLocationX - location.Last(); // spacing between the new station and last station with data
                    var previousIndex = location.Count() - 2; // last station with data
                    // The second to last station can be a NaN so instead we will calc the spacing if it is available otherwise we will use the currrent location spacing
                    if (previousIndex >= 0)
                    {
                        currentLocationSpacing = location.Last() - location[previousIndex];
                    } 
                    else
                    {
                        currentLocationSpacing = proposedStationSpacing;
                    }
                    
                    canCompute = true;
                }
                else if ((isAnEndSpacing && proposedLocationX <= location.First()) || (!isAnEndSpacing && proposedLocationX >= location.First()))
                {
                    // Start station spacing
                    index = 0;
                    proposedStationSpacing = location.First() - proposedLocationX; // spacing between the new station and first station with data
                    // The second to first station can be the NaN so instead we will calc the spacing if it is available otherwise we will use the currrent location spacing
                    if (location.Count() > 1)
                    {
                        currentLocationSpacing = location[1] - location[0];
                    } 
                    else
                    {
                        currentLocationSpacing = proposedStationSpacing;
                    }
                    
                    canCompute = true;
                }
                else
                {
                    // Inserting station between other stations
                    canCompute = true;
                    // Acts as a sentinel larger than any expected distance, so the first station
                    // always replaces it.
                    var min = 9.999999e+006; // High starting point
                    for (var j = 0; j < location.Count(); j++)
                    {
                        // Find the lowest delta (i.e. the gap to insert the station)
                        if (Math.Abs(proposedLocationX - location[j]) < min)
                        {
                            min = Math.Abs(proposedLocationX - location[j]);
                            // This is the entry before the nearest station. It becomes -1 when the
                            // nearest station is the first one, and the spacing below then falls
                            // back to the first gap.
                            index = j - 1; // Proposed position in array. 
                        }
                    }
                    // determine the spacing from the new station
                    if (index > 0)
                    {
                        //Calculate the spacing for a new station that is neither the new first or new last station,
                        // i.e. a station that is being inserted in the middle of other valid stations
                        proposedStationSpacing = location[index] - location[index - 1];
                    } 
                    else if (location.Count() > 1)
                    {
                        // new station is position 1 and other stations exist
                        proposedStationSpacing = location[1] - location[0];
                    }
                }
                if (canCompute)
                {
                    // compute the spacing between the current station and the next station
                    var currentStationSpacing = proposedStationSpacing;
                    // When there is no next station, or the index is negative, the fallback
                    // spacing worked out for the end cases is used instead.
                    if (index + 1 <= location.Count() - 1 && index >= 0)
                    {
                        currentStationSpacing = (location[index + 1] - location[index]);
                    }
                    else
                    {
                        currentStationSpacing = currentLocationSpacing;
                    }
                    // compute the difference in current to proposed spacing
                    var percentChange = 0.0;
                    // Spacings under 0.001 would make the ratio blow up, so they give 0% and never
                    // warn.
                    if (Math.Abs(currentStationSpacing) > 0.001)
                    {
                        // For example, with a current spacing of 10 and a proposed spacing of 20,
                        // the change is 100%. That does not warn at the default threshold of 100,
                        // because the test is strictly greater than.
                        percentChange = Math.Round(100.0 * Math.Abs((proposedStationSpacing - currentStationSpacing) / (currentStationSpacing)), 5);
                    }
                    if (percentChange > smartQCUserSettings.PercentLocationChangeThreshold) // Check for percent change between proposed and current spacing
                    {
                        locationWarning |= QualityControlWarnings.StationSpacing;
                    }
                }
            }
            return locationWarning;
        }

        /// <summary>
        /// Flags a station placed beyond the far edge, or a new station dropped between existing
        /// ones, as out of order. Moving an existing station inside the range raises nothing here.
        /// </summary>
        private static QualityControlWarnings CheckStationInputLocationOrder(EdgeOrigin locationOrigin, EdgeOrigin transectOrigin,
                                                                            double[] location, double proposedLocationX, bool isNewStation)
        {
            QualityControlWarnings locationWarning = QualityControlWarnings.None;
            if (locationOrigin != EdgeOrigin.Undefined)
            {
                if (proposedLocationX >= location.Last()) // New Last station
                {
                    if (locationOrigin != transectOrigin)
                    {
                        if (proposedLocationX > location.First())
                        {
                            // Location is on wrong bank
                            locationWarning |= QualityControlWarnings.LocationOutsideEdge;
                            locationWarning |= QualityControlWarnings.StationOrder;
                        }
                        if (isNewStation && proposedLocationX <= location.First() && proposedLocationX >= location.Last())
                        {
                            locationWarning |= QualityControlWarnings.StationOrder;
                        }
                    }
                }
                else if (proposedLocationX <= location.First()) // New first station
                {
                    if (locationOrigin == transectOrigin)
                    {
                        if (proposedLocationX < location.Last())
                        {
                            // Location is on the wrong bank
                            locationWarning |= QualityControlWarnings.LocationOutsideEdge;
                            locationWarning |= QualityControlWarnings.StationOrder;
                        }
                        if (isNewStation && proposedLocationX >= location.First() && proposedLocationX <= location.Last())
                        {
                            locationWarning |= QualityControlWarnings.StationOrder;
                        }
                    }
                }
                else if (isNewStation)
                {
                    // New station floats between first and last station
                    locationWarning |= QualityControlWarnings.StationOrder;
                }
            }
            return locationWarning;
        }

        /// <summary>
        /// Works out the depth expected at the proposed location. It returns the end depth beyond
        /// either end, or linearly interpolates between the bracketing pair, and returns NaN when
        /// no pair can be found.
        /// </summary>
        private static double DetermineReferenceForEffectiveDepthCheck(EdgeOrigin locationOrigin, EdgeOrigin transectOrigin,
                                                                double[] location, double[] effectiveDepth, double proposedLocationX)
        {
            double proposedDepth;
            var isAnEndLocation = locationOrigin == transectOrigin;
            if ((isAnEndLocation && proposedLocationX >= location.Last()) ||
                (!isAnEndLocation && proposedLocationX <= location.Last())) // Last Station
            {
                //End station spacing
                proposedDepth = effectiveDepth.Last();
            }
            else if ((isAnEndLocation && proposedLocationX <= location.First()) ||
                (!isAnEndLocation && proposedLocationX >= location.First())) // First Station
            {
                // Start station spacing
                proposedDepth = effectiveDepth.First();
            }
            else
            {
                // Insert between two existing stations
                int index;
                if (!isAnEndLocation)
                {
                    // Counting the locations on the near side of the proposed point gives the
                    // index of the lower bracketing station. This relies on the locations being
                    // sorted in the direction the origins imply.
                    index = location.Count(item => item >= proposedLocationX) - 1;
                }
                else
                {
                    index = location.Count(item => item <= proposedLocationX) - 1;
                }
                if (effectiveDepth.Length < 2 || index < 0 || index >= effectiveDepth.Length - 1 || index >= location.Length - 1)
                {
                    proposedDepth = double.NaN;
                }
                else
                {
                    double m;
                    // Stations at almost the same location would give a huge slope, so the depth
                    // there is held flat.
                    if (Math.Abs(location[index + 1] - location[index]) < 0.001)
                    {
                        m = 0.0;
                    }
                    else
                    {
                        m = (effectiveDepth[index + 1] - effectiveDepth[index]) / (location[index + 1] - location[index]);
                    }
                    
                    // For example, depths of 1.0 at location 0 and 2.0 at location 10 give 1.5 at
                    // location 5.
                    proposedDepth = effectiveDepth[index] + m * (proposedLocationX - location[index]);
                }
            }
            return proposedDepth;
        }
    }
}
