using System.Collections.Generic;

namespace Talrarel.Framework.Units
{
    /// <summary>
    /// In MeasurementTypeBase, the base unit also appears in Units, sorted by name.
    /// </summary>
    public interface IMeasurementType
    {
        IBaseUnitOfMeasurement BaseUnit { get; }
        IEnumerable<IUnitOfMeasurement> Units { get; }
        IEnumerable<IUnitOfMeasurement> IqUnits { get; } //those with a non-null IqUnitId, also subset of Units
    }
}
