using System;
using System.Linq;
using TalteVan.Framework.Data;
using TalteVan.UI.Core;
using TalteVan.UI.Validation;

namespace TalteVan.UI.Views.DataCollection.General.AddGeneralStation
{
    public class AddGeneralStationViewModel : ViewModelWithGpsTaggingBase
    {
        #region -Constructor-
        /// <summary>
        /// Location and depth start from the last station in the data file, so consecutive stations
        /// need only small edits. With no data file or no stations, the fields stay null.
        /// </summary>
        public AddGeneralStationViewModel()
        {
            // Pull the default values for location and depth from the last station taken
            Station lastStation = AppContext.DataCollectionModel.DataFile == null
                ? null
                : AppContext.DataCollectionModel.DataFile.Stations.LastOrDefault();
            if (lastStation != null)
            {
                // X and Y are formatted through the LocationX validation's conversion,
                // and the depth through the water depth validation's conversion.
                _locationX = AddGeneralStationValidation.LocationXValidation.ConvertToDisplayUnitAndFormat(lastStation.Location);
                _locationY = AddGeneralStationValidation.LocationXValidation.ConvertToDisplayUnitAndFormat(lastStation.LocationY);
                _waterDepth = AddGeneralStationValidation.WaterDepthValidation.ConvertToDisplayUnitAndFormat(lastStation.Depth);
            }

            // Called after the fields are set; it starts GPS averaging only in Auto mode and while
            // Gps is still null.
            AdjustGpsListener();
        }
        #endregion -Constructor-
        #region -Data Members-
        private string _locationX;
        private string _locationY;
        private string _waterDepth;
        private string _instrumentDepth;
        private string _comment;

        public string LocationX
        {
            get { return _locationX; }
            set { SetProperty(ref _locationX, value, "LocationX"); }
        }

        public string LocationY
        {
            get { return _locationY; }
            set { SetProperty(ref _locationY, value, "LocationY"); }
        }

        public string WaterDepth
        {
            get { return _waterDepth; }
            set { SetProperty(ref _waterDepth, value, "WaterDepth"); }
        }

        public string InstrumentDepth
        {
            get { return _instrumentDepth; }
            set { SetProperty(ref _instrumentDepth, value, "InstrumentDepth"); }
        }

        public string Comment
        {
            get { return _comment; }
            set { SetProperty(ref _comment, value, "Comment"); }
        }

        #endregion -Data Members-
        #region -Methods-

        /// <summary>
        /// Validates the input of the user entered text fields. 
        /// </summary>
        /// <param name="saveIfValid">if valid, the location, water depth, instrument depth, and comment fields are set.</param>
        /// <param name="station">if valid, the created station object is set to this output parameter. Otherwise, this value is set
        /// to null if the input is not valid.</param>
        /// <param name="instrumentDepth">if valid, the instrument depth is set to this output parameter. Otherwise, this value is set
        /// to NaN if the input is not valid.</param>
        /// <returns>null if all data is validated. If there is a validation error, an IValidationResult is returned.
        /// </returns>
        public IValidationResult ValidateInput(bool saveIfValid, out Station station, out double instrumentDepth)
        {
            // Outputs are reset first so that every early validation return leaves null and NaN.
            station = null;
            instrumentDepth = double.NaN;

            // First, validate the location x coordinates
            ValidationResult<double> x = AddGeneralStationValidation.LocationXValidation.Validate(_locationX);
            // Checks run in field order and stop at the first failure, so only one error is
            // reported at a time.
            if (!x.IsValid) return x;

            // Next, validate the location y coordinates
            ValidationResult<double> y = AddGeneralStationValidation.LocationYValidation.Validate(_locationY);
            if (!y.IsValid) return y;

			// Next, validate the water depth
			ValidationResult<double> waterDepth = AddGeneralStationValidation.WaterDepthValidation.Validate(_waterDepth);
			if (!waterDepth.IsValid) return waterDepth;
			
			// Next, validate the instrument depth
            ValidationResult<double> instDepth = AddGeneralStationValidation.InstrumentDepthValidation.Validate(_instrumentDepth);
            if (!instDepth.IsValid) return instDepth;
			// The instrument cannot be deeper than the water. This cross-check needs both depths
			// to be valid first, so it comes after both single-field checks.
			if (instDepth.Value > waterDepth.Value)
				return new ValidationResult<double>(AddGeneralStationValidation.InstrumentDepthValidation, false, false, 
                    double.NaN, Localization.Lang.HH_Validation_NumberOutOfRange);

			// Next, validate the comment
            ValidationResult<string> commentResult = AddGeneralStationValidation.Comment.Validate(_comment);
            if (!commentResult.IsValid) return commentResult;

			// save all the data
			if (saveIfValid)
            {
                // Gps may still be null if no fix was assigned; the station is saved without a
                // location in that case.
                station = new Station
                              {
                                  Location = x.Value,
                                  LocationY = y.Value,
                                  Depth = waterDepth.Value,
                                  Comment = commentResult.Value,
                                  Gps = Gps
                              };
                instrumentDepth = instDepth.Value;
            }

            return null;
        }
        #endregion -Methods-
    }
}
