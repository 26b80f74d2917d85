/*
 * Base class for measurement types. Subclasses register units through AddUnit and set BaseUnit.
 * Units is a read-only view over the same list, so units added later still appear there, in the
 * order they were added.
 */
using System.Collections.Generic;
using System.Collections.ObjectModel;

namespace Talrarel.Framework.Units
{
    public abstract class BaseMeasurementType : IMeasurementType
    {
        #region IMeasurementType Members

        public IUnitOfMeasurement BaseUnit { get; protected set; }
        private readonly List<IUnitOfMeasurement> _units = new List<IUnitOfMeasurement>();
        protected BaseMeasurementType()
        {
            Units = new ReadOnlyCollection<IUnitOfMeasurement>(_units);
        }


        protected void AddUnit(IUnitOfMeasurement unit)
        {
            _units.Add(unit);
        }


        public IEnumerable<IUnitOfMeasurement> Units { get; private set; }

        #endregion
    }
}
