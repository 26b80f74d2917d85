/*
 * Immutable pair that holds a cell depth and its count of valid velocity points, both set once in
 * the constructor and exposed read-only.
 */
using TalteVan.Framework.UI.Mvvm;

namespace TalteVan.AppLogic.Screens.Stationary.DataSession.ExtrapMethod
{
    public class StationaryExtrapMethodCellDepthDataModel : ModelBase
    {
        public StationaryExtrapMethodCellDepthDataModel(double cellDepth, double validVelocityPoints)
        {
            CellDepth = cellDepth;
            ValidVelocityPoints = validVelocityPoints;
        }

        public double CellDepth { get; }

        public double ValidVelocityPoints { get; }
    }
}
