/*
 * Serial parity choices, numbered 0 to 4, passed to ICommunicationStreamRS232.SetCommOptions.
 */
namespace CALDAREX
{
    public enum Parity
    {
        None = 0,
        Odd = 1,
        Even = 2,
        Mark = 3,
        Space = 4,
    }
}
