/*
 * Three operation stages, declared as Preparing, Running and Done, with underlying values 0, 1 and
 * 2.
 */
using TalteVan.UI.Mvvm;
using TalteVan.Framework.Device;
using TalteVan.Framework.Data;
using TalteVan.UI.Core;
using TalteVan.UI.SharedModels;
using TalteVan.Framework.Data.Probe;
using TalteVan.Framework.Communication.Probe;

namespace TalteVan.UI.Views.DataCollection.PointMeasurement
{
    public enum OperationMode
    {
        Preparing,
        Running,
        Done,
    }
}
