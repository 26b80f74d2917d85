/*
 * Stacks page-sized containers vertically in the scroll area; each can take focus, always releases
 * it, and ignores keypad keys unless a subclass overrides HandleKeypadKey.
 */
using System.Drawing;
using TalteVan.Framework.Device;
using TalteVan.Framework.Utilities;

namespace TalteVan.UI.FormsX
{
    /// <summary>
    /// A ContainerControl which overrides position of Y based on page number.
    /// </summary>
    public class FocusablePage : ContainerControl, IFocusableControl
    {
        /// <summary>
        /// Page n starts at n times the scroll height plus 6 and is 12 shorter, which leaves 6
        /// pixels above and below it.
        /// </summary>
        public FocusablePage(int pageNumber)
            : base(new Rectangle(0, pageNumber * UIConstants.DefaultScrollArea.Height + 6, UIConstants.DefaultScrollArea.Width, UIConstants.DefaultScrollArea.Height - 12))
        {
        }

        public bool IsFocused { get; set; }
        public bool CanReleaseFocus { get { return true; } }

        public virtual void HandleKeypadKey(KeypadKey key, KeypadKeyState state)
        {
            
        }
    }
}
