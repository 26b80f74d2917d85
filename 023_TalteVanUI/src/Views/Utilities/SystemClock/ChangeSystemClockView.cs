/*
 * Clock-setting screen: the UTC offset combo box and the date and time text boxes push each change
 * into the view model, and ViewModelPropertyChanged copies values back only when they differ. Set
 * validates and saves, showing the failing field or closing the view.
 */
using System;
using System.Linq;
using TalteVan.Localization;
using TalteVan.UI.FormsX;
using TalteVan.UI.Mvvm;
using TalteVan.UI.Tools;

namespace TalteVan.UI.Views.Utilities.SystemClock
{
    public class ChangeSystemClockView : ViewWithModelBase<ChangeSystemClockViewModel>
    {
        public ChangeSystemClockView() : base(Lang.HH_Utilities_ChangeSystemClock_Title)
        {
            InitializeComponent();
            ViewModel = new ChangeSystemClockViewModel();
        }

        #region -Data Members-
        private ComboBox<TimeSpan> _offsetFromUtc;
        private TextBox _date, _time;
        #endregion

        #region -Methods-
        /// <summary>
        /// Offsets run in quarter hours from v=-48 (-12:00) to v=57 (+14:15); v=-22 gives -5 h -30
        /// min, shown as "-05:30" once the seconds are cut off.
        /// </summary>
        public void InitializeComponent()
        {
            ScrollBox scrollBox = AddChild(new ScrollBox());
            var positions = new ControlPositionIncrementer(ControlPositionIncrementerType.ScrollBox);

            TimeSpan[] timeZoneOffsets = Enumerable.ToArray(Enumerable.Select(Enumerable.Range(-48, 106), v => new TimeSpan(v / 4, v % 4 * 15, 0)));
            FocusManager.Add(_offsetFromUtc = scrollBox.AddChild(new ComboBox<TimeSpan>(Lang.HH_Utilities_ChangeSystemClock_OffsetFromUtc,
                positions.ControlY, ControlWithLabelConfiguration.Left, Enumerable.ToArray(Enumerable.Select(Enumerable.Select(
                    timeZoneOffsets, v => v.ToString()), s => s.Substring(0, s.Length - 3))), timeZoneOffsets, (a, b) =>
                    ViewModel.OffsetFromUtc = _offsetFromUtc.SelectedKey)));
            positions.Increment();

            FocusManager.Add(_date = scrollBox.AddChild(new TextBox(ChangeSystemClockValidation.Date, positions.ControlY,
                ControlWithLabelConfiguration.Left, null, (a, b) => ViewModel.Date = _date.Value)));
            positions.Increment();

            FocusManager.Add(_time = scrollBox.AddChild(new TextBox(ChangeSystemClockValidation.Time, positions.ControlY,
                ControlWithLabelConfiguration.Left, null, (a, b) => ViewModel.Time = _time.Value)));
            positions.Increment();

            LeftSoftButton = AddChild(new Button(Lang.SS_Common_Cancel, ButtonType.SoftLeft, UIUtilities.LoadGlobalImage(
                "Icons/Cancel.png"), 
                (a, b) => View.Navigator.PopView()));

            RightSoftButton = AddChild(new Button(Lang.SS_Common_Set, ButtonType.SoftRight, UIUtilities.LoadGlobalImage(
                "Icons/Ok.png"), (a, b) =>
            {
                var result = ViewModel.ValidateInput(true);
                if (result != null) SetErrorControl(result);
                else View.Navigator.PopView();
            }));
        }

        protected override void ViewModelPropertyChanged(string propertyName)
        {
            if (UIUtilities.IsNullOrValue(propertyName, "Date") && _date.Value != ViewModel.Date)
                _date.Value = ViewModel.Date;
            if (UIUtilities.IsNullOrValue(propertyName, "Time") && _time.Value != ViewModel.Time)
                _time.Value = ViewModel.Time;
            if (UIUtilities.IsNullOrValue(propertyName, "OffsetFromUtc") && _offsetFromUtc.SelectedKey != ViewModel.OffsetFromUtc)
                _offsetFromUtc.SelectedKey = ViewModel.OffsetFromUtc;
        }
        #endregion -Methods-
    }
}
