/*
 * Immutable row for one pairing of top and bottom extrapolation methods, with their display texts,
 * the exponent and a percent difference, all fixed at construction. If the row is the reference
 * method, the stored percent difference is replaced by a localized reference label.
 */
using TalteVan.Framework.UI.Mvvm;
using TalteVan.Framework.Data;
using TalteVan.Localization;

namespace TalteVan.AppLogic.Screens.Stationary.DataSession.ExtrapMethod
{
    public class StationaryExtrapMethodMeanVelocitySensitivityModel : ModelBase
    {
        public StationaryExtrapMethodMeanVelocitySensitivityModel(
            ExtrapolationMethod topExtrapolationMethod,
            ExtrapolationMethod bottomExtrapolationMethod,
            string topExtrapolationMethodText,
            string bottomExtrapolationMethodText,
            double exponent,
            string percentDifference,
            bool isReferenceMethod)
        {
            TopExtrapolationMethod = topExtrapolationMethod;
            BottomExtrapolationMethod = bottomExtrapolationMethod;
            TopExtrapolationMethodText = topExtrapolationMethodText;
            BottomExtrapolationMethodText = bottomExtrapolationMethodText;
            Exponent = exponent;
            IsReferenceMethod = isReferenceMethod;
            // When isReferenceMethod is true, the percentDifference argument is discarded and the
            // localized reference label is stored instead, so PercentDifference is display text
            // and is not always a number.
            PercentDifference = isReferenceMethod ? Lang.ExtrapMethod_Reference : percentDifference;
        }

        public ExtrapolationMethod TopExtrapolationMethod { get; }

        public ExtrapolationMethod BottomExtrapolationMethod { get; }

        public string TopExtrapolationMethodText { get; }

        public string BottomExtrapolationMethodText { get; }

        public double Exponent { get; }

        public string PercentDifference { get; }

        public bool IsReferenceMethod { get; }
    }
}
