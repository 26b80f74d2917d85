/*
 * Edits one Y/Z/Z2 position as three validated display-unit values. Each coordinate accepts -1e4
 * to 1e4 in base units, converted to the display unit. Each raises PropertyChanged under its own
 * name when it changes. The overloaded constructors chain to the default one first, so the fields
 * exist before the base-unit inputs are converted and assigned.
 */
using Talrarel.Framework.UI;
using Talrarel.Globals.Structures;
using Talrarel.UI.Utilities.Validation;


namespace Talrarel.UI.Views.SystemConfiguration.Editors.ChannelShape
{
    public class PositionsModel : ModelBase
    {
        public PositionsModel()
        {
            Y = new ValidatedDouble(PresentationConstants.LengthUnitStringFormat, true, PresentationConstants.LengthUnit.ConvertFromBaseUnit(-1e4), PresentationConstants.LengthUnit.ConvertFromBaseUnit(1e4), (sender, e) => NotifyPropertyChanged(nameof(Y)));
            Z = new ValidatedDouble(PresentationConstants.LengthUnitStringFormat, true, PresentationConstants.LengthUnit.ConvertFromBaseUnit(-1e4), PresentationConstants.LengthUnit.ConvertFromBaseUnit(1e4), (sender, e) => NotifyPropertyChanged(nameof(Z)));
            Z2 = new ValidatedDouble(PresentationConstants.LengthUnitStringFormat, true, PresentationConstants.LengthUnit.ConvertFromBaseUnit(-1e4), PresentationConstants.LengthUnit.ConvertFromBaseUnit(1e4), (sender, e) => NotifyPropertyChanged(nameof(Z2)));
        }

        public PositionsModel(PositionYzz2 position) : this(position.Y, position.Z, position.Z2)
        {
        }

        /// <summary>
        /// Runs this() first so Y, Z and Z2 exist before their values are set.
        /// </summary>
        public PositionsModel(double y, double z, double z2) : this()
        {
            Y.Value = PresentationConstants.LengthUnit.ConvertFromBaseUnit(y);
            Z.Value = PresentationConstants.LengthUnit.ConvertFromBaseUnit(z);
            Z2.Value = PresentationConstants.LengthUnit.ConvertFromBaseUnit(z2);
        }

        public ValidatedDouble Y { get; private set; }
        public ValidatedDouble Z { get; private set; }
        public ValidatedDouble Z2 { get; private set; }
    }
}
