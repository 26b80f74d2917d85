using TalteVan.Framework.Tools.SerializationAttributes;

namespace TalteVan.AppLogic.Screens.Stationary.Reporting
{
    /// <summary>
    /// Holds the results for the Computes Uncertainty Calculations.
    /// </summary>
    public class UncertaintyCalculationResults
    {
        /// <summary>
        /// Initializes a new instance of the <see cref="UncertaintyCalculationResults" /> class.
        /// </summary>
        /// <param name="depth">The depth.</param>
        /// <param name="velocity">The velocity.</param>
        /// <param name="width">The width.</param>
        /// <param name="numberOfCells">The number of cells.</param>
        /// <param name="numberOfStations">The number of stations.</param>
        /// <param name="instrument">The instrument.</param>
        /// <param name="overall">The overall.</param>
        public UncertaintyCalculationResults(double depth, double velocity, double width, double numberOfCells, double numberOfStations, double instrument, double overall)
        {
            // Only the constructor sets these values; each calculator passes them in a different
            // order, so a slot's meaning depends on which method filled it.
            this.Depth = depth;
            this.Velocity = velocity;
            this.Width = width;
            this.NumberOfCells = numberOfCells;
            this.NumberOfStations = numberOfStations;
            this.Instrument = instrument;
            this.Overall = overall;
        }

        /// <summary>
        /// The overall equation value.
        /// </summary>
        [PropertyBagSerialization("")]
        public double Overall { get; }

        /// <summary>
        /// The instrument specific uncertainty
        /// </summary>
        [PropertyBagSerialization("")]
        public double Instrument { get; }

        /// <summary>
        /// The number of stations uncertainty
        /// </summary>
        [PropertyBagSerialization("")]
        public double NumberOfStations { get; }

        /// <summary>
        /// The number of cells uncertainty
        /// </summary>
        [PropertyBagSerialization("")]
        public double NumberOfCells { get; }

        /// <summary>
        /// The Width uncertainty
        /// </summary>
        [PropertyBagSerialization("")]
        public double Width { get; }

        /// <summary>
        /// Velocity uncertainty
        /// </summary>
        [PropertyBagSerialization("")]
        public double Velocity { get; }

        /// <summary>
        /// Depth uncertainty
        /// </summary>
        [PropertyBagSerialization("")]
        public double Depth { get; }
    }
}
