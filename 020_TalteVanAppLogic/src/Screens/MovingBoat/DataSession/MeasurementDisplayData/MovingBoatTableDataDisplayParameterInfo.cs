/*
 * Holds a parameter index and an element index, both fixed at construction. Neither is
 * range-checked here, so callers decide what they index.
 */
namespace TalteVan.AppLogic.Screens.MovingBoat.DataSession.MeasurementDisplayData
{
    public class MovingBoatTableDataDisplayParameterInfo
    {
        #region Constructors

        public MovingBoatTableDataDisplayParameterInfo(int parameterIndex, int elementIndex)
        {
            ParameterIndex = parameterIndex;
            ElementIndex = elementIndex;
        }

        #endregion Constructors
        #region Properties

        public int ParameterIndex { get; }

        public int ElementIndex { get; }
        #endregion Properties
    }
}
