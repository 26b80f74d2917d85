/*
 * Lays out a FwHwInfoControl and a SystemSetupControl side by side in a flow panel and keeps both
 * bound to the current realtime session. Setting the session moves the update subscription from
 * the old session to the new one, then pushes the session to both child controls. Each session
 * update repeats that push.
 */
using Taltevan.C3.ToolsControls;
using System.Windows.Forms;
using System.Drawing;

namespace Taltevan.C3
{
    internal class InstrumentToolsPanelH : UserControl
    {
        #region designer members
        private System.ComponentModel.IContainer components;
        private FlowLayoutPanel flowPanelTools;
        private SystemSetupControl systemSetupControl;
        private FwHwInfoControl fwAndRecorderControl;
        #endregion

        #region private members
        RealtimeSession realtimeSession;
        #endregion
        #region public members

        public RealtimeSession RealtimeSession
        {
            get { return realtimeSession; }
            // Unsubscribes from the previous session before storing the new one, so a replaced
            // session no longer resets this panel; null is accepted and leaves no subscription.
            set
            {
                if (realtimeSession != null)
                {
                    realtimeSession.OnSessionUpdated -= new RealtimeSession.SessionUpdatedHandler(realtimeSession_OnSessionUpdated);
                }

                realtimeSession = value;

                if (realtimeSession != null)
                {
                    realtimeSession.OnSessionUpdated += new RealtimeSession.SessionUpdatedHandler(realtimeSession_OnSessionUpdated);
                }

                // Also runs when the value is null, so the children are cleared and the setup
                // control is hidden.
                ResetControls();
            }
        }

        void realtimeSession_OnSessionUpdated()
        {
            ResetControls();
        }
        #endregion

        public InstrumentToolsPanelH()
        {
            InitializeComponent();
        }

        protected override void Dispose(bool disposing)
        {
            if (disposing && components != null)
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        private void InitializeComponent()
        {
            flowPanelTools = new FlowLayoutPanel();
            fwAndRecorderControl = new FwHwInfoControl();
            systemSetupControl = new SystemSetupControl();
            flowPanelTools.SuspendLayout();
            SuspendLayout();
            // 
            // flowPanelTools
            // 
            flowPanelTools.AutoSize = true;
            flowPanelTools.AutoSizeMode = AutoSizeMode.GrowAndShrink;
            flowPanelTools.Controls.Add(fwAndRecorderControl);
            flowPanelTools.Controls.Add(systemSetupControl);
            flowPanelTools.Location = new Point(0, 0);
            flowPanelTools.Margin = new Padding(0);
            flowPanelTools.Name = "flowPanelTools";
            flowPanelTools.Size = new Size(830, 139);
            flowPanelTools.TabIndex = 0;
            // 
            // fwAndRecorderControl
            // 
            fwAndRecorderControl.BorderStyle = BorderStyle.FixedSingle;
            fwAndRecorderControl.Location = new Point(0, 0);
            fwAndRecorderControl.Margin = new Padding(0);
            fwAndRecorderControl.Name = "fwAndRecorderControl";
            fwAndRecorderControl.RealtimeSession = null;
            fwAndRecorderControl.Size = new Size(280, 139);
            fwAndRecorderControl.TabIndex = 3;
            // 
            // systemSetupControl
            // 
            systemSetupControl.AutoSize = true;
            systemSetupControl.AutoSizeMode = AutoSizeMode.GrowAndShrink;
            systemSetupControl.BorderStyle = BorderStyle.FixedSingle;
            systemSetupControl.Location = new Point(280, 0);
            systemSetupControl.Margin = new Padding(0);
            systemSetupControl.Name = "systemSetupControl";
            systemSetupControl.RealtimeSession = null;
            systemSetupControl.Size = new Size(550, 139);
            systemSetupControl.TabIndex = 1;
            // 
            // InstrumentToolsPanelH
            // 
            AutoScaleDimensions = new SizeF(6f, 13f);
            AutoScaleMode = AutoScaleMode.Font;
            AutoSize = true;
            AutoSizeMode = AutoSizeMode.GrowAndShrink;
            BackColor = Color.White;
            Controls.Add(flowPanelTools);
            Margin = new Padding(0);
            Name = "InstrumentToolsPanelH";
            Size = new Size(830, 139);
            flowPanelTools.ResumeLayout(false);
            flowPanelTools.PerformLayout();
            ResumeLayout(false);
            PerformLayout();
        }

        void ResetControls()
        {
            // Reads the field once so the visibility check and both assignments use the same
            // session.
            var tempRealtimeSession = realtimeSession;
            var sensorInfo = tempRealtimeSession != null ? tempRealtimeSession.sensorInfo : null;

            // The setup control is shown only when there is a session and its sensorInfo is
            // non-null.
            systemSetupControl.Visible = sensorInfo != null;
            systemSetupControl.Visible = sensorInfo != null;

            fwAndRecorderControl.RealtimeSession = tempRealtimeSession;
            systemSetupControl.RealtimeSession = tempRealtimeSession;
        }

        /// <summary>
        /// Re-pushes the session to the FwHwInfoControl only; the setup control and its visibility
        /// are left unchanged.
        /// </summary>
        public void Reload()
        {
            var tempRealtimeSession = realtimeSession;
            fwAndRecorderControl.RealtimeSession = tempRealtimeSession;
        }
    }
}
