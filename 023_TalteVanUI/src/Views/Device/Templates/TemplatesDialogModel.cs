/*
 * Holds the view-model state for a dialog that lists device folder entries, each of which the user
 * can select. TemplatesDialogModel owns a collection of TemplatesDialogItemModel entries and
 * recomputes HasSelection when the collection changes or when an item reports a property change,
 * so anything bound to HasSelection follows the current selection. Each item wraps a
 * DeviceFolderItemInfo and a DataCollectionMode and shows either a folder label or a formatted
 * size.
 */
using System.Linq;
using TalteVan.Globals;
using TalteVan.UI.Mvvm;
using TalteVan.UI.Mvvm.SharedModels;
using TalteVan.UI.Mvvm.SharedModels.Device;
using Talrarel.Framework.UI.Collections;
using TalteVan.Framework.Communication.Handheld.Commands.Data;
using TalteVan.Framework.Configuration;
using TalteVan.Localization;

namespace TalteVan.UI.Views.Device.Templates
{
    public class TemplatesDialogModel : ModelBase
    {
        private bool _hasSelection;

        public HandheldCommunicatorModel HandheldCommunicator { get; private set; }

        public UserInterfaceTaskManager TaskManager { get; private set; }

        public NotifyItemsChangedObservableCollection<TemplatesDialogItemModel> TemplateItems { get; private set; }

        public bool HasSelection
        {
            get => _hasSelection;
            private set => SetProperty(ref _hasSelection, value);
        }

        public TemplatesDialogModel(HandheldCommunicatorModel handheldCommunicator)
        {
            // In design mode the constructor returns at once, so HandheldCommunicator, TaskManager
            // and TemplateItems stay null and the handlers below are never attached.
            if (UIConstants.IsInDesignMode)
            {
                return;
            }

            HandheldCommunicator = handheldCommunicator;
            TaskManager = AppContext.TaskManager;

            TemplateItems = new NotifyItemsChangedObservableCollection<TemplatesDialogItemModel>();
            // Adds, removes and resets all trigger a recount, since removing the only selected
            // item must turn HasSelection off.
            TemplateItems.CollectionChanged += (sender, e) =>
            {
                HasSelection = TemplateItems.Any((f) => f.IsSelected);
            };
            TemplateItems.ItemChanged += (sender, e) =>
            {
                // Only property names the helper matches against IsSelected cause a recount, so
                // other item property changes leave HasSelection unchanged.
                if (GlobalUtilities.StringIsNullEmptyOrValue(e.PropertyName, nameof(TemplatesDialogItemModel.IsSelected)))
                {
                    HasSelection = TemplateItems.Any((f) => f.IsSelected);
                }
            };
        }
    }
    
    public class TemplatesDialogItemModel : ModelBase
    {
        private bool _isSelected;

        public UserInterfaceTaskManager TaskManager { get; private set; }

        public DeviceFolderItemInfo NativeInfo { get; private set; }
        
        public DataCollectionMode DischargeGeneralMode { get; private set; }

        /// <summary>
        /// The "N" format adds group separators and two decimals, so a size of 12345 shows as
        /// "12,345.00" in an en-US culture.
        /// </summary>
        public string SizeOrFolder => NativeInfo.IsDirectory
            ? Lang.PC_Device_Folder
            : NativeInfo.Size.ToString("N");

        public bool IsSelected
        {
            get => _isSelected;
            set => SetProperty(ref _isSelected, value);
        }

        public TemplatesDialogItemModel(DeviceFolderItemInfo fileInfo, DataCollectionMode dischargeGeneralMode)
        {
            NativeInfo = fileInfo;
            DischargeGeneralMode = dischargeGeneralMode;
            TaskManager = AppContext.TaskManager;
        }
    }
}
