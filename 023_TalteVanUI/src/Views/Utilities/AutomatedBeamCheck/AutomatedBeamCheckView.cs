/*
 * Runs an automated beam check screen. Five chart pages bound to the view model's series stay
 * hidden in a scroll box until the model reports it has started, and then they replace the
 * instructions label. Each change to the collected data refreshes the view. Once at least 20
 * samples arrive, a single results page shows the warnings analysis, and the right soft button can
 * then save that analysis with the data into the open data file.
 */
using System.Drawing;
using System.Linq;
using TalteVan.Framework;
using TalteVan.Framework.Data;
using TalteVan.Framework.Data.Calculations;
using TalteVan.Localization;
using TalteVan.UI.Core;
using TalteVan.UI.FormsX;
using TalteVan.UI.Mvvm;

namespace TalteVan.UI.Views.Utilities.AutomatedBeamCheck
{
    public class AutomatedBeamCheckView : ViewWithModelBase<AutomatedBeamCheckViewModel>
    {
        public AutomatedBeamCheckView() : this(false, Lang.SS_Common_Cancel) { }

        public AutomatedBeamCheckView(string cancelButtonText) : this(false, cancelButtonText) { }

        public AutomatedBeamCheckView(bool autoStart, string cancelButtonText) :
            base(Lang.HH_AutomatedBeamCheck_Title)
        {
            _cancelButtonText = cancelButtonText;
            var viewModel = new AutomatedBeamCheckViewModel();
            InitializeComponent(viewModel);
            ViewModel = viewModel;

            // Start runs after InitializeComponent and the ViewModel assignment, so the controls
            // and model it touches already exist.
            if (autoStart)
            {
                ViewModel.Start();
            }
        }

        /// <summary>
        /// Chart pages take focus indices 0 to 4, and the results page added later takes 5. Start
        /// replaces this view with a fresh auto-starting one, so a restart begins from empty data.
        /// The right button only closes the view when there are no results yet or no data file is
        /// open. Otherwise it saves the beam check, adds its summary and saves the data file.
        /// </summary>
        public void InitializeComponent(AutomatedBeamCheckViewModel viewModel)
        {
            _scrollBox = AddChild(new ScrollBox { IsVisible = false });
            FocusManager.Add(_scrollBox.AddChild(new FocusablePageWithChart(0, viewModel.Snrs)));
            FocusManager.Add(_scrollBox.AddChild(new FocusablePageWithChart(1, viewModel.NoiseLevel)));
            FocusManager.Add(_scrollBox.AddChild(new FocusablePageWithChart(2, viewModel.PeakLevel)));
            FocusManager.Add(_scrollBox.AddChild(new FocusablePageWithChart(3, viewModel.PeakPosition)));
            FocusManager.Add(_scrollBox.AddChild(new FocusablePageWithChart(4, viewModel.Temperature)));

            _instructionsLabel = AddChild(new Label(new Rectangle(20, 44, Frame.Width - 40,
                Frame.Height - 34 - 34 - 20))
            {
                Text = Lang.HH_AutomatedBeamCheck_Instructions,
                VerticalAlignment = VerticalAlignment.Top
            });

            LeftSoftButton = AddChild(new Button(Lang.SS_Common_Start, ButtonType.SoftLeft,
                delegate
                {
                    View.Navigator.PopView(false);
                    View.Navigator.PushPopupView(new AutomatedBeamCheckView(true, _cancelButtonText), false);
                }));

            RightSoftButton = AddChild(new Button(_cancelButtonText, ButtonType.SoftRight, delegate
            {
                if (_resultsPage == null)
                {
                    View.Navigator.PopView();
                    return;
                }

                if (AppContext.DataCollectionModel.DataFile == null)
                {
                    View.Navigator.PopView();
                    return;
                }

                using (new SlowOperation())
                {
                    View.Navigator.PopView(true);

                    var beamCheck = new Framework.Data.BeamCheck(System.Guid.NewGuid(), FrameworkSettings.GetHandheldInfo(),
                        ViewModel.ProbeInfo, ViewModel.CollectedData, _warnings);
                    AppContext.DataCollectionModel.BeamChecksSaveData(beamCheck);

                    AppContext.DataCollectionModel.DataFile.BeamChecks.Add(new BeamCheckSummary(beamCheck));
                    AppContext.DataCollectionModel.DataFileSave();
                }
            }));
        }

        protected override void ViewModelPropertyChanged(string propertyName)
        {
            // A null property name counts as a change to every property.
            if (UIUtilities.IsNullOrValue(propertyName, nameof(AutomatedBeamCheckViewModel.Started)) &&
                ViewModel.Started)
            {
                LeftSoftButton.Text = Lang.SS_Common_Restart;
                _instructionsLabel.IsVisible = false;
                _scrollBox.IsVisible = true;
            }

            if (UIUtilities.IsNullOrValue(propertyName, nameof(AutomatedBeamCheckViewModel.CollectedData)))
            {
                NotifyChanged();

                // The _resultsPage check makes this block run once, so later samples refresh the
                // view but never reanalyze or add pages.
                if (ViewModel.CollectedData.Count >= 20 && _resultsPage == null)
                {
                    AppContext.HardwareManager.Beep(true);
                    RightSoftButton.Text = Lang.SS_Common_Done;

                    FocusManager.Add(_resultsPage = _scrollBox.AddChild(new FocusablePage(5)));

                    // With no data file open, the SNR threshold falls back to 10.
                    _warnings = CalculationsHelper.AnalyzeBeamCheckData(AppContext.DataCollectionModel.DataFile == null
                            ? 10d
                            : AppContext.DataCollectionModel.DataFile.Configuration.QualityControl.SnrThreshold,
                        ViewModel.CollectedData, ViewModel.ProbeInfo);

                    if (_warnings == QualityControlWarnings.None)
                    {
                        _resultsPage.AddChild(
                            new Label(UIConstants.DefaultScrollArea)
                            {
                                Frame = new Rectangle(0, 0, _resultsPage.Frame.Width, _resultsPage.Frame.Height),
                                Text = Lang.HH_AutomatedBeamCheck_AutomatedBeamCheckTestPassed
                            });
                    }
                    else
                    {
                        // Each warning flag becomes a one-column row of its translated text.
                        _resultsPage.AddChild(
                            new Table(_warnings.ToList().Select(w => new[] { w.Translate() }).ToArray(), false,
                                new[] { Lang.SS_Common_Warnings })
                            {
                                Frame = new Rectangle(0, 0, _resultsPage.Frame.Width,
                                    _resultsPage.Frame.Height)
                            });
                    }

                    FocusManager.FocusedControl = _resultsPage;
                }
            }
        }

        private readonly string _cancelButtonText;
        private ScrollBox _scrollBox;
        private FocusablePage _resultsPage;
        private Label _instructionsLabel;
        /// <summary>
        /// Stays None until the analysis runs, and the Done handler stores it with the beam check.
        /// </summary>
        private QualityControlWarnings _warnings;
    }
}
