/*
 * Immutable pair of a depth value and a median number of points, both set once by the constructor
 * and exposed read-only.
 */
using TalteVan.Framework.UI.Mvvm;

namespace TalteVan.AppLogic.Screens.MovingBoat.DataSession.ExtrapMethod
{
    public class MovingBoatExtrapMethodZDataModel : ModelBase
    {
        public MovingBoatExtrapMethodZDataModel(double zDepth, double medianNumberOfPoints)
        {
            this.ZDepth = zDepth;
            this.MedianNumberOfPoints = medianNumberOfPoints;
        }

        public double ZDepth { get; }
        public double MedianNumberOfPoints { get; }
    }
}
