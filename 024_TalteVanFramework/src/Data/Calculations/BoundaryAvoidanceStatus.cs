/*
 * Ordered grades from Best to Poor, with Undefined as default.
 */
namespace TalteVan.Framework.Data.Calculations
{
    public enum BoundaryAvoidanceStatus
    {
        Undefined,
        Best,
        Good,
        Fair,
        Poor
    }
}
