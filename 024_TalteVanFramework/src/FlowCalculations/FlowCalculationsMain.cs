/*
 * Computes and validates flow results for a DataFile in either discharge or general collection
 * mode, writing per-station and file-level values into the Calculations objects. ComputeAll
 * dispatches on the collection mode. The discharge path validates in stages, builds a Section,
 * copies its panel results onto the stations and derives each station's share of total discharge.
 * The general path computes every station and then averages the first point measurement of each.
 * If validation fails, the file is flagged with ValidationFailed, and ValidatePointMeasurements
 * also flags failing measurements and stations as a side effect.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using TalteVan.Framework.Configuration;
using TalteVan.Framework.Data;
using TalteVan.Framework.Data.Calculations;
using TalteVan.Framework.QualityControl;

namespace TalteVan.Framework.FlowCalculations
{
    /// <summary>
    /// Holds only static members, so any state lives in the DataFile passed to each call.
    /// </summary>
    public class FlowCalculationsMain
    {
        /// <summary>
        /// A null file or configuration returns without touching anything. Every mode other than
        /// General goes to ComputeDischarge, which itself returns early unless the mode is
        /// Discharge, so any other mode computes nothing.
        /// </summary>
        public static void ComputeAll(DataFile dataFile)
        {
            if (dataFile == null || dataFile.Configuration == null) return;
            switch (dataFile.Configuration.DataCollectionMode)
            {
                case DataCollectionMode.General:
                    ComputeGeneral(dataFile);
                    break;
                default:
                    ComputeDischarge(dataFile);
                    break;
            }
        }

        // Compute section
        public static void ComputeDischarge(DataFile dataFile)
        {
            // This guard is repeated here because the method is public and can be called directly,
            // bypassing ComputeAll.
            if (dataFile.Configuration.DataCollectionMode != DataCollectionMode.Discharge) return;
            dataFile.Properties.CalculationsEngine = CalculationsEngine.FlowTracker2;
            // File-level values are cleared before validation, so a failed validation leaves them
            // cleared and carrying only the warning flag.
            dataFile.Calculations.ClearValues();
            if (ValidateDischargeInput(dataFile))
            {
                // Panels and InputPerStation are read by the same index as dataFile.Stations, so
                // the two loops below depend on the section keeping station order.
                var section = new Section(dataFile.Configuration, dataFile.Stations);
                // Loop over stations an compute station values
                for (int i = 0; i < section.InputPerStation.Id.Count(); i++)
                {
                    // A station whose id does not match the section input at the same index is
                    // skipped, and its Calculations keep whatever values they already held.
                    if (section.InputPerStation.Id[i] != dataFile.Stations[i].Id) continue;
                    var stationCalculations = dataFile.Stations[i].Calculations;
                    stationCalculations.MeanPanelVelocity = section.Panels[i].Velocity;
                    stationCalculations.Width = section.Panels[i].Width;
                    stationCalculations.Area = section.Panels[i].Area;
                    stationCalculations.Discharge = section.Panels[i].Discharge;
                }
                // The fraction denominator is the rated discharge only when the reference is Rated
                // and the rating is not NaN. For example, with a section discharge of 10 and a
                // rated discharge of 12, a panel of 2 gets 2/12 ≈ 0.167; with a Measured reference
                // it gets 2/10 = 0.2.
                var ratings = Ratings.ComputeRatings(dataFile.SupplementalData, dataFile.Stations);
                var denomDischarge = (dataFile.Configuration.Discharge.DischargeReference == DischargeReference.Rated)
                    ? (double.IsNaN(ratings.Discharge) ? section.Discharge : ratings.Discharge)
                    : section.Discharge;
                
                // A rated value within 1e-06 of zero would blow up the fractions, so the measured
                // section discharge replaces it.
                if (Math.Abs(denomDischarge) <= 1e-06) denomDischarge = section.Discharge; // Fall back if discharge is zero
                for (int i = 0; i < section.InputPerStation.Id.Count(); i++)
                {
                    if (section.InputPerStation.Id[i] != dataFile.Stations[i].Id) continue;
                    // Only stations that passed the id check in the first loop get a fraction.
                    dataFile.Stations[i].Calculations.FractionOfTotalDischarge = dataFile.Stations[i].Calculations.Discharge / denomDischarge;
                }
                dataFile.Calculations.Area = section.Area;
                dataFile.Calculations.Discharge = section.Discharge;
                dataFile.Calculations.Width = section.Width;
                dataFile.Calculations.Velocity = section.AverageVelocity;
                dataFile.Calculations.VelocityStandardError = ComputeDataFileVelocityStandardError(dataFile);
                // Mean depth is area divided by width; for example, an area of 6 over a width of 4
                // gives 1.5.
                dataFile.Calculations.Depth = section.Area / section.Width;
                dataFile.Calculations.Snr = SmartQCSnr.MeanSnrOfSection(dataFile);

                dataFile.Calculations.Temperature = section.Temperature;
                // The rating result is stored even when it is NaN, independently of whether the
                // denominator fell back to the section discharge.
                dataFile.Calculations.RatedDischarge = ratings.Discharge;
                dataFile.Calculations.GaugeHeight = ratings.GaugeHeight;

                // Uncertainty results are copied only when the section produced them; otherwise
                // the values cleared above remain.
                if (section.UncertaintyIve != null)
                {
                    section.UncertaintyIve.AssignResults(dataFile.Calculations.UncertaintyIve);
                }
                if (section.UncertaintyIso != null)
                {
                    section.UncertaintyIso.AssignResults(dataFile.Calculations.UncertaintyIso);
                }
            }
            else
            {
                // On failure, each station is still computed on its own, so per-station values
                // exist while the file-level totals stay cleared.
                dataFile.Calculations.Warnings |= QualityControlWarnings.ValidationFailed;
                foreach (var station in dataFile.Stations)
                {
                    ComputeStation.ComputeStationAll(dataFile.Configuration, station);
                }
            }
        }

        /// <summary>
        /// General mode has no section or panels; results are plain averages across stations.
        /// </summary>
        public static void ComputeGeneral(DataFile dataFile)
        {
            if (dataFile.Configuration.DataCollectionMode == DataCollectionMode.General)
            {
                dataFile.Properties.CalculationsEngine = CalculationsEngine.FlowTracker2;
                dataFile.Calculations.ClearValues();
                if (ValidateGeneralInput(dataFile))
                {
                    // Stations are computed before counting, so point measurement calculations are
                    // filled in before the averages below read them.
                    int totalMeasurements = 0;
                    foreach (var station in dataFile.Stations)
                    {
                        ComputeStation.ComputeStationAll(dataFile.Configuration, station);
                        totalMeasurements += station.PointMeasurements.Count;
                    }
                    // Validation only requires at least one station, so a file whose stations have
                    // no point measurements is flagged here instead.
                    if (totalMeasurements >= 1)
                    {
                        // Velocity : Only one point measurement per station, so there is no need averaging of point measurements here.
                        var avgVel = XyzData.UndefinedValue;
                        // Only the first point measurement of each station is read; stations
                        // with no point measurements are skipped.
                        var velocities = dataFile.Stations.Where(s => s.PointMeasurements.Count > 0).Select(s => s.PointMeasurements[0].Calculations.Velocity).Where(xyz => !xyz.IsUndefined).ToArray();
                        // Averaging is done per component over the defined entries only; for
                        // example, (1,0,0) and (3,2,0) give (2,1,0). If every entry is undefined,
                        // the result stays UndefinedValue.
                        if (velocities.Any())
                        {
                            avgVel = new XyzData(velocities.Average(v => v.X), velocities.Average(v => v.Y), velocities.Average(v => v.Z));
                        }

                        // VelocityStandardError
                        var avgST = XyzData.UndefinedValue;
                        // Standard errors are combined as a plain arithmetic mean per component,
                        // in the same way as the velocities.
                        var sterrs = dataFile.Stations.Where(s => s.PointMeasurements.Count > 0).Select(s => s.PointMeasurements[0].Calculations.VelocityStandardError).Where(xyz => !xyz.IsUndefined).ToArray();
                        if (sterrs.Any())
                        {
                            avgST = new XyzData(sterrs.Average(v => v.X), sterrs.Average(v => v.Y), sterrs.Average(v => v.Z));
                        }

                        dataFile.Calculations.Velocity = avgVel;
                        dataFile.Calculations.VelocityStandardError = avgST;

                        // Depth includes every station and temperature every station with point
                        // measurements, unlike velocity, which skips undefined values.
                        dataFile.Calculations.Depth = dataFile.Stations.Average(s => s.GetFinalDepth());

                        dataFile.Calculations.Snr = SmartQCSnr.MeanSnrOfSection(dataFile);

                        // totalMeasurements >= 1 guarantees at least one station with point
                        // measurements, so this Average never runs on an empty sequence.
                        dataFile.Calculations.Temperature = dataFile.Stations.Where(s => s.PointMeasurements.Count > 0).Average(s => s.PointMeasurements[0].SampleStatistics.Temperature.Average);
                    }
                    else
                    {
                        dataFile.Calculations.Warnings |= QualityControlWarnings.ValidationFailed;
                    }
                }
                else
                {
                    dataFile.Calculations.Warnings |= QualityControlWarnings.ValidationFailed;
                }
            }
        }

        /// <summary>
        /// Returns Undefined when there are no stations; otherwise the per-station statuses are
        /// reduced to one by FlowCalculationsUtil.
        /// </summary>
        public static BoundaryAvoidanceStatus WorstBoundaryAvoidanceStatus(DataFile dataFile)
        {
            BoundaryAvoidanceStatus boundaryAvoidance = BoundaryAvoidanceStatus.Undefined;
            if (dataFile.Stations.Any())
            {
                IEnumerable<BoundaryAvoidanceStatus> listBoundaryAvoidance = dataFile.Stations.Select(s => s.Calculations.BoundaryAvoidance);
                boundaryAvoidance = FlowCalculationsUtil.WorstBoundaryAvoidanceStatus(listBoundaryAvoidance);
            }
            return (boundaryAvoidance);
        }

        /// <summary>
        /// Each stage runs only if every earlier one passed, so later checks, such as the point
        /// measurement warnings, are skipped after the first failure.
        /// </summary>
        public static bool ValidateDischargeInput(DataFile dataFile)
        {
            // Discharge computations validation happens in two stages.
            // Stage 1 : Handled by Station.ValidateForDischargeCalculations. Compute station values like Area, Discharge, Velocity, Standard error, etc.
            // Stage 2 : Validation is done at Section (possible multi-section) level. The section property determines the equations required to compute the final discharge value.
            bool validated = true;
            if (validated && dataFile.Configuration.DataCollectionMode != DataCollectionMode.Discharge)
            {
                validated = false;
            }
            if (validated) // Validate if any one of the stations has velocity data
            {
                validated = ValidateStations(dataFile);
            }
            if (validated) // Validate Point Measurements
            {
                validated = ValidatePointMeasurements(dataFile);
            }
            if (validated) // ----------Up to this stage this equation respective and discharges are same----------
            {
                // The Japanese equation can accept depth-only stations under the wide-section
                // rules, while every other equation rejects any depth-only station outright.
                if (dataFile.Configuration.Discharge.DischargeEquation == DischargeEquation.Japanese)
                {
                    validated = ValidateDischargeInputJapaneseEquation(dataFile);
                }
                else
                {
                    validated = !Section.HasDepthOnlyStations(dataFile.Stations);
                }
            }
            return validated;
        }

        /// <summary>
        /// For discharge mode this runs the full validation, including the warning flags
        /// ValidatePointMeasurements sets on failing measurements and stations.
        /// </summary>
        public static bool ValidationWillPass(DataFile dataFile)
        {
            bool willPass = (dataFile.Configuration.DataCollectionMode == DataCollectionMode.Discharge) ? ValidateDischargeInput(dataFile) : ValidateGeneralInput(dataFile);
            return (willPass);
        }

        // DataFile level calculations
        private static XyzData ComputeDataFileVelocityStandardError(DataFile dataFile)
        {
            // Averages the station standard errors per component, skipping undefined ones; with
            // none defined, the result is UndefinedValue.
            var vel = XyzData.UndefinedValue;
            if (dataFile.Stations.Any())
            {
                var sterrs = dataFile.Stations.Select(s => s.Calculations.VelocityStandardError).Where(xyz => !xyz.IsUndefined).ToArray();
                if (sterrs.Any())
                {
                    vel = new XyzData(sterrs.Average(v => v.X), sterrs.Average(v => v.Y), sterrs.Average(v => v.Z));
                }
            }
            return vel;
        }

        /// <summary>
        /// Checks strict monotonic order in the sign of direction; the loop stops at the first
        /// failing step. For example, [0,2,5] passes with 1 and fails with -1. Lists of two or
        /// fewer items always pass, even [3,3].
        /// </summary>
        private static bool IsOrdered(List<double> data, double direction)
        {
            bool isXsecOrder = true;
            if (data.Count > 2) // data should be more than two to check ordering
            {
                for (int i = 1; (isXsecOrder && i < data.Count); i++)
                {
                    isXsecOrder = ((data[i] - data[i - 1]) * direction) > 0;
                }
            }
            return isXsecOrder;
        }


        /// <summary>
        /// Checks the bank and island-edge layout of the station list in order, stopping further
        /// checks once one rule fails; stations[0] is read directly, so the list must not be empty.
        /// </summary>
        public static bool ValidateDischargeInputBankAndIsland(DataFile dataFile)
        {
            bool validInput = true;
            var stations = dataFile.Stations;
            if (validInput)
            {
                // The first station must be a bank.
                if (!stations[0].StationType.IsBank()) validInput = false;
            }
            if (validInput)
            {
                // No interior station may be a bank; the last station is not checked here, so it
                // may or may not be a bank.
                for (int i = 1; i < stations.Count - 1; i++)
                {
                    if (stations[i].StationType.IsBank())
                    {
                        validInput = false;
                        break;
                    }
                }
            }
            if (validInput)
            {
                // The list variable is reused for right banks; at most one left bank and one right
                // bank are allowed.
                List<Station> leftBanks = stations.Where(s => (s.StationType == StationType.LeftBank)).ToList();
                if (leftBanks.Count > 1)
                {
                    validInput = false;
                }
                leftBanks = stations.Where(s => (s.StationType == StationType.RightBank)).ToList();
                if (leftBanks.Count > 1)
                {
                    validInput = false;
                }
            }
            if (validInput)
            {
                int islandEdgeCount = stations.Count(s => s.StationType == StationType.IslandEdge);
                // An odd number of island edges is accepted only when the last station is an
                // island edge, leaving it unpaired at the end.
                if (islandEdgeCount % 2 != 0)
                {
                    if (stations.Last().StationType != StationType.IslandEdge) validInput = false;
                }
            }
            if (validInput)
            {
                // More than two bank or island stations in a row fail; for example, bank, island
                // edge, island edge fails at the third.
                int stationsInRowCounter = 0;
                foreach (Station station in stations)
                {
                    if (station.StationType.IsBankOrIsland())
                    {
                        stationsInRowCounter++;
                        if (stationsInRowCounter > 2)
                        {
                            validInput = false;
                            break;
                        }
                    }
                    else
                    {
                        stationsInRowCounter = 0;
                    }
                }
            }
            if (validInput && stations.Count() >= 2)
            {
                // A bank at either end may not sit directly next to another bank or island
                // station.
                if (stations.First().StationType.IsBank() && stations[1].StationType.IsBankOrIsland()) validInput = false;
                if (stations.Last().StationType.IsBank() && stations[stations.Count() - 2].StationType.IsBankOrIsland()) validInput = false;
            }
            if (validInput)
            {
                // Island edges must come in adjacent pairs, and each pair is consumed two at a
                // time. For example, [Bank, Island, Island, X, Bank] jumps from index 1 to 3. The
                // final station is never taken as a pair start, which matches the odd-count
                // allowance above.
                int i = 0;
                while (validInput && (i < stations.Count - 1))
                {
                    if (stations[i].StationType == StationType.IslandEdge)
                    {
                        if (stations[i + 1].StationType == StationType.IslandEdge) i = i + 2;
                        else validInput = false;
                    }
                    else i++;
                }
            }

            return validInput;
        }

        // Input validation
        private static bool ValidateDischargeInputJapaneseEquation(DataFile dataFile)
        {
            // Fewer than two stations, or no depth-only stations, pass without running the state
            // machine.
            bool validInput = true;
            var stations = dataFile.Stations;

            if (stations.Count() >= 2)
            {
                if (Section.HasDepthOnlyStations(stations))
                {
                    validInput = ValidateDischargeInputJapaneseWide(stations);
                }
            }
            return validInput;
        }

        private static bool ValidateDischargeInputJapaneseWide(List<Station> stations)
        {
            // The state machine walks the stations in order and reports through
            // CanComputeDischarge whether discharge can be computed.
            JapaneseWideSectionVerificationFiniteStateMachine japaneseWideStateMachine = new JapaneseWideSectionVerificationFiniteStateMachine();
            japaneseWideStateMachine.Run(stations);
            return (japaneseWideStateMachine.CanComputeDischarge);
        }

        private static bool ValidateGeneralInput(DataFile dataFile)
        {
            // General input needs only the General mode and at least one station.
            bool validInput = true;
            if (validInput && dataFile.Configuration.DataCollectionMode != DataCollectionMode.General)
            {
                validInput = false;
            }
            if (validInput && !dataFile.Stations.Any()) // validate if any station has valid input data
            {
                validInput = false;
            }
            return validInput;
        }

        private static bool ValidatePointMeasurements(DataFile dataFile)
        {
            bool validInput = true;
            foreach (var station in dataFile.Stations)
            {
                foreach (var pm in station.PointMeasurements)
                {
                    // A measurement fails when its despiked X series has no samples or a NaN
                    // average. The loops keep going, so every failing measurement and its station
                    // are flagged, not just the first.
                    if ((pm.SampleStatistics.DespikedVelocity.X.Count == 0) || double.IsNaN(pm.SampleStatistics.DespikedVelocity.X.Average))
                    {
                        pm.Calculations.Warnings |= QualityControlWarnings.ValidationFailed;
                        station.Calculations.Warnings |= QualityControlWarnings.ValidationFailed;
                        validInput = false;
                    }
                }
            }
            return (validInput);
        }

        private static bool ValidateStations(DataFile dataFile)
        {
            bool validInput = true;
            if (validInput && !dataFile.Stations.Any()) // validate if any station is present
            {
                validInput = false;
            }
            if (validInput)
            {
                validInput = ValidateVelocityDataExists(dataFile.Stations);
            }
            if (validInput)
            {
                validInput = ValidateDischargeInputBankAndIsland(dataFile);
            }
            if (validInput)
            {// Cross section should be increasing or decreasing
                // Station locations must be strictly increasing or strictly decreasing across the
                // section.
                List<double> xsectionList = dataFile.Stations.Select(s => s.Location).ToList();
                bool isXsecOrder = IsOrdered(xsectionList, -1) || IsOrdered(xsectionList, 1);
                if (!isXsecOrder)
                {
                    validInput = false;
                }
            }
            return validInput;
        }

        private static bool ValidateVelocityDataExists(List<Station> stations)
        {

            bool validInput = false;
            foreach (Station station in stations)
            {
                // At least one station must use a velocity method other than DepthOnly or
                // ManualEntry; once such a station is found, the flag stays true.
                if (!validInput && station.VelocityMethod != VelocityMethod.DepthOnly && station.VelocityMethod != VelocityMethod.ManualEntry)
                {
                    validInput = true;
                }
            }
            return validInput;
        }
    }
}
