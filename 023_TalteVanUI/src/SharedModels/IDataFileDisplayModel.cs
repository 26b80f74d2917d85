/*
 * Model exposing a DataFile and a settable selected Station, with INotifyPropertyChanged change
 * events.
 */
using TalteVan.Framework.Data;
using System.ComponentModel;

namespace TalteVan.UI.SharedModels
{
    public interface IDataFileDisplayModel : INotifyPropertyChanged
    {
        DataFile DataFile { get; }
        Station SelectedStation { get; set; }
    }
}
