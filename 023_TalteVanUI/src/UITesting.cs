/*
 * Builds every concrete View type in this assembly once and disposes it straight away, as a check
 * that each view can be constructed. It runs only in DEBUG builds and only on the desktop. Types
 * with a public parameterless constructor are created by reflection. The others get hand-written
 * placeholder arguments, and an unhandled type stops the run with an exception. IsInTestMode is
 * true while the loop runs and is reset in a finally block, so a view that throws during
 * construction still clears it.
 */
using System;
using System.Reflection;
using TalteVan.Framework.Configuration;
using TalteVan.Framework.Data;
using TalteVan.Framework.Data.Probe;
using TalteVan.UI.FormsX;
using TalteVan.UI.Views.Common;
using TalteVan.UI.Views.DataCollection.Discharge.EditStation;
using TalteVan.UI.Views.DataCollection.Discharge.SupplementalData;
using TalteVan.UI.Views.DataCollection.General.AddGeneralStation;
using TalteVan.UI.Views.DataCollection.PointMeasurement;
using TalteVan.UI.Views.DataCollectionConfiguration;
using TalteVan.UI.Views.DataCollectionConfiguration.DataFileProperties;
using TalteVan.UI.Views.DataCollectionConfiguration.DischargeSettings;
using TalteVan.UI.Views.DataCollectionConfiguration.QualityControlSettings;
using TalteVan.UI.Views.DataCollectionConfiguration.VelocityMethods;
using TalteVan.UI.Views.DataFiles;
using TalteVan.UI.Views.DataReview;
using TalteVan.UI.Views.DeviceConfiguration.ConfigurationTemplates;
using TalteVan.UI.Views.DeviceConfiguration.ConfigurationTemplates.NewConfigurationTemplate;
using TalteVan.UI.Views.DeviceConfiguration.ConfigurationTemplates.RenameConfigurationTemplate;
using TalteVan.UI.Views.NewDataFile;
using TalteVan.UI.Views.Utilities.PressureSensor.PressureSensorInstantReading;
using TalteVan.UI.Views.Utilities.SystemClock;
using TalteVan.UI.Views.DataCollectionConfiguration.DataCollectionSettings;

namespace TalteVan.UI
{
	public static class UITesting
	{
		/// <summary>
		/// Readable anywhere but set only by TestAll, so it is true exactly while the views are
		/// being built and disposed.
		/// </summary>
		public static bool IsInTestMode { get; private set; }

        /// <summary>
        /// Because of Conditional("DEBUG"), calls to TestAll are dropped from builds where the
        /// DEBUG symbol is not defined at the call site.
        /// </summary>
        [System.Diagnostics.Conditional("DEBUG")]
		public static void TestAll()
		{
			if (!Globals.GlobalConstants.IsRunningOnDesktop) return;

			IsInTestMode = true;

			try
			{
				foreach (Type type in Assembly.GetExecutingAssembly().GetTypes())
				{
					// Interfaces also report IsAbstract, so only concrete View subclasses
					// (including View itself if it is concrete) pass this check.
					if (type.IsAbstract || !typeof(View).IsAssignableFrom(type)) continue;
					// These five types are excluded from the run entirely, before any constructor
					// lookup.
					if (type == typeof(StationsTableView)) continue;
					if (type == typeof(EditStationView)) continue;
					if (type == typeof(StationMeasurementsView)) continue;
					if (type == typeof(AddGeneralStationView)) continue;
					if (type == typeof(DataFileSummaryView)) continue;
					// GetConstructor with an empty type array finds only a public instance
					// constructor with no parameters; a view with only non-public or parameterised
					// constructors falls through to the explicit branches below.
					ConstructorInfo constructorInfo = type.GetConstructor(new Type[0]);
					View view;
					if (constructorInfo != null)
					{
						view = (View)constructorInfo.Invoke(new object[0]);
					}
					else if (type == typeof(MessageBox))
					{
						// The remaining branches pass minimal arguments: Discharge mode, short
						// dummy strings, fresh default DataFile objects, no-op callbacks or null.
						view = new MessageBox("message", "title");
					}
					else if (type == typeof(ConfigurationTemplatesView))
					{
						view = new ConfigurationTemplatesView(DataCollectionMode.Discharge);
					}
					else if (type == typeof(NewConfigurationTemplateView))
					{
						view = new NewConfigurationTemplateView(DataCollectionMode.Discharge);
					}
					else if (type == typeof(RenameConfigurationTemplateView))
					{
						view = new RenameConfigurationTemplateView(DataCollectionMode.Discharge, "abc");
					}
					else if (type == typeof(DataCollectionConfigurationView))
					{
						view = new DataCollectionConfigurationView("title", "backButton", true, new DataFile(new DataFileProperties(), new DataCollectionConfiguration(DataCollectionMode.Discharge)), null);
					}
					else if (type == typeof(DataCollectionSettingsView))
					{
						view = new DataCollectionSettingsView("title", new DataCollectionConfiguration(DataCollectionMode.Discharge), null);
					}
					else if (type == typeof(VelocityMethodsView))
					{
						view = new VelocityMethodsView("title", new DataCollectionConfiguration(DataCollectionMode.Discharge), null);
					}
					else if (type == typeof(DischargeSettingsView))
					{
						view = new DischargeSettingsView("title", true, new DataCollectionConfiguration(DataCollectionMode.Discharge), null);
					}
					else if (type == typeof(QualityControlSettingsView))
					{
						view = new QualityControlSettingsView("title", new DataCollectionConfiguration(DataCollectionMode.Discharge), null);
					}
					else if (type == typeof(DataFilePropertiesView))
					{
						view = new DataFilePropertiesView(DataFilePropertiesViewMode.EditTemplate, "test", new DataFile(new DataFileProperties(), new DataCollectionConfiguration(DataCollectionMode.Discharge)), () => { });
					}
					else if (type == typeof(NewDataFileView2))
					{
						view = new NewDataFileView2(DataCollectionMode.Discharge);
					}
					else if (type == typeof(PointMeasurementView))
					{
						// Unlike the other data-file views, this one is given a General-mode
						// configuration.
						view = new PointMeasurementView("0.6", 0.6, 1.6, 0, new DataFile(new DataFileProperties(), new DataCollectionConfiguration(DataCollectionMode.General)), null,
							(pm, pmd) => { });
					}
					else if (type == typeof(SupplementalDataRecordView))
					{
						view = new SupplementalDataRecordView(null, null);
					}
					else if (type == typeof(FilesView))
					{
						view = new FilesView(".");
					}
					else if (type == typeof(GpsWaitForPositionView))
					{
						view = new GpsWaitForPositionView((g) => { });
					}
					else if (type == typeof(GpsWaitForTimeView))
					{
						view = new GpsWaitForTimeView((t) => { });
					}
					else if (type == typeof(SystemClockView))
					{
						view = new SystemClockView("Done");
					}
					else if (type == typeof(StationsChartsView))
					{
						view = new StationsChartsView(new DataFile(new DataFileProperties(), new DataCollectionConfiguration(DataCollectionMode.Discharge)));
					}
					else if (type == typeof(StationsTableView))
					{
						view = new StationsTableView(new DataFile(new DataFileProperties(), new DataCollectionConfiguration(DataCollectionMode.Discharge)), "");
					}
					else if (type == typeof(ReportView))
					{
						view = new ReportView("test", null, null);
					}
					else if (type == typeof(PressureSensorInstantReadingView))
					{
						view = new PressureSensorInstantReadingView(InstantReadingType.Calibration, false, false, null);
					}
					else
					{
						// Adding a View subclass without a public parameterless constructor
						// requires a new branch above, or every run of TestAll ends here.
						throw new InvalidOperationException(type.Name + " - NO DEFAULT CONSTRUCTOR!!!");
					}
					// Each view is disposed immediately, so the run exercises only construction
					// and disposal, never rendering or input.
					view.Dispose();
				}
			}
			finally
			{
				IsInTestMode = false;
			}
		}
	}
}
