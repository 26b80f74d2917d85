/*
 * Lets the user edit five quality-control thresholds of a data-collection configuration in a
 * scrolling form and saves them on leaving. Each text box writes its value into the view model on
 * change, and ViewModelPropertyChanged copies a model value back into its box only when the two
 * differ. The back button validates through the view model and, on failure, passes the result to
 * SetErrorControl and stays. Otherwise it calls the save action, only when
 * CheckOriginalValuesChanged reports a change, and then pops the view.
 */
using System;
using TalteVan.Framework.Configuration;
using TalteVan.Localization;
using TalteVan.UI.FormsX;
using TalteVan.UI.Mvvm;
using TalteVan.UI.Tools;
using TalteVan.UI.Validation;

namespace TalteVan.UI.Views.DataCollectionConfiguration.QualityControlSettings
{
	public class QualityControlSettingsView : ViewWithModelBase<QualityControlSettingsViewModel>
	{
		private readonly Action _saveAction;
		private TextBox _snrThreshold;
		private TextBox _stdErrorThreshold;
		private TextBox _spikeThreshold;
		private TextBox _velocityAngleForWarning;
		private TextBox _tiltAngleForWarning;

		public QualityControlSettingsView(string backButton, TalteVan.Framework.Configuration.DataCollectionConfiguration configuration, Action saveAction)
			: base(Lang.HH_Configuration_QualityControl_Title)
		{
			_saveAction = saveAction;

			// The form is built before ViewModel is assigned, so the text box fields already exist
			// if ViewModelPropertyChanged runs during that assignment.
			InitializeComponent(backButton);
			ViewModel = new QualityControlSettingsViewModel(configuration);
		}

		public void InitializeComponent(string backButton)
		{
			ControlPositionIncrementer incrementer = new ControlPositionIncrementer(ControlPositionIncrementerType.ScrollBox);

			ScrollBox scrollBox = AddChild(new ScrollBox());

			FocusManager.Add(_snrThreshold = scrollBox.AddChild(new TextBox(
				QualityControlSettingsValidation.SnrThreshold,
				incrementer.ControlY,
				ControlWithLabelConfiguration.Left,
				Lang.SS_Common_Disabled,
				(s, e) => ViewModel.SnrThreshold = _snrThreshold.Value)));

			incrementer.Increment();

			FocusManager.Add(_stdErrorThreshold = scrollBox.AddChild(new TextBox(
				QualityControlSettingsValidation.StdErrorThreshold,
				incrementer.ControlY,
				ControlWithLabelConfiguration.Left,
				Lang.SS_Common_Disabled,
				(s, e) => ViewModel.StdErrorThreshold = _stdErrorThreshold.Value)));

			incrementer.Increment();

			FocusManager.Add(_spikeThreshold = scrollBox.AddChild(new TextBox(
				QualityControlSettingsValidation.SpikeThreshold,
				incrementer.ControlY,
				ControlWithLabelConfiguration.Left,
				Lang.SS_Common_Disabled,
				(s, e) => ViewModel.SpikeThreshold = _spikeThreshold.Value)));

			incrementer.Increment();

			FocusManager.Add(_velocityAngleForWarning = scrollBox.AddChild(new TextBox(
				QualityControlSettingsValidation.VelocityAngleForWarning,
				incrementer.ControlY,
				ControlWithLabelConfiguration.Left,
				Lang.SS_Common_Disabled,
				(s, e) => ViewModel.VelocityAngleForWarning = _velocityAngleForWarning.Value)));

			incrementer.Increment();

			FocusManager.Add(_tiltAngleForWarning = scrollBox.AddChild(new TextBox(
				QualityControlSettingsValidation.TiltAngleForWarning,
				incrementer.ControlY,
				ControlWithLabelConfiguration.Left,
				Lang.SS_Common_Disabled,
				(s, e) => ViewModel.TiltAngleForWarning = _tiltAngleForWarning.Value)));

			incrementer.Increment();


			LeftSoftButton = AddChild(new Button(backButton,
				ButtonType.SoftLeftWithArrow,
				(s, e) =>
				{
					bool originalValuesChanged = CheckOriginalValuesChanged();

					IValidationResult validationResult = ViewModel.ValidateInput(originalValuesChanged);
					if (validationResult != null)
						SetErrorControl(validationResult);
					else
					{
						if (originalValuesChanged)
							_saveAction();
						View.Navigator.PopView();
					}
				}));
		}

		protected override void ViewModelPropertyChanged(string propertyName)
		{
			if (UIUtilities.IsNullOrValue(propertyName, "SnrThreshold") && _snrThreshold.Value != ViewModel.SnrThreshold)
				_snrThreshold.Value = ViewModel.SnrThreshold;
			if (UIUtilities.IsNullOrValue(propertyName, "StdErrorThreshold") && _stdErrorThreshold.Value != ViewModel.StdErrorThreshold)
				_stdErrorThreshold.Value = ViewModel.StdErrorThreshold;
			if (UIUtilities.IsNullOrValue(propertyName, "SpikeThreshold") && _spikeThreshold.Value != ViewModel.SpikeThreshold)
				_spikeThreshold.Value = ViewModel.SpikeThreshold;
			if (UIUtilities.IsNullOrValue(propertyName, "VelocityAngleForWarning") && _velocityAngleForWarning.Value != ViewModel.VelocityAngleForWarning)
				_velocityAngleForWarning.Value = ViewModel.VelocityAngleForWarning;
			if (UIUtilities.IsNullOrValue(propertyName, "TiltAngleForWarning") && _tiltAngleForWarning.Value != ViewModel.TiltAngleForWarning)
				_tiltAngleForWarning.Value = ViewModel.TiltAngleForWarning;
		}
	}
}
