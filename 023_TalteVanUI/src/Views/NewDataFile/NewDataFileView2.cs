/*
 * Lists the saved configuration templates for one data collection mode in a table; pressing Select
 * on a row loads that template and opens its data file properties in a popup.
 */
using System;
using System.Diagnostics.CodeAnalysis;
using System.Linq;
using TalteVan.Framework.Configuration;
using TalteVan.Framework.Data;
using TalteVan.Framework.Device;
using TalteVan.Framework.Utilities;
using TalteVan.UI.Core;
using TalteVan.UI.FormsX;
using TalteVan.UI.Views.DataCollectionConfiguration.DataFileProperties;
using SL = TalteVan.Localization.Lang;
using TalteVan.UI.Tools;

namespace TalteVan.UI.Views.NewDataFile
{
    [SuppressMessage("Microsoft.StyleCop.CSharp.MaintainabilityRules", "SA1402:FileMayOnlyContainASingleClass")]
    public sealed class NewDataFileView2 : View
    {
        private readonly DataCollectionMode _templateType;

        public NewDataFileView2(DataCollectionMode templateType)
            : base(SL.HH_NewDataFile_SelectTemplate_Title)
        {
            _templateType = templateType;
            InitializeComponent();
        }

        /// <summary>
        /// Each template name becomes a one-column row, so the selected row index finds the name.
        /// </summary>
        public void InitializeComponent()
        {
            string[][] tableData = ConfigurationTemplatesManager.GetExistingTemplates(_templateType, true).Select(row =>
                new[]
                    {
                        row
                    }).ToArray();

            FocusManager.Add(
                AddChild(new Table(tableData, false)
                             {
                                 TableRowKeyPressed = (sender, e) =>
                                                          {
                                                              if (e.Key == KeypadKey.Select)
                                                              {
                                                                  string templateName;

                                                                  try
                                                                  {
                                                                      templateName = tableData[e.Row][0];
                                                                      DataFile configuration =
                                                                          ConfigurationTemplatesManager.Load(
                                                                              _templateType,
                                                                              templateName);

                                                                      Navigator.PushPopupView(
                                                                          new DataFilePropertiesView(
                                                                              ConfigurationTemplatesManager.
                                                                                  IsDefaultTemplate(templateName)
                                                                                  ? DataFilePropertiesViewMode.
                                                                                        NewFileFromDefaults
                                                                                  : DataFilePropertiesViewMode.
                                                                                        NewFileFromTemplate,
                                                                              Title,
                                                                              configuration,
                                                                              () =>
                                                                              AppContext.DataCollectionModel.DataFile =
                                                                              configuration));
                                                                  }
                                                                  catch (Exception ex)
                                                                  {
                                                                      if (!UIUtilities.HandleCommonException(ex))
                                                                      {
                                                                          throw;
                                                                      }
                                                                  }
                                                              }
                                                          }
                             }));

            LeftSoftButton = AddChild(new Button(SL.HH_NewDataFile_SelectType_BackButton,
                                                 ButtonType.SoftLeftWithArrow,
                                                 (sender, e) => Navigator.PopView()));
        }
    }
}
