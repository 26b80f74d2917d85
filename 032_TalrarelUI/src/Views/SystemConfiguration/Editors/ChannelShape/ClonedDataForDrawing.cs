/*
 * Bundles a device configuration, a list of Y/Z/Z2 positions in base units and an area equation
 * for drawing. The first constructor builds the positions from PositionsModel rows and converts
 * each display value to base units. Any coordinate that fails its own check becomes NaN. It then
 * delegates to the second constructor, which stores the references as given.
 */
using System.Collections.Generic;
using System.Linq;
using Talrarel.BusinessLogic.Devices;
using Talrarel.Globals.Structures;


namespace Talrarel.UI.Views.SystemConfiguration.Editors.ChannelShape
{
    public class ClonedDataForDrawing
    {
        public ClonedDataForDrawing(DeviceConfiguration deviceConfiguration, IList<PositionsModel> selectedPositions, AreaEquation selectedEquation)
            : this(
                deviceConfiguration,
                selectedPositions.Select(p => new PositionYzz2(
                    !p.Y.IsValidStandalone ? double.NaN : PresentationConstants.LengthUnit.ConvertToBaseUnit(p.Y.Value),
                    !p.Z.IsValidStandalone ? double.NaN : PresentationConstants.LengthUnit.ConvertToBaseUnit(p.Z.Value),
                    !p.Z2.IsValidStandalone ? double.NaN : PresentationConstants.LengthUnit.ConvertToBaseUnit(p.Z2.Value))).ToList(),
                selectedEquation)
        {
        }

        public ClonedDataForDrawing(DeviceConfiguration deviceConfiguration, IList<PositionYzz2> selectedPositions, AreaEquation selectedEquation)
        {
            DeviceConfiguration = deviceConfiguration;
            SelectedPositions = selectedPositions;
            SelectedEquation = selectedEquation;
        }

        public DeviceConfiguration DeviceConfiguration { get; private set; }
        public IList<PositionYzz2> SelectedPositions { get; private set; }
        public AreaEquation SelectedEquation { get; private set; }

        /// <summary>
        /// Reads through DeviceConfiguration on each access, so a null configuration throws here.
        /// </summary>
        public ChannelType ChannelType => DeviceConfiguration.ChannelShapeConfiguration.ChannelType;
    }
}
