/*
 * Shows live raw probe data as scrollable chart pages, one per quantity, with a pressure page only
 * when the pressure sensor is in use. Once a sample arrives the restart button appears. After 300
 * velocity points the view replaces itself with a new instance while keeping the probe on.
 */
using TalteVan.Localization;
using TalteVan.UI.FormsX;
using TalteVan.UI.Mvvm;
using View = TalteVan.UI.FormsX.View;

namespace TalteVan.UI.Views.Utilities.RawData
{
    public class RawDataView : ViewWithModelBase<RawDataViewModel>
    {
        public RawDataView()
            : base(Lang.HH_RawData_Title)
        {
            RawDataViewModel viewModel = new RawDataViewModel();
            InitializeComponent(viewModel);
            ViewModel = viewModel;
        }

        public void InitializeComponent(RawDataViewModel viewModel)
        {
            ScrollBox scrollBox = AddChild(new ScrollBox());

            FocusManager.Add(scrollBox.AddChild(new FocusablePageWithChart(0, viewModel.Velocities)));
            FocusManager.Add(scrollBox.AddChild(new FocusablePageWithChart(1, viewModel.Snrs)));
            FocusManager.Add(scrollBox.AddChild(new FocusablePageWithChart(2, viewModel.Temperature)));
            FocusManager.Add(scrollBox.AddChild(new FocusablePageWithChart(3, viewModel.Tilt)));
            FocusManager.Add(scrollBox.AddChild(new FocusablePageWithChart(4, viewModel.BatteryVoltage)));

            if (Framework.FrameworkSettings.UsePressureSensor)
            {
                FocusManager.Add(scrollBox.AddChild(new FocusablePageWithChart(5, viewModel.Pressure)));
            }

            LeftSoftButton = AddChild(new Button(Lang.HH_Utilities_Title, ButtonType.SoftLeftWithArrow, (s, e) => View.Navigator.PopView()));

            RightSoftButton = AddChild(new Button(Lang.SS_Common_Restart, ButtonType.SoftRight, (s, e) => QuickRestart()) { IsVisible = false });
        }

        protected override void ViewModelPropertyChanged(string propertyName)
        {
            // Reacts only once the view model has a sample.
            if (propertyName.IsNullOrValue("Sample") && ViewModel.Sample != null)
            {
                RightSoftButton.IsVisible = true;

                // Below 300 velocity points the view just redraws. At 300 or more it restarts
                // itself, which starts the charts over.
                if (ViewModel.Velocities.Data.Length < 300)
                {
                    NotifyChanged();
                }
                else
                {
                    QuickRestart();
                }
            }
        }

        /// <summary>
        /// The probe must be kept on before the pop, so that the new view continues without
        /// switching the probe off and on.
        /// </summary>
        private void QuickRestart()
        {
            ViewModel.SetKeepProbeOnForQuickRestartOfScreen();
            Navigator.PopView(false);
            Navigator.PushNormalView(new RawDataView(), false);
        }
    }
}
