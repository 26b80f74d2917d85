/*
 * Keeps one measurement type's units in a list sorted by name, and the first unit added becomes
 * BaseUnit. AddUnit checks the order of additions and that IqUnitIds are unique, and IqUnits
 * filters Units on each enumeration.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Globalization;
using System.Linq;

namespace Talrarel.Framework.Units
{
    public abstract class MeasurementTypeBase : IMeasurementType
    {
        protected MeasurementTypeBase()
        {
            // The read-only wrapper views _units directly, so units added later appear in Units.
            // The _units initializer runs before this constructor body.
            Units = new ReadOnlyCollection<IUnitOfMeasurement>(_units);
        }
        protected void AddUnit(IUnitOfMeasurement unit)
        {
            if (this != unit.MeasurementType)
                throw new ArgumentException("Invalid measurement type.");
            var baseUnit = unit as IBaseUnitOfMeasurement;
            if (!_units.Any())
            {
                if (baseUnit==null)
                    throw new ArgumentException("First measurment unit added must be the base unit.");
                BaseUnit = baseUnit;
            }
            else
            {
                if (baseUnit!=null)
                    throw new ArgumentException("Only the first measurment unit added should be a base unit");
                if (_units.Any(u => u.IqUnitId != null && u.IqUnitId==unit.IqUnitId))
                    throw new ArgumentException("IqUnitId not unique.");
            }
            // The index is the count of names that compare less than or equal, ignoring case under
            // the current culture. With existing B and D, adding C gives 1, and a second B lands
            // after the first.
            var index = _units.Count(u =>
                String.Compare(u.Name, unit.Name, true, CultureInfo.CurrentCulture) <= 0);
            _units.Insert(index,unit);
        }
        private readonly List<IUnitOfMeasurement> _units = new List<IUnitOfMeasurement>(); 
        public IBaseUnitOfMeasurement BaseUnit { get; private set; }
        public IEnumerable<IUnitOfMeasurement> Units { get; private set; }
        public IEnumerable<IUnitOfMeasurement> IqUnits { get { return Units.Where(u => u.IqUnitId != null); } }
    }
}
