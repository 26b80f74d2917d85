/*
 * Marks a measurement type's base unit, adding an IqUnitName beside the IUnitOfMeasurement
 * members.
 */
#region


#endregion

namespace Talrarel.Framework.Units
{
	public interface IBaseUnitOfMeasurement : IUnitOfMeasurement
	{
		string IqUnitName { get; }
	}
}
