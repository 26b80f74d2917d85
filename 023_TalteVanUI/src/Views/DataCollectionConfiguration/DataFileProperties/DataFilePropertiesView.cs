/*
 * Shows the editable properties of a data file: site number, site name and operator, plus a
 * discharge equation and a comment in some modes. Each control's change handler pushes its value
 * into DataFilePropertiesViewModel, and ViewModelPropertyChanged copies values back to the
 * controls. On confirmation, DoneClick validates through the view model, calls the caller's save
 * action and then adjusts the navigation stack. The mode decides the title, which controls exist
 * and which soft buttons appear.
 */
using System;
using TalteVan.Framework.Configuration;
using TalteVan.Framework.Data;
using TalteVan.Localization;
using TalteVan.UI.Core;
using TalteVan.UI.FormsX;
using TalteVan.UI.Tools;
using TalteVan.UI.Mvvm;
using TalteVan.UI.Validation;
using TalteVan.UI.Views.Utilities.AutomatedBeamCheck;

namespace TalteVan.UI.Views.DataCollectionConfiguration.DataFileProperties
{
	public class DataFilePropertiesView : ViewWithModelBase<DataFilePropertiesViewModel>
	{
		private TextBox _siteName;

		private TextBox _siteNumber;

		private TextBox _operator;

		private ComboBox<DischargeEquation> _dischargeModeDischargeEquation;

		private TextBox _comment;

		private readonly DataFilePropertiesViewMode _mode;

		private readonly DataFile _dataFile;

		private readonly Action _saveAction;

		/// <summary>
		/// The new-file modes need no data file to be open in AppContext.DataCollectionModel, and
		/// EditFile needs one; either violation throws before any control is built.
		/// </summary>
		public DataFilePropertiesView(DataFilePropertiesViewMode mode, string backButton, DataFile dataFile, Action saveAction)
			: base(mode.IsNewFile() ? Lang.HH_DataCollection_DataFileProperties_TitleCreateNew : Lang.HH_DataCollection_DataFileProperties_Title)
		{
			_mode = mode;
			_saveAction = saveAction;

			if (_mode.IsNewFile() && AppContext.DataCollectionModel.DataFile != null)
				throw new InvalidOperationException();

			if (_mode == DataFilePropertiesViewMode.EditFile && AppContext.DataCollectionModel.DataFile == null)
				throw new InvalidOperationException();

			_dataFile = dataFile;

			// Runs after _mode and _dataFile are set, because it reads both, and before the view
			// model is created, so that property-change callbacks find the controls already built.
			InitializeComponent(backButton);

			ViewModel = new DataFilePropertiesViewModel(_mode, _dataFile);
		}

		/// <summary>
		/// Controls are stacked in a scroll box at Y positions from the incrementer. The discharge
		/// equation box exists only for a new file in Discharge mode, and the comment box is
		/// omitted in EditTemplate, so both fields can stay null. New files get Cancel and OK
		/// buttons; other modes get a single back button that also confirms.
		/// </summary>
		public void InitializeComponent(string backButton)
		{
			var container = AddChild(new ScrollBox());

			var controlPositionIncrementer = new ControlPositionIncrementer(ControlPositionIncrementerType.ScrollBox);

			FocusManager.Add(_siteNumber = container.AddChild(new TextBox(
				DataFilePropertiesValidation.SiteNumber,
				controlPositionIncrementer.ControlY,
				ControlWithLabelConfiguration.Left,
				null,
				(sender, e) => {
					ViewModel.SiteNumber = _siteNumber.Value;
				})));
			controlPositionIncrementer.Increment();

			FocusManager.Add(_siteName = container.AddChild(new TextBox(
				DataFilePropertiesValidation.SiteName,
				controlPositionIncrementer.ControlY,
				ControlWithLabelConfiguration.Left,
				null,
				(sender, e) => {
					ViewModel.SiteName = _siteName.Value;
				})));
			controlPositionIncrementer.Increment();

			FocusManager.Add(_operator = container.AddChild(new TextBox(
				DataFilePropertiesValidation.Operator,
				controlPositionIncrementer.ControlY,
				ControlWithLabelConfiguration.Left,
				null,
				(sender, e) => {
					ViewModel.Operator = _operator.Value;
				})));
			controlPositionIncrementer.Increment();

			if (_mode.IsNewFile() && _dataFile.Configuration.DataCollectionMode == DataCollectionMode.Discharge)
			{
				FocusManager.Add(_dischargeModeDischargeEquation = container.AddChild(new ComboBox<DischargeEquation>(
					Lang.HH_Configuration_Discharge_DischargeEquation,
					controlPositionIncrementer.ControlY,
					ControlWithLabelConfiguration.Left,
				(sender, e) =>
				{
					ViewModel.DischargeModeDischargeEquation = _dischargeModeDischargeEquation.SelectedKey;
				})));
				controlPositionIncrementer.Increment();
			}

			if (_mode != DataFilePropertiesViewMode.EditTemplate)
			{
				FocusManager.Add(_comment = container.AddChild(new TextBox(
					DataFilePropertiesValidation.Comment,
					controlPositionIncrementer.ControlY,
					ControlWithLabelConfiguration.Left,
					null,
					(sender, e) => {
						ViewModel.Comment = _comment.Value;
					})));
				controlPositionIncrementer.Increment();
			}

			if (!_mode.IsNewFile())
			{
				LeftSoftButton = AddChild(new Button(
					backButton,
					ButtonType.SoftLeftWithArrow,
					(sender, e) => {
						DoneClick();
					}));
			}
			else
			{
				LeftSoftButton = AddChild(new Button(
					Lang.SS_Common_Cancel,
					ButtonType.SoftLeft,
					UIUtilities.LoadGlobalImage("Icons/Cancel.png"),
					(sender, e) => {
						Navigator.PopView();
					}));

				RightSoftButton = AddChild(new Button(
					Lang.SS_Common_Ok,
					ButtonType.SoftRight,
					UIUtilities.LoadGlobalImage("Icons/Ok.png"),
					(sender, e) => {
						DoneClick();
					}));
			}
		}

		/// <summary>
		/// The "changed" flag goes into the validation, and any result that is not null marks the
		/// offending control and stops without saving.
		/// </summary>
		private void DoneClick()
		{
			var originalValuesChanged = CheckOriginalValuesChanged();

			var validationResult = ViewModel.ValidateInput(originalValuesChanged);
			if (validationResult != null)
			{
				SetErrorControl(validationResult);
				return;
			}

			if (!_mode.IsNewFile())
			{
				// Existing files and templates are saved only when a value actually changed, and
				// the view closes either way.
				if (originalValuesChanged)
					_saveAction();

				Navigator.PopView();
				return;
			}

			// A new file is always saved before navigation continues.
			_saveAction();

			var isNewDataFile = _mode.IsNewFile();

			if (!isNewDataFile)
			{
				Navigator.PushNormalView(UIUtilities.CreateAppropriateDataCollectionView());
			}
			else
			{
				// For a new file, the automated beam check popup is shown, and the data-collection
				// view is inserted behind it as an invisible view at position 1.
				Navigator.PushPopupView(new AutomatedBeamCheckView(false, Lang.SS_Common_Skip));
				Navigator.AddInvisibleNormalView(UIUtilities.CreateAppropriateDataCollectionView(), 1);
			}
			Navigator.RemoveInvisibleView(isNewDataFile ? 2 : 1);
			Navigator.RemoveInvisibleView(isNewDataFile ? 2 : 1);
			Navigator.RemoveInvisibleView(isNewDataFile ? 2 : 1);
		}

		/// <summary>
		/// Each value is copied only when the property name check passes and the control differs
		/// from the view model, which leaves unchanged controls alone.
		/// </summary>
		protected override void ViewModelPropertyChanged(string propertyName)
		{
			if (propertyName.IsNullOrValue("SiteNumber") && _siteNumber.Value != ViewModel.SiteNumber)
			{
				_siteNumber.Value = ViewModel.SiteNumber;
			}

			if (propertyName.IsNullOrValue("SiteName") && _siteName.Value != ViewModel.SiteName)
			{
				_siteName.Value = ViewModel.SiteName;
			}

			if (propertyName.IsNullOrValue("Operator") && _operator.Value != ViewModel.Operator)
			{
				_operator.Value = ViewModel.Operator;
			}

			// This control and the comment box exist only in some modes, so each is checked for
			// null first.
			if (_dischargeModeDischargeEquation != null && propertyName.IsNullOrValue("DischargeModeDischargeEquation") && _dischargeModeDischargeEquation.SelectedKey != ViewModel.DischargeModeDischargeEquation)
			{
				_dischargeModeDischargeEquation.SelectedKey = ViewModel.DischargeModeDischargeEquation;
			}

			if (_comment != null && propertyName.IsNullOrValue("Comment") && _comment.Value != ViewModel.Comment)
			{
				_comment.Value = ViewModel.Comment;
			}
		}
	}
}
