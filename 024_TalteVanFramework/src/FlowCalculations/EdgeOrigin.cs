/*
 * Which bank an edge starts from; Undefined is the default value.
 */
namespace TalteVan.Framework.FlowCalculations
{
    public enum EdgeOrigin
    {
        Undefined,
        LeftBank,
        RightBank
    }
}
