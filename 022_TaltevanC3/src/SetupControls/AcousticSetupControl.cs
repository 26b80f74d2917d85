/*
 * Shows a vertical stack of setup panels and shows or hides each one from the boolean instrument
 * options in the realtime session. Reload reads those options, gives the session to every child,
 * reloads only the children it will show, and shows the header tool strip when any option is set.
 * Apply then writes settings only through the children that are visible at that moment. Run Reload
 * before Apply so that visibility matches the current session.
 */
using System.Collections.Generic;

namespace Taltevan.C3.SetupControls
{
    public partial class AcousticSetupControl : System.Windows.Forms.UserControl, ISetupControl
    {
        public bool ShowToolStrip
        {
            get { return toolStripAcousticSetup.Visible; }
            set { toolStripAcousticSetup.Visible = value; }
        }

        private RealtimeSession realtimeSession;
        public RealtimeSession RealtimeSession
        {
            get { return realtimeSession; }
            set { realtimeSession = value; }
        }

        public int ToolStripHeight
        {
            get { return toolStripAcousticSetup.Height; }
            set { toolStripAcousticSetup.Height = value; }
        }

        public System.Drawing.Color ToolStripBackColor
        {
            get { return toolStripAcousticSetup.BackColor; }
            set { toolStripAcousticSetup.BackColor = value; }
        }

        

        /// <summary>
        /// Apply visits the children in this order. The Add calls must come after
        /// InitializeComponent, because until then the child fields are still null.
        /// </summary>
        List<ISetupControl> setupControls = new List<ISetupControl>();

        public AcousticSetupControl()
        {
            InitializeComponent();
            setupControls.Add(icAdpSetupControl0);
            setupControls.Add(icAdpSetupControl1);
            setupControls.Add(pcAdpSetupControl0);
            setupControls.Add(pcAdpSetupControl1);
            setupControls.Add(btSetupControl0);
            setupControls.Add(btSetupControl1);
            setupControls.Add(vbSetupControl0);
            setupControls.Add(vbSetupControl1);
            setupControls.Add(esSetupControl);
            setupControls.Add(flexProfilerSetupControl);
        }

        /// <summary>
        /// The session is given to the child even when it stays hidden, so no child keeps an old
        /// session. Only visible children run their own Reload.
        /// </summary>
        private void ReloadControl(ISetupControl control, bool visible)
        {
            control.RealtimeSession = realtimeSession;
            if (visible)
            {
                control.Reload();
            }
            control.Visible = visible;
        }
        public void Reload()
        {
            SuspendLayout();
            // A missing option reads as false. With no session, every flag is false.
            var instrumentOptions = realtimeSession == null ? null : realtimeSession.GetInstrumentOptions();
            bool hasIc = instrumentOptions != null && instrumentOptions.GetBool("velocityProfiler", false);
            bool hasAdv = instrumentOptions != null && instrumentOptions.GetBool("velocityAdv", false);
            bool hasPc = instrumentOptions != null && instrumentOptions.GetBool("velocityPcProfiler", false);
            bool hasVb = instrumentOptions != null && instrumentOptions.GetBool("verticalBeam", false);
            bool hasBt = instrumentOptions != null && instrumentOptions.GetBool("bottomTrack", false);
            bool hasEs = instrumentOptions != null && instrumentOptions.GetBool("EchoSounder", false);
            bool hasAvg = instrumentOptions != null && instrumentOptions.GetBool("velocity", false);

            bool visibleAcAll = false;
            if (hasAdv || hasIc || hasPc || hasVb || hasBt || hasAvg || hasEs)
            {
                visibleAcAll = true;
            }

            // The second panel of each pair appears only on dual instruments. For example, if
            // hasBt is true and IsDualProfiler is false, btSetupControl0 shows and btSetupControl1
            // hides.
            bool visibleAll2 = realtimeSession == null || realtimeSession.IsDualProfiler();
            bool visibleVb2 = realtimeSession == null || realtimeSession.IsDualVb();
            bool flexProf = realtimeSession != null && realtimeSession.IsFlexProfiler();

            // With no session the children keep whatever visibility they had before.
            if (realtimeSession != null)
            {
                ReloadControl(icAdpSetupControl0, hasIc && !flexProf);
                ReloadControl(icAdpSetupControl1, hasIc && visibleAll2 && !flexProf);
                ReloadControl(pcAdpSetupControl0, hasPc && !flexProf);
                ReloadControl(pcAdpSetupControl1, hasPc && visibleAll2 && !flexProf);
                ReloadControl(btSetupControl0, hasBt);
                ReloadControl(btSetupControl1, hasBt && visibleAll2);
                ReloadControl(vbSetupControl0, hasVb);
                ReloadControl(vbSetupControl1, hasVb && visibleVb2);
                ReloadControl(esSetupControl, hasEs);
                // The flex profiler panel takes the place of all four ADP panels. With hasPc and
                // flexProf both true, the ADP panels hide and only this one shows.
                ReloadControl(flexProfilerSetupControl, (hasIc || hasPc) && flexProf);
            }

            toolStripAcousticSetup.Visible = visibleAcAll;
            
            ResumeLayout();
        }

        /// <summary>
        /// One failing child makes the result false, but the loop still applies the remaining
        /// visible children.
        /// </summary>
        public bool Apply(Components3.IErrorHandler eh)
        {
            var result = true;
            foreach (ISetupControl sc in setupControls)
            {
                if (sc.Visible)
                {
                    if (!sc.Apply(eh)) result = false;
                }
            }
            return result;
        }

        public void RealtimeValidate()
        {
        }

        /// <summary>
        /// Maps the interface property onto Control.Visible, which is what ReloadControl sets and
        /// Apply reads.
        /// </summary>
        bool ISetupControl.Visible
        {
            get { return Visible; }
            set { Visible = value; }
        }
    }
}
