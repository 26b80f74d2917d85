/*
 * Describes what a setup control must offer: binding to a realtime session, reloading, realtime
 * validation, visibility, and an Apply step that reports through an error handler.
 */
using System.Windows.Forms;

namespace Taltevan.C3
{
    interface ISetupControl
    {

        RealtimeSession RealtimeSession { get; set; }
        void Reload();
        void RealtimeValidate();
        bool Apply(Components3.IErrorHandler eh);
        bool Visible { get; set; }
        
    }
}
