/*
 * Provides the shared machinery for measurement types. Each instance registers itself in a static
 * list when constructed, keeps its units in a private list exposed read-only, and records the
 * first unit added as BaseUnit. Subclasses fill their units in Recreate by calling ClearUnits and
 * then AddUnit, and RecreateAllMeasurementTypes repeats that on every registered instance.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;

namespace TalteVan.Units.MeasurementTypeImplementations
{
    public abstract class MeasurementTypeBase : IMeasurementType
    {
        /// <summary>
        /// Holds only the instances constructed so far, in construction order, so
        /// RecreateAllMeasurementTypes skips any type that has not been initialized.
        /// </summary>
        private static readonly List<MeasurementTypeBase> AllMeasurementTypes = new List<MeasurementTypeBase>();

        private readonly List<IUnitOfMeasurement> _units = new List<IUnitOfMeasurement>();

        public IBaseUnitOfMeasurement BaseUnit { get; private set; }

        public IList<IUnitOfMeasurement> Units { get; }

        protected MeasurementTypeBase()
        {
            AllMeasurementTypes.Add(this);
            // The wrapper shows later Clear and Add calls on _units, but callers cannot change the
            // list through it.
            Units = new ReadOnlyCollection<IUnitOfMeasurement>(_units);
        }

        public static void RecreateAllMeasurementTypes()
        {
            foreach(var mt in AllMeasurementTypes)
            {
                mt.Recreate();
            }
        }

        protected abstract void Recreate();

        protected void ClearUnits()
        {
            _units.Clear();
        }

        protected void AddUnit(IUnitOfMeasurement unit)
        {
            // A unit must have been built with this exact instance as its type; the check compares
            // references.
            if (!ReferenceEquals(this, unit.MeasurementType))
                throw new ArgumentException("Invalid measurement type.");

            var baseUnit = unit as IBaseUnitOfMeasurement;

            // An empty list means this is the first unit, so it must be a base unit. It then
            // replaces BaseUnit, which ClearUnits leaves unchanged until this point.
            if (!_units.Any())
            {
                if (baseUnit == null)
                    throw new ArgumentException("First measurement unit added must be the base unit.");

                BaseUnit = baseUnit;
            }
            else if (baseUnit != null)
            {
                throw new ArgumentException("Only the first measurement unit added should be a base unit");
            }

            _units.Add(unit);
        }
    }
}
