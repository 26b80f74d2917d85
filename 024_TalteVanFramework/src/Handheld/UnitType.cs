/*
 * Chooses metric or English units; Metric is the default value.
 */
namespace TalteVan.Framework.Handheld
{
    public enum UnitType
    {
        Metric,
        English
    }
}
