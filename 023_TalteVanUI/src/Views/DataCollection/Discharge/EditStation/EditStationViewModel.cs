/*
 * Backs the screen that creates or edits one discharge station: it loads a Station into string
 * fields formatted for display, lets the user edit them, and writes parsed values back only after
 * ValidateInput passes every check. Open water and ice keep separate velocity-method slots, and
 * GetCurrentVelocityMethod picks the one that matches the station type. Edits to depth, depth 2,
 * bottom of ice or bottom of slush, or to the station type, re-run SetDefaultVelocityMethod. Edits
 * to the velocity method or station type re-run SetDefaultCorrectionFactor, so the defaults follow
 * the inputs. The data file's configuration, read through AppContext, sets the discharge equation,
 * the depth threshold and which velocity methods are offered.
 */
using System;
using System.Linq;
using System.Collections.Generic;
using TalteVan.Framework.Data;
using TalteVan.Framework.Configuration;
using TalteVan.UI.Core;
using TalteVan.UI.Validation;
using TalteVan.Localization;
using static TalteVan.Units.Measurements;

namespace TalteVan.UI.Views.DataCollection.Discharge.EditStation
{
    /// <summary>
    /// Gps and AdjustGpsListener come from ViewModelWithGpsTaggingBase; the station's Gps is copied
    /// in on construction and written back on save.
    /// </summary>
    public class EditStationViewModel : ViewModelWithGpsTaggingBase
    {
        /// <summary>
        /// The station is edited in place; ValidateInput writes to it only when saveIfValid is true
        /// and every check has passed.
        /// </summary>
        private readonly Station _station;
        /// <summary>
        /// Locations of every other station in the data file, captured once at construction;
        /// stations added later are not seen by the duplicate-location check.
        /// </summary>
        private readonly double[] _unavailableLocations;

        /// <summary>
        /// Inputs are held as display-formatted strings and parsed only when validating; the ice
        /// fields and manual velocity stay null unless the loaded station uses them.
        /// </summary>
        private string _location;
        private string _depth;
        private string _depth2;
        private StationType _stationType;
        private string _iceThickness;
        private string _waterSurfaceToBottomOfIce;
        private string _waterSurfaceToBottomOfSlush;
        /// <summary>
        /// Two slots, so switching the station type back and forth keeps the method chosen for each
        /// type; only the slot matching _stationType is saved.
        /// </summary>
        private VelocityMethod _openWaterVelocityMethod;
        private VelocityMethod _iceVelocityMethod;
        private string _manualVelocity;
        private string _correctionFactor;
        private string _comment;

        public EditStationViewModel(Station station, bool isNewStation)
        {
            // True when a station with the same Id is already in the data file, i.e. editing
            // rather than adding; it also decides below whether the GPS listener is adjusted.
            StationPresentInDataFile = AppContext.DataCollectionModel.DataFile.Stations.Any(st => st.Id == station.Id);
            _station = station;
            // This station's own Id is excluded, so saving it again at its current location is not
            // reported as a duplicate.
            _unavailableLocations = AppContext.DataCollectionModel.DataFile.Stations.Where(s => s.Id != _station.Id).Select(s => s.Location).ToArray();
            
            // Set velocity method to Depth for SW, or None for normal.
            VelocityMethod velocityMethodDefault = AppContext.DataCollectionModel.DataFile.Configuration.Discharge.DischargeEquation == DischargeEquation.ShenNorthwestern ? VelocityMethod.DepthOnly : VelocityMethod.None;
            // Both slots start from the equation default and are overwritten below by the stored
            // method when the station type matches.
            _openWaterVelocityMethod = velocityMethodDefault;
            _iceVelocityMethod = velocityMethodDefault;

            // Backing fields are assigned directly instead of through the properties, so no setter
            // side effects (default velocity method, default correction factor) run while loading.
            _location = EditStationValidation.LocationValidation.ConvertToDisplayUnitAndFormat(_station.Location);
            _depth = EditStationValidation.DepthValidation.ConvertToDisplayUnitAndFormat(_station.Depth);
            _depth2 = EditStationValidation.Depth2Validation.ConvertToDisplayUnitAndFormat(_station.Depth2);
            _stationType = _station.StationType;

            // Ice values are loaded only for ice stations; for other types they remain null.
            if (_station.StationType == StationType.Ice)
            {
                _iceThickness = EditStationValidation.IceThicknessValidation.ConvertToDisplayUnitAndFormat(_station.IceThickness);
                _waterSurfaceToBottomOfIce = EditStationValidation.WaterSurfaceToBottomOfIceValidation.ConvertToDisplayUnitAndFormat(_station.WaterSurfaceToBottomOfIce);
                _waterSurfaceToBottomOfSlush = EditStationValidation.WaterSurfaceToBottomOfSlushValidation.ConvertToDisplayUnitAndFormat(_station.WaterSurfaceToBottomOfSlush);
            }

            // Example: an open water station loaded under Shen-Northwestern gets its saved method
            // in the open water slot, and the ice slot keeps DepthOnly.
            if (_station.StationType == StationType.OpenWater)
                _openWaterVelocityMethod = _station.VelocityMethod;
            else if (_station.StationType == StationType.Ice)
                _iceVelocityMethod = _station.VelocityMethod;

            // Manual velocity is shown only when it is the saved method.
            if (_station.VelocityMethod == VelocityMethod.ManualEntry)
                _manualVelocity = EditStationValidation.ManualVelocityValidation.ConvertToDisplayUnitAndFormat(_station.ManualVelocity);

            _correctionFactor = EditStationValidation.CorrectionFactorValidation.ConvertToDisplayUnitAndFormat(_station.CorrectionFactor);
            _comment = _station.Comment;
            Gps = _station.Gps;

            // Only new stations get a depth-based default, so existing stations keep their saved
            // method; it runs last because it reads _depth, _depth2 and the ice values set above.
            if (isNewStation)
                SetDefaultVelocityMethod();

            // The base-class GPS listener is adjusted only for stations not yet in the data file.
            if (!StationPresentInDataFile)
                AdjustGpsListener();
        }

        public bool StationPresentInDataFile { get; private set; }

        public string Location
        {
            get { return _location; }
            set { SetProperty(ref _location, value); }
        }

        public string Depth
        {
            get { return _depth; }
            // When SetProperty returns true the default velocity method is recomputed from the new
            // depth, which can replace a method the user picked earlier.
            set { if (SetProperty(ref _depth, value)) SetDefaultVelocityMethod(); }
        }

        public string Depth2
        {
            get { return _depth2; }
            set { if (SetProperty(ref _depth2, value)) SetDefaultVelocityMethod(); }
        }

        public StationType StationType
        {
            get { return _stationType; }
            set
            {
                // The early return keeps re-selecting the same type from resetting the user's
                // velocity method and correction factor.
                if (_stationType == value)
                    return;

                SetProperty(ref _stationType, value);
                // The velocity method is defaulted first, so SetDefaultCorrectionFactor reads the
                // new method. The explicit call is still needed because the method setters refresh
                // the factor only on a real change, while the factor also depends on the type.
                SetDefaultVelocityMethod();
                SetDefaultCorrectionFactor();
            }
        }

        public string IceThickness
        {
            get { return _iceThickness; }
            set { SetProperty(ref _iceThickness, value); }
        }

        public string WaterSurfaceToBottomOfIce
        {
            get { return _waterSurfaceToBottomOfIce; }
            // Bottom of ice feeds the under-ice depth in SetDefaultVelocityMethod when no slush
            // value is given.
            set { if (SetProperty(ref _waterSurfaceToBottomOfIce, value)) SetDefaultVelocityMethod(); }
        }

        public string WaterSurfaceToBottomOfSlush
        {
            get { return _waterSurfaceToBottomOfSlush; }
            set { if (SetProperty(ref _waterSurfaceToBottomOfSlush, value)) SetDefaultVelocityMethod(); }
        }

        public VelocityMethod OpenWaterVelocityMethod
        {
            get { return _openWaterVelocityMethod; }
            set
            {
                // With this equality check, SetDefaultVelocityMethod assigning the same method
                // does not reset a correction factor the user typed.
                if (_openWaterVelocityMethod == value)
                    return;

                SetProperty(ref _openWaterVelocityMethod, value);
                SetDefaultCorrectionFactor();
            }
        }

        public VelocityMethod IceVelocityMethod
        {
            get { return _iceVelocityMethod; }
            set
            {
                if (_iceVelocityMethod == value)
                    return;

                SetProperty(ref _iceVelocityMethod, value);
                SetDefaultCorrectionFactor();
            }
        }

        public string ManualVelocity
        {
            get { return _manualVelocity; }
            set { SetProperty(ref _manualVelocity, value); }
        }

        public string CorrectionFactor
        {
            get { return _correctionFactor; }
            set { SetProperty(ref _correctionFactor, value); }
        }

        public string Comment
        {
            get { return _comment; }
            set { SetProperty(ref _comment, value); }
        }


        /********************************************************************************************/
        /// <summary>
        /// Gets the current velocity method depending on the station type.
        /// </summary>
        /********************************************************************************************/
        public VelocityMethod GetCurrentVelocityMethod()
        {
            // Return velocity method value corresponding to current station type.
            if (_stationType == StationType.OpenWater)
                return _openWaterVelocityMethod;

            // Bank, island and any other type fall through to None.
            if (_stationType == StationType.Ice)
                return _iceVelocityMethod;

            // Other're not relevant.
            return VelocityMethod.None;
        }


        /********************************************************************************************/
        /// <summary>
        /// Gets default velocity method based on depth, default discharge method, and preferred
        /// under ice method.
        /// </summary>
        /********************************************************************************************/
        private void SetDefaultVelocityMethod()
        {
            // Original depth must be valid.
            var depth1Result = EditStationValidation.Depth1Validation.Validate(_depth);
            // Nothing changes while depth is invalid, so a half-typed depth never switches the
            // method.
            if (!depth1Result.IsValid)
                return;

            // Second depth and avg depth may be invalid though (e.g. 0 depth on Bank or Island) - handle it later.
            var depth2 = EditStationValidation.Depth2Validation.Validate(_depth2);
            // Example: depth 1.0 and depth 2 1.4 give 1.2; a blank (NaN) or invalid depth 2 leaves
            // depth 1 alone.
            var avgDepthInMeters = depth2.IsValid && !double.IsNaN(depth2.Value) ? (depth1Result.Value + depth2.Value) / 2 : depth1Result.Value;

            // In Shen-Northwestern equation, all station types has "None" velocity method by default.
            var isShenNorthwesternMethod = AppContext.DataCollectionModel.DataFile.Configuration.Discharge.DischargeEquation == DischargeEquation.ShenNorthwestern &&
                                           AppContext.DataCollectionModel.DataFile.Stations.All(s => s.VelocityMethod.IsNoneOrDepthOnly());

            // The Shen-Northwestern short circuit needs every station in the data file to use None
            // or DepthOnly, so one station with another method enables depth-based defaults. Open
            // water is defaulted only when the 0.2/0.6/0.8 methods are enabled, and other station
            // types are left unchanged.
            if (_stationType == StationType.OpenWater && AppContext.DataCollectionModel.DataFile.Configuration.Discharge.VelocityMethods.TwoTenthsSixTenthsEightTenths)
            {
                // DepthOnly is kept: the assignment does nothing because the setter ignores equal
                // values, and the return skips the depth-based choice.
                if (isShenNorthwesternMethod && OpenWaterVelocityMethod == VelocityMethod.DepthOnly)
                {
                    OpenWaterVelocityMethod = VelocityMethod.DepthOnly;
                    return;
                }
                // Example: with SixTenthsMethodDepth 0.75, an average of 0.6 gives SixTenths,
                // while 0.9 or exactly 0.75 gives TwoTenthsEightTenths.
                OpenWaterVelocityMethod = avgDepthInMeters < AppContext.DataCollectionModel.DataFile.Configuration.Discharge.SixTenthsMethodDepth ?
                                              VelocityMethod.SixTenths :
                                              VelocityMethod.TwoTenthsEightTenths;
            }
            else if (_stationType == StationType.Ice)
            {
                // Short circuit for Shen-Northwestern equation - see above.
                if (isShenNorthwesternMethod && _iceVelocityMethod == VelocityMethod.DepthOnly)
                    return;

                // Unlike open water, the ice branch is not gated by the 0.2/0.6/0.8 configuration
                // flag; an invalid slush entry stops the default.
                var waterSurfaceToBottomOfSlushResult = EditStationValidation.WaterSurfaceToBottomOfSlushValidation.Validate(_waterSurfaceToBottomOfSlush);
                if (!waterSurfaceToBottomOfSlushResult.IsValid)
                    return;

                // If we don't have slush, use the bottom of ice value if either of that two is valid - appropriately adjust the average depth value.
                if (double.IsNaN(waterSurfaceToBottomOfSlushResult.Value))
                {
                    // Blank slush (NaN) falls back to the bottom-of-ice value, reusing the same
                    // variable.
                    waterSurfaceToBottomOfSlushResult = EditStationValidation.WaterSurfaceToBottomOfIceValidation.Validate(_waterSurfaceToBottomOfIce);
                    if (!waterSurfaceToBottomOfSlushResult.IsValid)
                        return;
                }
                // Subtracting gives the depth of water under the ice or slush, e.g. an average of
                // 1.2 with slush at 0.3 gives 0.9; when both values are blank nothing is
                // subtracted.
                if (!double.IsNaN(waterSurfaceToBottomOfSlushResult.Value))
                    avgDepthInMeters -= waterSurfaceToBottomOfSlushResult.Value;

                // Shallow water under ice uses the configured preferred under-ice method instead
                // of a fixed SixTenths.
                IceVelocityMethod = avgDepthInMeters < AppContext.DataCollectionModel.DataFile.Configuration.Discharge.SixTenthsMethodDepth ?
                                        AppContext.DataCollectionModel.DataFile.Configuration.Discharge.PreferredUnderIceMethod :
                                        VelocityMethod.TwoTenthsEightTenths;
            }
        }

        private void SetDefaultCorrectionFactor()
        {
            // Overwrites any correction factor the user typed with the helper's default for the
            // equation, station type and current method, formatted for display.
            CorrectionFactor = EditStationValidation.CorrectionFactorValidation.ConvertToDisplayUnitAndFormat(
                EditStationHelper.GetDefaultCorrectionFactor(AppContext.DataCollectionModel.DataFile.Configuration.Discharge.DischargeEquation, StationType, GetCurrentVelocityMethod()));
        }

        /********************************************************************************************/
        /// <summary>
        /// Returns list of available velocity methods for this view model based on view model values.
        /// </summary>
        /********************************************************************************************/
        public IList<VelocityMethod> GetAvailableVelocityMethods()
        {
            // Keeps the current method in the list even when configuration disables it, so an
            // existing station's method stays selectable.
            return GetAvailableVelocityMethods(true);
        }

        /********************************************************************************************/
        /// <summary>
        /// Returns list of available open water velocity methods for this view model based
        /// on view model values.
        /// </summary>
        /********************************************************************************************/
        public IList<VelocityMethod> GetAvailableVelocityMethods(bool includeCurrentValue)
        {
            var result = new List<VelocityMethod>();
            var configuration = AppContext.DataCollectionModel.DataFile.Configuration;
            // Check if velocity method is available - include any velocity methods by default, filter out open water specific.
            foreach (var method in StationType.GetVelocityMethods(
                !(AppContext.DataCollectionModel.DataFile.Configuration.Discharge.DischargeEquation == DischargeEquation.ShenNorthwestern),
                 AppContext.DataCollectionModel.DataFile.Configuration.Discharge.DischargeEquation == DischargeEquation.ShenNorthwestern))
            {
                // The arguments passed to GetVelocityMethods depend only on whether the equation
                // is Shen-Northwestern. Configuration filtering applies only to open water
                // stations; ice and other types get every method returned.
                var isOpenWaterStation = _stationType == StationType.OpenWater;
                // With includeCurrentValue the current method bypasses the filters. Example: with
                // Kreps disabled and Kreps current, it is kept when true and dropped when false.
                if (isOpenWaterStation && (!includeCurrentValue || method != GetCurrentVelocityMethod()))
                {
                    // Skip methods disabled in configuration - 0.2/0.6/0.8
                    if (!configuration.Discharge.VelocityMethods.TwoTenthsSixTenthsEightTenths && method.IsPt2Pt6Pt8())
                        continue;
                    // Skip methods disabled in configuration - Kreps
                    if (!configuration.Discharge.VelocityMethods.Kreps && method.IsKreps())
                        continue;
                    // Skip methods disabled in configuration - 5-point
                    if (!configuration.Discharge.VelocityMethods.FivePoint && method.IsFivePoint())
                        continue;
                    // Skip methods disabled in configuration - 6-point
                    if (!configuration.Discharge.VelocityMethods.SixPoint && method.IsSixPoint())
                        continue;
                    // Skip methods disabled in configuration - Vertical Velocity Curve (VVC)
                    if (!configuration.Discharge.VelocityMethods.VerticalVelocityCurve && method.IsVerticalVelocityCurve())
                        continue;
                }
                // Methods keep the order in which GetVelocityMethods yields them.
                result.Add(method);
            }
            return result;
        }

        /********************************************************************************************/
        /// <summary>
        /// Validates all inputs and if all are valid, saves values to station.
        /// </summary>
        /// <returns>Null if successful, or first validation result that failed.</returns>
        /********************************************************************************************/
        public IValidationResult ValidateInput(bool saveIfValid)
        {
            //-------------------------------------
            // Location
            var locationResult = EditStationValidation.LocationValidation.Validate(_location);
            // Checks run in a fixed order and stop at the first failure, so one error is reported
            // at a time.
            if (!locationResult.IsValid)
                return locationResult;

            // Exact double comparison against the other stations' locations.
            if (_unavailableLocations.Contains(locationResult.Value))
                return new ValidationResult<double>(EditStationValidation.LocationValidation, false, false, double.NaN, Lang.HH_DataCollection_EditStation_LocationAlreadyUsed);

            // The ordering check receives the station Id, the new location and the type; a false
            // result is reported against the location field.
            if (!DataFileHelper.VerifyDischargeStationsOrder(AppContext.DataCollectionModel.DataFile.Stations, _station.Id, locationResult.Value, StationType))
                return new ValidationResult<double>(EditStationValidation.LocationValidation, false, false, double.NaN, Lang.HH_DataCollection_EditStation_StationsOutsideEdges);

            //-------------------------------------
            // Depth
            var isShenNorthwesternEquation = AppContext.DataCollectionModel.DataFile.Configuration.Discharge.DischargeEquation == DischargeEquation.ShenNorthwestern;
            // Shen-Northwestern uses Depth1Validation, other equations use DepthValidation; the
            // one used becomes depthResult.Validation for the zero-depth error below.
            var depthResult = isShenNorthwesternEquation
                                  ? EditStationValidation.Depth1Validation.Validate(_depth)
                                  : EditStationValidation.DepthValidation.Validate(_depth);
            if (!depthResult.IsValid)
                return depthResult;

            // Zero depth is allowed only for bank or island stations.
            if (!_stationType.IsBankOrIsland() && depthResult.Value == 0)
                return new ValidationResult<double>(depthResult.Validation, false, false, double.NaN, Lang.HH_Validation_InvalidValue);

            //-------------------------------------
            // Depth 2
            var depth2Result = EditStationValidation.Depth2Validation.Validate(_depth2);
            if (!depth2Result.IsValid)
                return depth2Result;

            // Depth 2 is optional: a blank value passes, and zero is refused only for stations
            // that are not bank or island.
            if (!_stationType.IsBankOrIsland() && !depth2Result.IsEmpty && depth2Result.Value == 0)
                return new ValidationResult<double>(depth2Result.Validation, false, false, double.NaN, Lang.HH_Validation_InvalidValue);

            //-------------------------------------
            // Ice thickness
            ValidationResult<double> iceThicknessResult = null;
            ValidationResult<double> waterSurfaceToBottomOfIceResult = null;
            ValidationResult<double> waterSurfaceToBottomOfSlushResult = null;
            // Ice values are validated only for ice stations; for other types the results stay
            // null and are saved as NaN.
            if (_stationType == StationType.Ice)
            {
                iceThicknessResult = EditStationValidation.IceThicknessValidation.Validate(_iceThickness);
                if (!iceThicknessResult.IsValid)
                    return iceThicknessResult;

                // If depth was invalid - we are already out of function at this point - we don't need to check for depth validity here.
                var avgDepth = double.IsNaN(depth2Result.Value) ? depthResult.Value : (depthResult.Value + depth2Result.Value) / 2;

                //--- Water surface to bottom of ice
                waterSurfaceToBottomOfIceResult = EditStationValidation.WaterSurfaceToBottomOfIceValidation.Validate(_waterSurfaceToBottomOfIce);
                // The average depth above uses depth 2 only when it is not NaN, as in
                // SetDefaultVelocityMethod.
                if (!waterSurfaceToBottomOfIceResult.IsValid)
                    return waterSurfaceToBottomOfIceResult;

                // Bottom of ice must be lower than avg depth; however, ignore if exactly equal (within 1e-5) and using None, Manual or Depth method
                if (waterSurfaceToBottomOfIceResult.Value >= avgDepth &&
                    !(Math.Abs(waterSurfaceToBottomOfIceResult.Value - avgDepth) < 1e-5 &&
                      (IceVelocityMethod == VelocityMethod.None || IceVelocityMethod == VelocityMethod.ManualEntry || IceVelocityMethod == VelocityMethod.DepthOnly)))
                {
                    // Example: with an average depth of 1.2 and bottom of ice at 1.2, ManualEntry
                    // is accepted (difference under 1e-5) and SixTenths is rejected; 1.3 is
                    // rejected with any method.
                    return new ValidationResult<double>(EditStationValidation.WaterSurfaceToBottomOfIceValidation, false, false, double.NaN, Lang.HH_Validation_NumberOutOfRange);
                }

                //--- Water surface to bottom of slush
                waterSurfaceToBottomOfSlushResult = EditStationValidation.WaterSurfaceToBottomOfSlushValidation.Validate(_waterSurfaceToBottomOfSlush);
                // Slush is checked after ice because its range uses the bottom-of-ice value.
                if (!waterSurfaceToBottomOfSlushResult.IsValid)
                    return waterSurfaceToBottomOfSlushResult;

                // Slush may be not defined (to provide compatibility with HQ and to work with SW that doesn't use slush)
                if (!waterSurfaceToBottomOfSlushResult.IsEmpty)
                {
                    // Slush must be lower than ice but also higher than avg depth; however, ignore if exactly equal (within 1e-5) and using None, Manual or Depth method
                    if ((waterSurfaceToBottomOfSlushResult.Value <= waterSurfaceToBottomOfIceResult.Value ||
                        waterSurfaceToBottomOfSlushResult.Value >= avgDepth) &&
                        !(Math.Abs(waterSurfaceToBottomOfSlushResult.Value - avgDepth) < 1e-5 &&
                          (IceVelocityMethod == VelocityMethod.None || IceVelocityMethod == VelocityMethod.ManualEntry || IceVelocityMethod == VelocityMethod.DepthOnly)))
                    {
                        // Slush must lie strictly between bottom of ice and average depth: with
                        // ice at 0.2 and an average of 1.2, 0.5 passes and 0.2 fails. The
                        // tolerance only excuses slush equal to the average depth.
                        return new ValidationResult<double>(EditStationValidation.WaterSurfaceToBottomOfSlushValidation, false, false, double.NaN, Lang.HH_Validation_NumberOutOfRange);
                    }
                }
            }

            //-------------------------------------
            // Manual velocity
            var currentVelocityMethod = GetCurrentVelocityMethod();
            ValidationResult<double> manualVelocityResult = null;
            // Manual velocity is validated only for ManualEntry; otherwise it is saved as NaN.
            if (currentVelocityMethod == VelocityMethod.ManualEntry)
            {
                manualVelocityResult = EditStationValidation.ManualVelocityValidation.Validate(_manualVelocity);
                if (!manualVelocityResult.IsValid)
                    return manualVelocityResult;
            }

            //-------------------------------------
            // Correction factor
            ValidationResult<double> correctionFactorResult = null;
            // Bank and island stations skip this check unless the equation is Shen-Traditional,
            // which validates every type; a skipped correction factor is saved as NaN.
            if (!StationType.IsBankOrIsland() || AppContext.DataCollectionModel.DataFile.Configuration.Discharge.DischargeEquation == DischargeEquation.ShenTraditional)
            {
                correctionFactorResult = EditStationValidation.CorrectionFactorValidation.Validate(_correctionFactor);
                if (!correctionFactorResult.IsValid)
                {
                    // Special case - when we use Shen-Traditional as discharge equation and station is bank add empty cf value.
                    if (AppContext.DataCollectionModel.DataFile.Configuration.Discharge.DischargeEquation == DischargeEquation.ShenTraditional && 
                        StationType.IsBankOrIsland() && depthResult.Value == 0)
                    {
                        // Only for a zero-depth bank or island under Shen-Traditional: a blank
                        // entry becomes a result with a NaN value so saving goes on, while a
                        // non-blank invalid entry still fails.
                        if (string.IsNullOrEmpty(CorrectionFactor))
                            correctionFactorResult = new ValidationResult<double>(EditStationValidation.CorrectionFactorValidation, true, false, double.NaN, null);
                        else
                            return correctionFactorResult;
                    }
                    else
                        return correctionFactorResult;
                }
            }

            //-------------------------------------
            // Comment
            var commentResult = EditStationValidation.Comment.Validate(_comment);
            // The comment is the last check, so every earlier field must pass before its result is
            // known.
            if (!commentResult.IsValid)
                return commentResult;

            //-------------------------------------
            if (saveIfValid)
            {
                // All is valid - save values to station.
                _station.Location = locationResult.Value;
                _station.Depth = depthResult.Value;
                _station.Depth2 = depth2Result.Value;
                _station.StationType = _stationType;
                // Only the slot matching the station type is saved; bank, island and other types
                // save None.
                _station.VelocityMethod = currentVelocityMethod;
                // Values not validated for this type or method are stored as NaN, clearing
                // whatever the station held for them.
                _station.ManualVelocity = manualVelocityResult == null ? double.NaN : manualVelocityResult.Value;
                _station.IceThickness = iceThicknessResult == null ? double.NaN : iceThicknessResult.Value;
                _station.WaterSurfaceToBottomOfIce = waterSurfaceToBottomOfIceResult == null ? double.NaN : waterSurfaceToBottomOfIceResult.Value;
                _station.WaterSurfaceToBottomOfSlush = waterSurfaceToBottomOfSlushResult == null ? double.NaN : waterSurfaceToBottomOfSlushResult.Value;
                _station.CorrectionFactor = correctionFactorResult == null ? double.NaN : correctionFactorResult.Value;
                _station.Comment = commentResult.Value;
                _station.Gps = Gps;
            }

            // Null means success; with saveIfValid false the station is left untouched, so the
            // call works as a check only.
            return null;
        }

        public void UpdatePointMeasurementsListFromGlobalStationModel()
        {
            // Clearing first makes the in-progress station's measurements replace the existing
            // list rather than add to it.
            _station.PointMeasurements.Clear();
            _station.PointMeasurements.AddRange(AppContext.DataCollectionModel.InProgressStation.PointMeasurements);
        }
    }
}
