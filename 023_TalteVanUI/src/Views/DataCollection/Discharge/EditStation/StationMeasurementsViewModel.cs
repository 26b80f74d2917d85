/*
 * Keeps the instrument depth as raw text for the view and converts it to a number on demand
 * through the shared instrument depth validation.
 */
namespace TalteVan.UI.Views.DataCollection.Discharge.EditStation
{
    using System;

    using TalteVan.UI.Mvvm;
    using TalteVan.Framework.UI.Mvvm;
    using TalteVan.UI.Validation;

    public class StationMeasurementsViewModel : ModelBase
    {
        private String _instrumentDepth;

        public String InstrumentDepth
        {
            get { return this._instrumentDepth; }
            set { SetProperty(ref this._instrumentDepth, value); }
        }

        public Double ValidatedInstrumentDepth { get; private set; }

        /// <summary>
        /// Returns the failing result, or null when every check passes. ValidatedInstrumentDepth
        /// changes only on success, so read it only after a null return.
        /// </summary>
        public IValidationResult ValidateInput()
        {
            var instrumentDepthValidation = StationMeasurementsValidation.InstrumentDepthValidation.Validate(this._instrumentDepth);
            if (instrumentDepthValidation.IsValid == false)
            {
                return instrumentDepthValidation;
            }

            ValidatedInstrumentDepth = instrumentDepthValidation.Value;

            return null; // all validation passed
        }
    }
}
