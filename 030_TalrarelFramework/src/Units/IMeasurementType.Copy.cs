/*
 * Describes a measurement type by its base unit plus two unit enumerations, Units and IqUnits.
 */
#region

using System.Collections.Generic;

#endregion

namespace Talrarel.Framework.Units
{
	public interface IMeasurementType
	{
		IBaseUnitOfMeasurement BaseUnit { get; }
		IEnumerable<IUnitOfMeasurement> Units { get; }
		IEnumerable<IUnitOfMeasurement> IqUnits { get; }
	}
}
