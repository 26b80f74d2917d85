/*
 * Wraps ObjectBrowserControl in a tool window; the static ShowDialog opens it modally for one
 * object and reports whether anything was edited. The object initializer sets ReadOnly before
 * SelectedObject, as the control requires.
 */
using System;
using System.ComponentModel;
using System.Windows.Forms;

namespace CALDAREX.WinForms.Diagnostics
{
    public partial class ObjectBrowserDialog : Form
    {
        public ObjectBrowserDialog()
        {
            InitializeComponent();
        }

        public object SelectedObject
        {
            get { return objectBrowserControl.SelectedObject; }
            set 
            { 
                objectBrowserControl.SelectedObject = value;
                if (value != null)
                    this.Text = value.GetType().Name;
            }
        }

        public bool Modified
        {
            get { return objectBrowserControl.Modified; }
        }

        public bool ReadOnly
        {
            get { return objectBrowserControl.ReadOnly; }
            set { objectBrowserControl.ReadOnly = value; }
        }

        public static bool ShowDialog(IWin32Window owner, string caption, Object obj, bool allowEdit)
        {
            ObjectBrowserDialog dlg = new ObjectBrowserDialog() {ReadOnly = !allowEdit, Text = caption, SelectedObject = obj };

            dlg.ShowDialog(owner);

            // True only if a property value was changed in the grid while the dialog was open.
            return dlg.Modified;

        }
    }
}
