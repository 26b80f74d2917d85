/*
 * Immutable row for one pairing of top and bottom extrapolation methods. It holds both methods,
 * their display text, an exponent and a percent-difference string, all set once in the
 * constructor.
 */
using TalteVan.Framework.UI.Mvvm;
using TalteVan.Framework.Data;
using TalteVan.Localization;

namespace TalteVan.AppLogic.Screens.MovingBoat.DataSession.ExtrapMethod
{
    public class MovingBoatExtrapMethodQSensitivityModel : ModelBase
    {
        public MovingBoatExtrapMethodQSensitivityModel(ExtrapolationMethod topExtrapolationMethod, ExtrapolationMethod bottomExtrapolationMethod, string topExtrapolationMethodText, string bottomExtrapolationMethodText, double exponent, string percentDifference, bool isReferenceMethod)
        {
            this.TopExtrapolationMethod = topExtrapolationMethod;
            this.BottomExtrapolationMethod = bottomExtrapolationMethod;
            this.TopExtrapolationMethodText = topExtrapolationMethodText;
            this.BottomExtrapolationMethodText = bottomExtrapolationMethodText;
            this.Exponent = exponent;
            this.IsReferenceMethod = isReferenceMethod;
            
            // For the reference row, the supplied percentDifference is discarded and the localized
            // reference label is stored in its place. That row therefore shows a label instead of
            // a value.
            this.PercentDifference = (isReferenceMethod) ? Lang.ExtrapMethod_Reference : percentDifference;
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
