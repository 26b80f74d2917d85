/*
 * Edits five yes/no velocity-method flags of a data collection configuration through combo boxes
 * bound both ways to a view model. Each combo writes its selected key into the view model when it
 * changes. ViewModelPropertyChanged pushes view model values back to the combos only when they
 * differ. The back button validates the input, shows the error control on failure, saves only if
 * the original values changed and then pops.
 */
using TalteVan.UI.FormsX;
using TalteVan.UI.Mvvm;
using TalteVan.UI.Tools;
using TalteVan.Framework.Configuration;
using TalteVan.Localization;
using System;
using TalteVan.UI.Validation;

namespace TalteVan.UI.Views.DataCollectionConfiguration.VelocityMethods
{
    public class VelocityMethodsView : ViewWithModelBase<VelocityMethodsViewModel>
    {
        private readonly Action _saveAction;

        private ComboBox<bool> _pt2Pt6Pt8;
        private ComboBox<bool> _kreps;
        private ComboBox<bool> _fivePoint;
        private ComboBox<bool> _sixPoint;
        private ComboBox<bool> _multiPoint;

        public VelocityMethodsView(string backButton, Framework.Configuration.DataCollectionConfiguration configuration, Action saveAction) : base(Lang.HH_Configuration_VelocityMethods_Title)
        {
            _saveAction = saveAction;

            // The combos must exist before the view model is assigned, because
            // ViewModelPropertyChanged reads them.
            InitializeComponent(backButton);

            ViewModel = new VelocityMethodsViewModel(configuration);
        }

        public void InitializeComponent(string backButton)
        {
            var scrollBox = AddChild(new ScrollBox());
            var controlPositionIncrementer = new ControlPositionIncrementer(ControlPositionIncrementerType.ScrollBox);

            FocusManager.Add(_pt2Pt6Pt8 = scrollBox.AddChild(new ComboBox<bool>(Lang.HH_Configuration_VelocityMethods_Pt2Pt6Pt8Methods, controlPositionIncrementer.ControlY, 0, new[] {Lang.SS_Common_No, Lang.SS_Common_Yes}, new[] {false, true}, (a, b) => {   ViewModel.Pt2Pt6Pt8 = _pt2Pt6Pt8.SelectedKey; })));
            controlPositionIncrementer.Increment();

            FocusManager.Add(_kreps = scrollBox.AddChild(new ComboBox<bool>(Lang.HH_Configuration_VelocityMethods_KrepsMethods, controlPositionIncrementer.ControlY, 0, new[] { Lang.SS_Common_No, Lang.SS_Common_Yes }, new[] { false, true }, (a, b) => { ViewModel.Kreps = _kreps.SelectedKey; })));
            controlPositionIncrementer.Increment();

            FocusManager.Add(_fivePoint = scrollBox.AddChild(new ComboBox<bool>(Lang.HH_Configuration_VelocityMethods_FivePointMethods, controlPositionIncrementer.ControlY, 0, new[] { Lang.SS_Common_No, Lang.SS_Common_Yes }, new[] { false, true }, (a, b) => { ViewModel.FivePoint = _fivePoint.SelectedKey; })));
            controlPositionIncrementer.Increment();
            
            FocusManager.Add(_sixPoint = scrollBox.AddChild(new ComboBox<bool>(Lang.HH_Configuration_VelocityMethods_SixPointMethods, controlPositionIncrementer.ControlY, 0, new[] { Lang.SS_Common_No, Lang.SS_Common_Yes }, new[] { false, true }, (a, b) => { ViewModel.SixPoint = _sixPoint.SelectedKey; })));
            controlPositionIncrementer.Increment();
            
            FocusManager.Add(_multiPoint = scrollBox.AddChild(new ComboBox<bool>(Lang.HH_Configuration_VelocityMethods_MultiPointMethods, controlPositionIncrementer.ControlY, 0, new[] { Lang.SS_Common_No, Lang.SS_Common_Yes }, new[] { false, true }, (a, b) => { ViewModel.MultiPoint = _multiPoint.SelectedKey; })));
            controlPositionIncrementer.Increment();

            LeftSoftButton = AddChild(new Button(backButton, ButtonType.SoftLeftWithArrow, (a, b) =>
            {
                var originalValuesChanged = CheckOriginalValuesChanged();
                var result = ViewModel.ValidateInput(originalValuesChanged);

                if (result != null)
                {
                    SetErrorControl(result);
                }
                else
                {
                    if (originalValuesChanged)
                    {
                        _saveAction();
                    }

                    View.Navigator.PopView();
                }
            }));
        }

        protected override void ViewModelPropertyChanged(string propertyName)
        {
            // Comparing before assigning means a change made in a combo is not written back to
            // that same combo.
            if (UIUtilities.IsNullOrValue(propertyName, "Pt2Pt6Pt8") && _pt2Pt6Pt8.SelectedKey != ViewModel.Pt2Pt6Pt8) { _pt2Pt6Pt8.SelectedKey = ViewModel.Pt2Pt6Pt8; }
            if (UIUtilities.IsNullOrValue(propertyName, "Kreps") && _kreps.SelectedKey != ViewModel.Kreps)                { _kreps.SelectedKey = ViewModel.Kreps;       }
            if (UIUtilities.IsNullOrValue(propertyName, "FivePoint") && _fivePoint.SelectedKey != ViewModel.FivePoint)    { _fivePoint.SelectedKey = ViewModel.FivePoint;     }
            if (UIUtilities.IsNullOrValue(propertyName, "SixPoint") && _sixPoint.SelectedKey != ViewModel.SixPoint)       { _sixPoint.SelectedKey = ViewModel.SixPoint;       }
            if (UIUtilities.IsNullOrValue(propertyName, "MultiPoint") && _multiPoint.SelectedKey != ViewModel.MultiPoint) { _multiPoint.SelectedKey = ViewModel.MultiPoint;   }
        }
    }
}
