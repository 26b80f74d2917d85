using System;
using System.Collections.Generic;
using System.Linq;
using TalteVan.Framework.Configuration;
using TalteVan.Framework.Data;
using TalteVan.Globals;

namespace TalteVan.Framework.FlowCalculations {
    /// <summary>
    /// This class contains the section discharge computed given stations and using the
    /// set discharge equation.
    /// </summary>
    public class Section {
        public const int MinStationsNeededForPartialDischarge = 2;

        /// <summary>
        /// Id and location of XX-axis stations.
        /// </summary>
        public InputPerStation InputPerStation;

        /// <summary>
        /// Discharge, area, averageVelocity, width per station
        /// </summary>
        public Panel[] Panels;

        /// <summary>
        /// Compute the Section
        /// </summary>
        /// <param name="configuration">Data Collection configuration.</param>
        /// <param name="stations">Stations.</param>
        public Section(DataCollectionConfiguration configuration, IList<Station> stations) {
            // Fills in missing vertical velocities before anything else, so the origin checks and
            // the discharge equations below see the merged values.
            UpdateEachStation(configuration, stations);
            TransectOrigin = GetTransectOrigin(stations);
            LocationOrigin = GetLocationOrigin(stations, TransectOrigin);
            InitializeOutput(stations.Count);
            // With either origin Undefined, discharge and uncertainty are skipped: Discharge stays
            // NaN and every panel keeps the default values set by InitializeOutput.
            if (TransectOrigin != EdgeOrigin.Undefined && LocationOrigin != EdgeOrigin.Undefined) {
                ComputeDischarge(configuration.Discharge.DischargeEquation, stations);
                // Uncertainty runs after ComputeDischarge because it reads the Panels filled
                // there, and after AverageVelocity, whose X sets the IVE velocity floor.
                AverageVelocity = AreaWeightedAverageVelocity(stations);
                ComputeUncertainty(configuration.Discharge.DischargeEquation, configuration.Discharge.DischargeUncertainty, stations);
            }

            Temperature = AverageTemperature(stations);
            // Must follow the discharge step because it divides Discharge by the summed panel
            // Area.
            AverageVelocity = AreaWeightedAverageVelocity(stations);
        }

        /// <summary>
        /// Cross sectional area of section
        /// </summary>
        public double Area {
            get {
                var result = 0.0;
                foreach (var panel in Panels) {
                    result += panel.Area;
                }
                return result;
            }
        }

        /// <summary>
        /// Section average velocity. (DepthAveraged, RadialX, RadialY)
        /// </summary>
        public XyzData AverageVelocity { get; private set; }

        /// <summary>
        /// Computed section discharge.
        /// </summary>
        public double Discharge { get; private set; }

        /// <summary>
        /// Location origin as determined by first & second stationCalculations locations
        /// </summary>
        public EdgeOrigin LocationOrigin { get; private set; }

        /// <summary>
        /// Transect origin.  This shows if the station locations are
        /// in the range near the LeftBank or RightBank
        /// </summary>
        public EdgeOrigin TransectOrigin { get; private set; }

        /// <summary>
        /// Section data uncertainty estimated using IVE method.
        /// UncertaintyIve == null if uncertainty not enabled
        /// </summary>
        public UncertaintyMethodBase UncertaintyIve { get; private set; }

        /// <summary>
        /// Section data uncertainty estimated using ISO method.
        /// UncertaintyIso == null if uncertainty not enabled
        /// </summary>
        public UncertaintyMethodBase UncertaintyIso { get; private set; }

        /// <summary>
        /// Average of all station temperatures.  If no temperatures
        /// are available then double.Nan is returned.
        /// </summary>
        public double Temperature { get; private set; }

        /// <summary>
        /// Sum of widths
        /// </summary>
        public double Width
        {
            get
            {
                var result = 0.0;
                foreach (var panel in Panels)
                {
                    result += panel.Width;
                }
                // Width is the sum of panel widths, checked against the span between the first and
                // last station locations. A sum larger than that span (beyond the tolerance of
                // BasicallyEquals) becomes NaN. For example, panels of 2 + 3 + 4 = 9 across
                // locations 0 to 8 give NaN.
                var dResult = Math.Abs(InputPerStation.Location.Last() - InputPerStation.Location.First());
                if (!Extensions.BasicallyEquals(result, dResult) && result > dResult)
                {
                    result = double.NaN;
                }
                return result;
            }
        }

        /// <summary>
        /// Figures out the location origin.
        /// </summary>
        /// <param name="stations">Stations.</param>
        /// <returns>Origin of the stations.</returns>
        public static EdgeOrigin GetLocationOrigin(IList<Station> stations) {
            var transectOrigin = GetTransectOrigin(stations);
            return GetLocationOrigin(stations, transectOrigin);
        }

        /// <summary>
        /// Figures out the location origin.
        /// </summary>
        /// <param name="stations">The stations.</param>
        /// <param name="transectOrigin">The transect origin.</param>
        /// <returns>Origin of the stations.</returns>
        public static EdgeOrigin GetLocationOrigin(IList<Station> stations, EdgeOrigin transectOrigin) {
            var result = EdgeOrigin.Undefined;
            // An Undefined result is returned unless the first station is a bank and its type gave
            // a transect origin. First() throws on an empty list.
            if (!stations.First().StationType.IsBank() || transectOrigin == EdgeOrigin.Undefined) {
                return result;
            }
            // Need the first two distinct stations, not two stations at the
            // same location.
            var firstTenDistinctStations = new List<Station>();
            firstTenDistinctStations.Add(stations[0]);
            // The loop stops once MinStationsNeededForPartialDischarge (2) distinct locations are
            // collected. Stations sharing the first station's location are skipped, so repeated
            // edge readings do not count.
            for (var i = 1; i < stations.Count && firstTenDistinctStations.Count < MinStationsNeededForPartialDischarge; i++) {
                if (!GlobalUtilities.DoublesAreEqual(stations[i].Location, stations[0].Location)) {
                    firstTenDistinctStations.Add(stations[i]);
                }
            }
            if (firstTenDistinctStations.Count >= MinStationsNeededForPartialDischarge) {
                // Locations that increase away from the starting bank keep the transect origin.
                // Locations that decrease flip it to the other bank. With only one distinct
                // location the result stays Undefined.
                if (firstTenDistinctStations[1].Location > firstTenDistinctStations[0].Location) {
                    result = transectOrigin;
                }
                else {
                    result = (transectOrigin == EdgeOrigin.LeftBank) ? EdgeOrigin.RightBank : EdgeOrigin.LeftBank;
                }
            }

            return result;
        }

        /// <summary>
        /// Figures out the transect origin by looking at the location of the first station.
        /// </summary>
        /// <param name="stations">Stations.</param>
        /// <returns>Origin of the stations.</returns>
        public static EdgeOrigin GetTransectOrigin(IList<Station> stations) {
            var result = EdgeOrigin.Undefined;
            // Only the first station decides this: a LeftBank or RightBank type maps to the
            // matching origin, and any other type gives Undefined.
            if (stations.First().StationType == StationType.LeftBank) {
                result = EdgeOrigin.LeftBank;
            }
            else if (stations.First().StationType == StationType.RightBank) {
                result = EdgeOrigin.RightBank;
            }

            return result;
        }

        /// <summary>
        /// Helper method for stations that are Depth only.
        /// </summary>
        /// <param name="stations">Stations.</param>
        /// <returns>Whether stations has a depth only station.</returns>
        public static bool HasDepthOnlyStations(IList<Station> stations) {
            var result = stations.Where(s => s.VelocityMethod == VelocityMethod.DepthOnly).Any();
            return result;
        }

        /// <summary>
        /// Computes the section average velocity. Radial averaged velocity is
        /// averaged using section=1/Area sum(panel.Area*panel.Velocity) where
        /// section.X = section.Discharge/section.Area.  Y and Z are similar
        /// averaging.
        /// </summary>
        /// <param name="stations">Stations.</param>
        /// <returns>Average velocity.</returns>
        private XyzData AreaWeightedAverageVelocity(IList<Station> stations) {
            double v1 = 0.0;
            double v2 = 0.0;
            for (var i = 0; i < stations.Count; i++) {
                // Assumes Panels holds one entry per station. For X, the discharge itself stands
                // in for the area-weighted sum.
                v1 += Panels[i].Area * Panels[i].Velocity.Y;
                v2 += Panels[i].Area * Panels[i].Velocity.Z;
            }
            // A zero total area gives a zero vector instead of dividing by zero.
            var result = GlobalUtilities.DoublesAreEqual(Area, 0)
                ? new XyzData(0, 0, 0)
                : new XyzData(Discharge / Area, v1 / Area, v2 / Area);
            return result;
        }

        /// <summary>
        /// Computes average temperature.
        /// </summary>
        /// <param name="stations">Station information.</param>
        /// <returns>Average temperature.  If none of the temperatures are
        /// valid, return double.Nan.</returns>
        private double AverageTemperature(IList<Station> stations) {
            var temperature = 0.0;
            var valid = 0;
            foreach (var station in stations) {
                // NaN temperatures are left out of both the sum and the count. For example, 10,
                // NaN and 12 average to 11.
                if (!double.IsNaN(station.Calculations.Temperature)) {
                    temperature += station.Calculations.Temperature;
                    valid++;
                }
            }

            if (valid <= 0) {
                return double.NaN;
            }

            return temperature / valid;
        }

        /// <summary>
        /// Computes the discharge per station.
        /// </summary>
        /// <param name="dischargeEquation">Type of discharge computation required.</param>
        /// <param name="stations">Stations.</param>
        private void ComputeDischarge(DischargeEquation dischargeEquation, IList<Station> stations) {
            var equation = SetupDischargeEquation(dischargeEquation, stations);
            // An equation not handled in SetupDischargeEquation returns null, which leaves
            // Discharge as NaN.
            if (equation == null) return;
            Discharge = 0;
            for (var i = 0; i < stations.Count; i++) {
                InputPerStation.Location[i] = stations[i].Location;
                InputPerStation.Id[i] = stations[i].Id;
                // With fewer than two stations the panels keep their defaults, but their discharge
                // is still summed.
                if (stations.Count >= MinStationsNeededForPartialDischarge) {
                    if (stations[i].StationType.IsBankOrIsland()) {
                        // Banks and islands use the edge formula. Every other station uses the
                        // interior formula.
                        Panels[i] = equation.ComputeEdgeDischarge(stations, i);
                    }
                    else {
                        Panels[i] = equation.ComputeNonEdgeDischarge(stations, i);
                    }
                }

                Discharge += Panels[i].Discharge;
            }
        }

        /// <summary>
        /// Computes the discharge uncertainty.
        /// </summary>
        /// <param name="dischargeEquation">Discharge equation.</param>
        /// <param name="uncertaintyMethod">the discharge uncertainty method.</param>
        /// <param name="stations">Stations.</param>
        private void ComputeUncertainty(DischargeEquation dischargeEquation, DischargeUncertainty uncertaintyMethod,
                                        IList<Station> stations) {
            switch (uncertaintyMethod) {
                // Either the Iso or the Ive setting builds both estimates. With any other setting
                // both stay null.
                case DischargeUncertainty.Iso:
                case DischargeUncertainty.Ive:
                    UncertaintyIve = new UncertaintyMethodIve(dischargeEquation, DischargeUncertainty.Ive, stations, Panels, AverageVelocity.X);
                    UncertaintyIso = new UncertaintyMethodIso(DischargeUncertainty.Iso, stations, Panels);
                    break;
            } // ignore Uncertainty Equation None for Station Features
        }

        /// <summary>
        /// Called by constructor to initalize output structures
        /// </summary>
        /// <param name="numStations">number of stations in the computations</param>
        private void InitializeOutput(int numStations) {
            InputPerStation = new InputPerStation();
            InputPerStation.Id = new Guid[numStations];
            InputPerStation.Location = new double[numStations];
            // Every panel is pre-filled, so later sums never meet a null entry, even when
            // discharge is skipped.
            Panels = new Panel[numStations];
            for (var i = 0; i < numStations; i++) {
                InputPerStation.Location[i] = double.NaN;
                Panels[i] = new Panel();
            }
            Discharge = double.NaN;
        }

        /// <summary>
        /// Setups the discharge equation based on type and data
        /// </summary>
        /// <param name="dischargeEquation">Type of discharge computation.</param>
        /// <param name="stations">Stations.</param>
        /// <returns>Discharge equation object to use.</returns>
        private DischargeEquationBase SetupDischargeEquation(DischargeEquation dischargeEquation, IList<Station> stations) {
            DischargeEquationBase result = null;
            // Tells the equation whether the locations increase away from the starting bank.
            var same = TransectOrigin == LocationOrigin;

            switch (dischargeEquation) {
                case DischargeEquation.MidSection:
                    result = new DischargeEquationMidSection(dischargeEquation, same);
                    break;

                case DischargeEquation.MeanSection:
                    result = new DischargeEquationMeanSection(dischargeEquation, same);
                    break;

                case DischargeEquation.Japanese:
                    // The Japanese equation with depth-only stations uses a different class from
                    // the one used when all stations have velocities.
                    if (HasDepthOnlyStations(stations)) {
                        result = new DischargeEquationJapanese(dischargeEquation, same);
                    }
                    else {
                        result = new DischargeEquationJapaneseNarrow(dischargeEquation, same);
                    }
                    break;
            }

            return result;
        }

        #region Merge Station Methods

        /// <summary>
        /// Sets the mean velocity in vertical by applying missing data for a Station.
        /// </summary>
        /// <param name="dataCollectionConfiguration">Data Collection configuration.</param>
        /// <param name="stations">Stations.</param>
        private static void UpdateEachStation(
            DataCollectionConfiguration dataCollectionConfiguration,
            IList<Station> stations) {
            for (var i = 0; i < stations.Count; i++) {
                var station = stations[i];
                ComputeStation.ComputeStationAll(dataCollectionConfiguration, station);
            }

            for (var i = 0; i < stations.Count; i++) {
                // Runs as a second pass so every station's own velocity is already computed before
                // neighbours are borrowed. Stations filled in this pass are still None, so they
                // are never used as neighbours themselves.
                if ((stations[i].VelocityMethod == VelocityMethod.None) && // velocities were not collected
                    (!stations[i].StationType.IsBankOrIsland()) && // and not an island or bank
                    (stations[i].VelocityMethod != VelocityMethod.Kreps)) {
                    /* which includes and empty mean velocity in vertical data */
                    stations[i].Calculations.MeanVelocityInVertical = UpdateStationVelocityNone(
                        dataCollectionConfiguration.Discharge.DischargeEquation,
                        stations,
                        i);
                }
            }
        }

        /// <summary>
        /// Helper for UpdateEachStation.
        /// </summary>
        /// <param name="dischargeEquation">Discharge equation.</param>
        /// <param name="stations">Station information.</param>
        /// <param name="i">Index of station with data.</param>
        /// <returns>Merged velocity data.</returns>
        private static XyzData UpdateStationVelocityNone(
            DischargeEquation dischargeEquation,
            IList<Station> stations,
            int i) {
            int before;
            int after;
            // With the Japanese equation and depth-only stations present, neighbours are taken two
            // stations away instead of one.
            if ((dischargeEquation == DischargeEquation.Japanese) && HasDepthOnlyStations(stations)) {
                before = i - 2;
                after = i + 2;
            }
            else {
                before = i - 1;
                after = i + 1;
            }
            // Index 0 and the last index are never used as neighbours. Those are normally the
            // banks.
            bool isBefore = (before > 0) && (stations[before].VelocityMethod != VelocityMethod.None);
            bool isAfter = (after < stations.Count - 1) && (stations[after].VelocityMethod != VelocityMethod.None);
            XyzData result;
            if (isBefore && isAfter != false) {
                // Interpolate between two neighbors.
                result = new XyzData((stations[before].Calculations.MeanVelocityInVertical.X +
                            stations[after].Calculations.MeanVelocityInVertical.X) / 2.0,
                    (stations[before].Calculations.MeanVelocityInVertical.Y +
                     stations[after].Calculations.MeanVelocityInVertical.Y) / 2.0,
                    (stations[before].Calculations.MeanVelocityInVertical.Z +
                     stations[after].Calculations.MeanVelocityInVertical.Z) / 2.0);
            }
            else if (isBefore) {
                // Use value from before
                result = new XyzData(stations[before].Calculations.MeanVelocityInVertical.X,
                    stations[before].Calculations.MeanVelocityInVertical.Y,
                    stations[before].Calculations.MeanVelocityInVertical.Z);
            }
            else if (isAfter) {
                // Use value from after
                result = new XyzData(stations[after].Calculations.MeanVelocityInVertical.X,
                    stations[after].Calculations.MeanVelocityInVertical.Y,
                    stations[after].Calculations.MeanVelocityInVertical.Z);
            }
            else {
                // With no usable neighbour on either side, the velocity is zero.
                result = new XyzData(0.0, 0.0, 0.0);
            }
            // The station's correction factor scales the borrowed velocity. A NaN factor means no
            // scaling. For example, neighbours at 0.4 and 0.6 with a factor of 0.9 give 0.45.
            result *= (double.IsNaN(stations[i].CorrectionFactor)) ? 1.0 : stations[i].CorrectionFactor;
            return result;
        }

        #endregion
    }
}
