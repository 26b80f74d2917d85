/*
 * Tracks the Y position and keypad shortcut for the next control as a view stacks controls
 * downward; callers read both, place a control, then advance.
 */
using TalteVan.Framework.Device;

namespace TalteVan.UI.Tools
{
    public class ControlPositionIncrementer
    {
        private readonly int _spacing;

        public ControlPositionIncrementer(ControlPositionIncrementerType type)
            : this(type.GetFirstControlY(), type.GetSpacing())
        {
        }

        public ControlPositionIncrementer(int firstControlY, int spacing)
        {
            ControlY = firstControlY;
            _spacing = spacing;
            ShortcutKey = KeypadKey.Numeric2;
        }

        public int ControlY { get; set; }

        public KeypadKey ShortcutKey { get; set; }

        public void Increment()
        {
            ControlY += _spacing;
            // Moves the key to the enum member whose value is one higher, which
            // IncrementPositionOnly leaves unchanged.
            ShortcutKey = (KeypadKey)(ShortcutKey + 1);
        }

        public void IncrementPositionOnly()
        {
            ControlY += _spacing;
        }
    }
}
