/*
 * Form for adding or editing one supplemental data record. A null record means add mode: a fresh
 * record is created and Cancel and OK buttons are shown, while an existing record gets a single
 * back button that also saves. Each text box writes its value into the view model when it changes,
 * and ViewModelPropertyChanged copies model values back into the boxes. Finishing validates the
 * input; if values changed, the record is removed (when editing), added again, the data file saved
 * and the caller notified before the view closes.
 */
using System;
using TalteVan.Framework.Data;
using TalteVan.Localization;
using TalteVan.UI.Core;
using TalteVan.UI.FormsX;
using TalteVan.UI.Mvvm;
using TalteVan.UI.Tools;
using TalteVan.UI.Validation;

namespace TalteVan.UI.Views.DataCollection.Discharge.SupplementalData
{
    public class SupplementalDataRecordView : ViewWithModelBase<SupplementalDataRecordViewModel>
    {
        private TextBox _date;
        private TextBox _time;
        private TextBox _gaugeHeight;
        private TextBox _ratedDischarge;
        private TextBox _temperature;
        private TextBox _salinity;
        private TextBox _comment;

        /// <summary>
        /// Fixed at construction; chooses both the title and the soft button layout.
        /// </summary>
        private readonly bool _isNew;
        private readonly SupplementalDataRecord _record;
        private readonly Action<SupplementalDataRecord> _recordSavedNotification;

        public SupplementalDataRecordView(SupplementalDataRecord record, Action<SupplementalDataRecord> recordSavedNotification)
            : base(record == null ? Lang.HH_DataCollection_SupplementalData_Add_Title : Lang.HH_DataCollection_SupplementalData_Edit_Title)
        {
            _isNew = record == null;
            // From here on the record is never null, so the view model and the save path can use
            // it directly.
            _record = record ?? new SupplementalDataRecord();
            _recordSavedNotification = recordSavedNotification;
            // Controls are built before the view model is assigned; their change handlers only
            // read ViewModel when they fire.
            InitializeComponent();
            ViewModel = new SupplementalDataRecordViewModel(_record);
        }
        public void InitializeComponent()
        {
            // Input fields.
            var scrollBox = AddChild(new ScrollBox());
            var controlY = new ControlPositionIncrementer(ControlPositionIncrementerType.ScrollBox);
            FocusManager.Add(_date = scrollBox.AddChild(new TextBox(SupplementalDataRecordValidation.Date, controlY.ControlY, ControlWithLabelConfiguration.Left, null, (a, b) => ViewModel.Date = _date.Value)));
            controlY.Increment();
            FocusManager.Add(_time = scrollBox.AddChild(new TextBox(SupplementalDataRecordValidation.Time, controlY.ControlY, ControlWithLabelConfiguration.Left, null, (a, b) => ViewModel.Time = _time.Value)));
            controlY.Increment();
            FocusManager.Add(_gaugeHeight = scrollBox.AddChild(new TextBox(SupplementalDataRecordValidation.GaugeHeight, controlY.ControlY, ControlWithLabelConfiguration.Left, null, (a, b) => ViewModel.GaugeHeight = _gaugeHeight.Value)));
            controlY.Increment();
            FocusManager.Add(_ratedDischarge = scrollBox.AddChild(new TextBox(SupplementalDataRecordValidation.RatedDischarge, controlY.ControlY, ControlWithLabelConfiguration.Left, null, (a, b) => ViewModel.RatedDischarge = _ratedDischarge.Value)));
            controlY.Increment();
            FocusManager.Add(_temperature = scrollBox.AddChild(new TextBox(SupplementalDataRecordValidation.Temperature, controlY.ControlY, ControlWithLabelConfiguration.Left, null, (a, b) => ViewModel.Temperature = _temperature.Value)));
            controlY.Increment();
            FocusManager.Add(_salinity = scrollBox.AddChild(new TextBox(SupplementalDataRecordValidation.Salinity, controlY.ControlY, ControlWithLabelConfiguration.Left, null, (a, b) => ViewModel.Salinity = _salinity.Value)));
            controlY.Increment();
            FocusManager.Add(_comment = scrollBox.AddChild(new TextBox(SupplementalDataRecordValidation.Comment, controlY.ControlY, ControlWithLabelConfiguration.Left, null, (a, b) => ViewModel.Comment = _comment.Value)));
            controlY.Increment();

            // Soft buttons.
            if (!_isNew)
            {
                LeftSoftButton = AddChild(new Button(Lang.HH_DataCollection_Title, ButtonType.SoftLeftWithArrow, (a, b) => DoneClick()));
            }
            else
            {
                LeftSoftButton = AddChild(new Button(Lang.SS_Common_Cancel, ButtonType.SoftLeft, UIUtilities.LoadGlobalImage("Icons/Cancel.png"),
                                                     (a, b) => Navigator.PopView()));

                RightSoftButton = AddChild(new Button(Lang.SS_Common_Ok, ButtonType.SoftRight, UIUtilities.LoadGlobalImage("Icons/Ok.png"),
                                                      (a, b) => DoneClick()));
            }
        }

        private void DoneClick()
        {
            // The change flag is passed to validation and also decides whether anything gets
            // saved.
            bool valuesChanged = CheckOriginalValuesChanged();
            IValidationResult validationResult = ViewModel.ValidateInput(valuesChanged);

            // A non-null result means invalid input: the offending control is marked and the view
            // stays open.
            if (validationResult != null)
            {
                SetErrorControl(validationResult);
                return;
            }
            // Unchanged input simply closes the view without saving or notifying the caller.
            if (valuesChanged)
            {
                // Remove existing one first if editing.
                if (!_isNew)
                    AppContext.DataCollectionModel.DataFile.SupplementalData.Remove(_record);

                AppContext.DataCollectionModel.DataFile.AddSupplementalDataRecord(_record);
                AppContext.DataCollectionModel.DataFileSave();
                _recordSavedNotification(_record);
            }
            Navigator.PopView();
        }

        /// <summary>
        /// Each box is written only when it differs from the model, so a change that came from the
        /// box itself is not written back.
        /// </summary>
        protected override void ViewModelPropertyChanged(string propertyName)
        {
            if (UIUtilities.IsNullOrValue(propertyName, "Date") && _date.Value != ViewModel.Date)
                _date.Value = ViewModel.Date;

            if (UIUtilities.IsNullOrValue(propertyName, "Time") && _time.Value != ViewModel.Time)
                _time.Value = ViewModel.Time;

            if (UIUtilities.IsNullOrValue(propertyName, "GaugeHeight") && _gaugeHeight.Value != ViewModel.GaugeHeight)
                _gaugeHeight.Value = ViewModel.GaugeHeight;

            if (UIUtilities.IsNullOrValue(propertyName, "RatedDischarge") && _ratedDischarge.Value != ViewModel.RatedDischarge)
                _ratedDischarge.Value = ViewModel.RatedDischarge;

            if (UIUtilities.IsNullOrValue(propertyName, "Temperature") && _temperature.Value != ViewModel.Temperature)
                _temperature.Value = ViewModel.Temperature;

            if (UIUtilities.IsNullOrValue(propertyName, "Salinity") && _salinity.Value != ViewModel.Salinity)
                _salinity.Value = ViewModel.Salinity;

            if (UIUtilities.IsNullOrValue(propertyName, "Comment") && _comment.Value != ViewModel.Comment)
                _comment.Value = ViewModel.Comment;
        }
    }
}
