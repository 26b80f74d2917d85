/*
 * Offers four pressure sensor actions: calibration, instrument depth, total depth, and charts
 * opened from the callback passed to CalibratePressureSensorIfRequired.
 */
using TalteVan.UI.FormsX;
using TalteVan.Framework.Data;
using TalteVan.UI.Tools;
using TalteVan.UI.Views.Utilities.PressureSensor.PressureSensorCharts;
using TalteVan.Framework.Device;

namespace TalteVan.UI.Views.Utilities.PressureSensor
{
    public sealed class PressureSensorView : View
    {
        public PressureSensorView()
            : base(Localization.Lang.HH_Utilities_PressureSensor_Title)
        {
            InitializeComponent();
        }

        public void InitializeComponent()
        {
            var scrollBox = AddChild(new ScrollBox());
            var incrementer = new ControlPositionIncrementer(ControlPositionIncrementerType.ScrollBox);
            FocusManager.Add(scrollBox.AddChild(new Button(Localization.Lang.HH_Utilities_PressureSensorInstantReading_Calibration_Title, ButtonType.Large, incrementer.ControlY, incrementer.ShortcutKey, delegate
               {
                    PressureSensorOperations.CalibratePressureSensor(false);
               })));
            incrementer.Increment();

            FocusManager.Add(scrollBox.AddChild(new Button(Localization.Lang.HH_Utilities_PressureSensorInstantReading_InstrumentDepth_Title, ButtonType.Large, incrementer.ControlY, incrementer.ShortcutKey, delegate
              {
                  PressureSensorOperations.GetDepthFromPressureSensor(false, false, null);
              })));
            incrementer.Increment();

            FocusManager.Add(scrollBox.AddChild(new Button(Localization.Lang.HH_Utilities_PressureSensorInstantReading_TotalDepth_Title, ButtonType.Large, incrementer.ControlY, incrementer.ShortcutKey, delegate
              {
                  PressureSensorOperations.GetDepthFromPressureSensor(true, false, null);
              })));
            incrementer.Increment();

            FocusManager.Add(scrollBox.AddChild(new Button(Localization.Lang.HH_Utilities_PressureSensorCharts_Title, ButtonType.Large, incrementer.ControlY, incrementer.ShortcutKey, delegate
              {
                  PressureSensorOperations.CalibratePressureSensorIfRequired(true, () => Navigator.PushNormalView(new PressureSensorChartsView()));
              })));
            incrementer.Increment();

            LeftSoftButton = AddChild(new Button(Localization.Lang.HH_Utilities_Title, ButtonType.SoftLeftWithArrow, delegate { Navigator.PopView(); }));
        }
    }
}
