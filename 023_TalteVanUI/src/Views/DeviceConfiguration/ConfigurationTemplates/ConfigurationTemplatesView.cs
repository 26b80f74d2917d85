/*
 * Shows the saved configuration templates of one data collection mode as a one-column table, or a
 * notice label when there are none. Select loads a template and opens it in the configuration
 * view, together with Rename and Delete buttons and a save callback; Backspace asks to delete it.
 * The right soft button opens the new-template popup unless 100 or more templates already exist.
 * Every change ends in RefreshData, which rebuilds the table from a fresh listing and can restore
 * a selection by name or by index.
 */
using System;
using System.Linq;
using System.Drawing;
using System.Collections.Generic;
using TalteVan.UI.FormsX;
using TalteVan.Framework.Data;
using TalteVan.Framework.Device;
using TalteVan.Framework.Configuration;
using TalteVan.UI.Core;
using TalteVan.UI.Tools;
using TalteVan.UI.Views.DataCollectionConfiguration;
using TalteVan.Framework.Utilities;
using TalteVan.UI.Views.DeviceConfiguration.ConfigurationTemplates.NewConfigurationTemplate;
using TalteVan.UI.Views.DeviceConfiguration.ConfigurationTemplates.RenameConfigurationTemplate;

namespace TalteVan.UI.Views.DeviceConfiguration.ConfigurationTemplates
{
    public sealed class ConfigurationTemplatesView : View
    {
        readonly DataCollectionMode _templateType;
        Label _noTemplatesLabel;
        Table _table;

        /// <summary>
        /// The title joins the translated mode name with the templates caption.
        /// </summary>
        public ConfigurationTemplatesView(DataCollectionMode templateType)
            : base(templateType.Translate() + " " + Localization.Lang.HH_ConfigurationTemplates_Templates)
        {
            _templateType = templateType;
            InitializeComponent();
        }
        
        public void InitializeComponent()
        {
            RefreshData();
            
            LeftSoftButton = AddChild(new Button(Localization.Lang.HH_DeviceConfiguration_BackButton, ButtonType.SoftLeftWithArrow, delegate { Navigator.PopView(); }));

            RightSoftButton = AddChild(new Button(Localization.Lang.HH_ConfigurationTemplates_NewTemplate_Title, ButtonType.SoftRight, delegate
                {
                    var templates = ConfigurationTemplatesManager.GetExistingTemplates(_templateType, false);
                    if (templates.Length >= 100)
                    {
                        Navigator.PushPopupView(new MessageBox(Localization.Lang.HH_ConfigurationTemplates_MaxNumberOfTemplatesReached,
                            Localization.Lang.SS_Common_Error));
                        return;
                    }
                    Navigator.PushPopupView(new NewConfigurationTemplateView(_templateType));
                }));
        }
        

        public void RefreshData()
        { 
            RefreshData(null, -1); 
        }


        /// <summary>
        /// A non-null selectedTemplate overrides selectedRowIndex; a name that is not found, or an
        /// index outside the new list, leaves no row selected.
        /// </summary>
        public void RefreshData(string selectedTemplate, int selectedRowIndex)
        {
            // The table and the empty-list label are both cleared and nulled first, because either
            // may exist from the previous refresh and only one of them is built again.
            if (_table != null)
            {
                FocusManager.Remove(_table);
                RemoveChild(_table);
                _table = null;
            }
            if (_noTemplatesLabel != null)
            {
                RemoveChild(_noTemplatesLabel);
                _noTemplatesLabel = null;
            }


            var templates = ConfigurationTemplatesManager.GetExistingTemplates(_templateType, false);

            // With no templates only the label is added and the method returns, so _table stays
            // null and no key handler exists.
            if (!templates.Any())
            {
                _noTemplatesLabel = AddChild(new Label(new Rectangle(20, 44, Frame.Width - 40, Frame.Height - 34 - 10))
                {
                    Text = Localization.Lang.HH_ConfigurationTemplates_NoExistingTemplates,
                    VerticalAlignment = VerticalAlignment.Top
                });
                return;
            }
            var data = templates.Select(templateName => new[] { templateName }).ToArray();
            FocusManager.Add(_table = AddChild(new Table(data, false)));
            _table.TableRowKeyPressed = delegate (object sender, TableRowKeyPressedEventArgs e)
               {
                    // data and templates come from the same listing, so the row index picks the
                    // template name shown on that row.
                    var templateName = data[e.Row][0];
                    if (e.Key == KeypadKey.Select)
                    {
                        DataFile configuration;
                        try { configuration = ConfigurationTemplatesManager.Load(_templateType, templateName); }
                        catch (Exception threadException)
                        {
                            // Uncommon exceptions propagate; a common one is treated as a
                            // corrupted template, which is reported, deleted and dropped from the
                            // list by a refresh.
                            if (!TalteVan.Globals.GlobalUtilities.IsCommonException(threadException)) throw;
                            Navigator.PushPopupView(new MessageBox(Localization.Lang.HH_ConfigurationTemplates_CorruptedTemplateRemoved,
                                                      Localization.Lang.SS_Common_Error));
                            ConfigurationTemplatesManager.DeleteTemplate(_templateType, templateName);
                            RefreshData();
                            return;
                        }
                        var popupTopButtons = new List<Button>();
                        // Rename and Delete get consecutive menu positions and shortcut keys from
                        // the incrementer, which is advanced after each button, and they are
                        // handed to the configuration view rather than shown here.
                        var incrementer = new ControlPositionIncrementer(ControlPositionIncrementerType.Menu); //we will add it directly, not into the scroll box as it is scrolled down by default
                        popupTopButtons.Add(new Button(Localization.Lang.SS_Common_Rename, ButtonType.Type6, incrementer.ControlY, incrementer.ShortcutKey,
                            delegate { Navigator.PushPopupView(new RenameConfigurationTemplateView(_templateType, templateName)); }));
                        incrementer.Increment();
                        
                        popupTopButtons.Add(new Button(Localization.Lang.SS_Common_Delete, ButtonType.Type6, incrementer.ControlY, incrementer.ShortcutKey,
                                                       delegate {
                            Navigator.PushPopupView(new MessageBox(
                                Localization.Lang.HH_ConfigurationTemplates_DeleteConfirmation + ": " + templateName,
                                Localization.Lang.SS_Common_Confirmation,
                                MessageBoxButtonType.Cancel,
                                MessageBoxButtonType.Delete,
                                delegate (object messageBoxSender, MessageBoxEventArgs messageBoxEvent)
                                {
                                    if (messageBoxEvent.ButtonType != MessageBoxButtonType.Delete) return;
                                    ConfigurationTemplatesManager.DeleteTemplate(_templateType, templateName);
                                    // The old position of the deleted template is reselected,
                                    // which lands on the next template. Deleting B from A, B, C
                                    // selects C at row 1, while deleting C gives row 2, beyond the
                                    // two rows left, so nothing is selected.
                                    RefreshData(null, Array.IndexOf(templates, templateName));
                                    Navigator.PopView();
                                }));
                        }));
                        incrementer.Increment();

                        Navigator.PushNormalView(new DataCollectionConfigurationView(templateName,
                               Localization.Lang.HH_ConfigurationTemplates_Templates, true, configuration, delegate
                                   {
                                           // This callback saves the edited configuration under
                                           // the template name whenever the configuration view
                                           // invokes it.
                                           using(new SlowOperation()) ConfigurationTemplatesManager.Save(templateName, configuration);
                                   }, popupTopButtons));
                    }
                    else if (e.Key == KeypadKey.Backspace)
                    {
                        Navigator.PushPopupView(new MessageBox(
                                Localization.Lang.HH_ConfigurationTemplates_DeleteConfirmation + ": " + templateName,
                                Localization.Lang.SS_Common_Confirmation,
                                MessageBoxButtonType.Cancel,
                                MessageBoxButtonType.Delete,
                                delegate (object sender1, MessageBoxEventArgs messageBoxEvent)
                                {
                                    if (messageBoxEvent.ButtonType != MessageBoxButtonType.Delete) return;
                                    ConfigurationTemplatesManager.DeleteTemplate(_templateType, templateName);
                                    RefreshData(null, Array.IndexOf(templates, templateName));
                                }));
                    }
                };

            if (selectedTemplate != null) selectedRowIndex = Array.IndexOf(templates, selectedTemplate);
            if (selectedRowIndex >= 0 && selectedRowIndex < data.Length) _table.SetSelectedRow(selectedRowIndex);
        }
    }
}
