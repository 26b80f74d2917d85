/*
 * Keeps the first and last sample numbers for a beam check and checks them against each other.
 * FirstSample must be at least 1 and LastSample at most the sample count given to the constructor.
 * Whenever either value changes, one shared handler puts the same error on both fields.
 */
using Talrarel.Framework.Ioc;
using Talrarel.Framework.UI;
using Talrarel.UI.Utilities.Validation;

namespace Talrarel.UI.Views.BeamCheck
{
    public class BeamCheckInputEditorModel : ControlModelBase
    {
        #region Constructor

        public BeamCheckInputEditorModel(IResolver resolver, int sampleCount)
            : base(resolver)
        {
            FirstSample = new ValidatedInt32(1, null, FirstLastSampleNumberChanged);
            LastSample = new ValidatedInt32(null, sampleCount, FirstLastSampleNumberChanged);
        }

        #endregion

        #region Public Fields

        public ValidatedInt32 FirstSample { get; private set; }
        public ValidatedInt32 LastSample { get; private set; }

        #endregion

        #region Private Methods

        private void FirstLastSampleNumberChanged(object sender, ValidatedValueChangedEventArgs e)
        {
            string errorMsg = null;
            // The values are compared only when each passes its own bounds. For example, first 5
            // and last 5 put the error on both fields, while first 4 and last 5 clear it by
            // passing null.
            if (FirstSample.IsValidStandalone && LastSample.IsValidStandalone &&
                FirstSample.Value >= LastSample.Value)
            {
                errorMsg = Globals.Localization.Lang.ValidationError_FirstLastSample;
            }

            FirstSample.SetGlobalErrorMessage(errorMsg);
            LastSample.SetGlobalErrorMessage(errorMsg);
        }

        #endregion

        #region Public Methods

        /// <summary>
        /// Both fields have to be valid. This is the check a caller uses before accepting the
        /// input.
        /// </summary>
        public bool CheckIsValid() => FirstSample.IsValid && LastSample.IsValid;

        #endregion
    }
}
