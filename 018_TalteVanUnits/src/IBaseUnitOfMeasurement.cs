namespace TalteVan.Units
{
    /// <summary>
    ///     The unit of a measurement type that values are stored in; its conversions are the
    ///     identity.
    /// </summary>
    public interface IBaseUnitOfMeasurement : IUnitOfMeasurement
    {
    }
}
