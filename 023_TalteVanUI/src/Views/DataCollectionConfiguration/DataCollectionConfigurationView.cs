/*
 * Builds a scrollable list of large buttons, each pushing a settings view that edits the same
 * DataFile or its Configuration and gets the same save action. One position incrementer gives each
 * button its Y position and shortcut key and is advanced after every button, so buttons stack in
 * the order they are added.
 */
namespace TalteVan.UI.Views.DataCollectionConfiguration
{
    using System;
    using System.Collections.Generic;

    using TalteVan.Framework.Configuration;
    using TalteVan.Framework.Data;
    using TalteVan.Framework.Device;
    using TalteVan.Localization;
    using TalteVan.UI.FormsX;
    using TalteVan.UI.Tools;
    using TalteVan.UI.Views.DataCollectionConfiguration.DischargeSettings;
    using TalteVan.UI.Views.DataCollectionConfiguration.VelocityMethods;

    using DataFilePropertiesView = TalteVan.UI.Views.DataCollectionConfiguration.DataFileProperties.DataFilePropertiesView;
    using DataFilePropertiesViewMode = TalteVan.UI.Views.DataCollectionConfiguration.DataFileProperties.DataFilePropertiesViewMode;
    using DataCollectionSettingsView = TalteVan.UI.Views.DataCollectionConfiguration.DataCollectionSettings.DataCollectionSettingsView;
    using QualityControlSettingsView = TalteVan.UI.Views.DataCollectionConfiguration.QualityControlSettings.QualityControlSettingsView;

    public sealed class DataCollectionConfigurationView : View
    {
        private readonly DataFile _dataFile;
        private readonly Action _saveAction;
        private readonly List<Button> _contextMenuItems;

        /// <summary>
        /// Chains to the full constructor with no context menu items, so no right soft menu is
        /// created.
        /// </summary>
        public DataCollectionConfigurationView(String title, String backButton, Boolean isTemplate, DataFile dataFile, Action saveAction)
            : this(title, backButton, isTemplate, dataFile, saveAction, null)
        {
        }

        public DataCollectionConfigurationView(String title, String backButton, Boolean isTemplate, DataFile dataFile, Action saveAction, List<Button> contextMenuItems)
            : base(title)
        {
            this._dataFile = dataFile;
            this._saveAction = saveAction;
            this._contextMenuItems = contextMenuItems;
            // Runs last because InitializeComponent reads the fields assigned above.
            this.InitializeComponent(backButton, isTemplate);
        }

        /// <summary>
        /// The Discharge button appears only in Discharge mode, and the velocity methods button
        /// only when that mode is combined with isTemplate.
        /// </summary>
        public void InitializeComponent(String backButton, Boolean isTemplate)
        {
            var scrollBox = this.AddChild(new ScrollBox());
            var positionIncrementer = new ControlPositionIncrementer(ControlPositionIncrementerType.ScrollBox);

            // button: DataFileProperties
            FocusManager.Add(scrollBox.AddChild(new Button(
                Lang.HH_DataCollection_DataFileProperties_Title,
                ButtonType.Large,
                positionIncrementer.ControlY,
                positionIncrementer.ShortcutKey,
                UIUtilities.LoadLocalImage(this, "DataFileProperties.png"),
                (a, b) => Navigator.PushNormalView(new DataFilePropertiesView(isTemplate ? DataFilePropertiesViewMode.EditTemplate : DataFilePropertiesViewMode.EditFile, this.Title, this._dataFile, this._saveAction)))));
            positionIncrementer.Increment();

            // button: Data Collection
            FocusManager.Add(scrollBox.AddChild(new Button(
                Lang.HH_Configuration_DataCollection_Title,
                ButtonType.Large,
                positionIncrementer.ControlY,
                positionIncrementer.ShortcutKey,
                UIUtilities.LoadLocalImage(this, "DataCollection.png"),
                (a, b) => Navigator.PushNormalView(new DataCollectionSettingsView(this.Title, this._dataFile.Configuration, this._saveAction)))));
            positionIncrementer.Increment();

            // button: Quality Control
            FocusManager.Add(scrollBox.AddChild(new Button(
                Lang.HH_Configuration_QualityControl_Title,
                ButtonType.Large,
                positionIncrementer.ControlY,
                positionIncrementer.ShortcutKey,
                UIUtilities.LoadLocalImage(this, "QualityControl.png"),
                (a, b) => Navigator.PushNormalView(new QualityControlSettingsView(this.Title, this._dataFile.Configuration, this._saveAction)))));
            positionIncrementer.Increment();

            if (this._dataFile.Configuration.DataCollectionMode == DataCollectionMode.Discharge)
            {
                // button:  Discharge
                FocusManager.Add(scrollBox.AddChild(new Button(
                    Lang.HH_Configuration_Discharge_Title,
                    ButtonType.Large,
                    positionIncrementer.ControlY,
                    positionIncrementer.ShortcutKey,
                    UIUtilities.LoadGlobalImage("Icons/DischargeMode.png"),
                    (a, b) => Navigator.PushNormalView(new DischargeSettingsView(this.Title, isTemplate, this._dataFile.Configuration, this._saveAction)))));
                positionIncrementer.Increment();

                if (isTemplate == true)
                {
                    // button: Velocity Settings
                    FocusManager.Add(scrollBox.AddChild(new Button(
                        Lang.HH_Configuration_VelocityMethods_Title,
                        ButtonType.Large,
                        positionIncrementer.ControlY,
                        positionIncrementer.ShortcutKey,
                        UIUtilities.LoadLocalImage(this, "DischargeMethods.png"),
                        (a, b) => Navigator.PushNormalView(new VelocityMethodsView(this.Title, this._dataFile.Configuration, this._saveAction)))));
                    positionIncrementer.Increment();
                }
            }

            this.LeftSoftButton = this.AddChild(new Button(backButton, ButtonType.SoftLeftWithArrow, (a, b) => Navigator.PopView()));

            if (this._contextMenuItems != null)
            {
                this.Menu = new Menu(this, ButtonType.SoftRight);
                foreach (var item in this._contextMenuItems)
                {
                    this.Menu.FocusManager.Add(this.Menu.AddChild(item));
                }
            }
        }
    }
}
