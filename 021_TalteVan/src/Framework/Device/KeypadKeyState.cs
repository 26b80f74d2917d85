/*
 * Key states stored as int: Down 0, Up 1, None 2.
 */
namespace TalteVan.Framework.Device
{
    public enum KeypadKeyState : int
    {
        Down,
        Up,
        None
    }
}
