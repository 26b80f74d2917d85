using System.Collections.Generic;

namespace TalteVan.Units
{
    /// <summary>
    ///     Measurement Type Interface
    /// </summary>
    public interface IMeasurementType
    {
        /// <summary>
        ///     Let's define BaseUnit as a property within the interface so that we can rely on this interface everywhere
        ///     henceforth. We don't want to keep having to cast to IBaseUnitOfMeasurement just to get the BaseUnit.
        /// </summary>
        IBaseUnitOfMeasurement BaseUnit { get; }

        /// <summary>
        ///     All units that this measurement type supports
        /// </summary>
        IList<IUnitOfMeasurement> Units { get; }
    }
}
