/*
 * Wraps one device folder entry for a list view, adding a selection flag and a display text for
 * its size.
 */
using TalteVan.Framework.Communication.Handheld.Commands.Data;
using TalteVan.UI.Mvvm;

namespace TalteVan.UI.Views.Device
{
    /// <summary>
    /// Represents a file or folder at a device path.
    /// </summary>
    public class FolderItemModel : ModelBase
    {
        public FolderItemModel(DeviceFolderItemInfo nativeInfo)
        {
            NativeInfo = nativeInfo;
        }

        public DeviceFolderItemInfo NativeInfo { get; private set; }

        public string SizeOrFolder
        {
            // Directories show a localized folder label. Files show their size with group
            // separators in the current culture, so 1234567 appears as "1,234,567" under en-US.
            get { return NativeInfo.IsDirectory ? Localization.Lang.PC_Device_Folder : NativeInfo.Size.ToString("N0"); }
        }
        
        public bool IsSelected
        {
            get { return _isSelected; }
            set { SetProperty(ref _isSelected, value); }
        }
        private bool _isSelected;
    }
}
