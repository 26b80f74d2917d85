/*
 * Event data that carries one Control, set in the constructor; the private setter keeps outside
 * code from replacing it.
 */
using System;

namespace TalteVan.UI.FormsX
{
    public class ControlChangedEventArgs : EventArgs
    {
        public ControlChangedEventArgs(Control control)
        {
            this.Control = control;
        }

        public Control Control { get; private set; } 
    }
}
