/*
 * Wraps one Measurement for the template units dialog: it offers the units of that measurement's
 * type as a fixed list and holds the chosen one, which starts as the measurement's display unit.
 */
#region Namespaces

using System.Collections.ObjectModel;
using System.Linq;
using TalteVan.Units;
using TalteVan.UI.Mvvm;

#endregion Namespaces

namespace TalteVan.UI.Views.TemplateFileMaker
{
    public sealed class TemplateUnitsModel : ModelBase
    {
        private IUnitOfMeasurement _selectedTemplateUnit;
        private readonly TemplateUnitsDialogModel _templateUnitsDialogModel;

        public TemplateUnitsModel(TemplateUnitsDialogModel templateUnitsDialogModel, Measurement measurement)
        {
            _templateUnitsDialogModel = templateUnitsDialogModel;
            Measurement = measurement;
            SelectedTemplateUnit = measurement.DisplayUnit;
            // ToArray copies the units once, here, so any later change to the type's unit list
            // does not show in this collection.
            TemplateUnits = new ReadOnlyCollection<IUnitOfMeasurement>(Measurement.MeasurementType.Units.ToArray());
        }

        public Measurement Measurement { get; private set; }

        public IUnitOfMeasurement SelectedTemplateUnit
        {
            get { return _selectedTemplateUnit; }
            set { SetProperty(ref _selectedTemplateUnit, value, "SelectedTemplateUnit"); }
        }

        public ReadOnlyCollection<IUnitOfMeasurement> TemplateUnits { get; private set; }
    }
}
