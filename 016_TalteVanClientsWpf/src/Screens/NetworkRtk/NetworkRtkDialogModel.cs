using System.Collections.ObjectModel;
using System.Linq;
using TalteVan.AppLogic;
using TalteVan.AppLogic.Ntrip;
using TalteVan.Framework.UI.InputFields;
using TalteVan.Framework.UI.InputFields.Selection;
using TalteVan.Framework.UI.InputFields.Text;
using TalteVan.Framework.UI.Mvvm;
using TalteVan.Localization;

namespace TalteVan.Clients.Wpf.Screens.NetworkRtk
{
    /// <summary>
    /// The network RTK dialog: the caster to ask (host, port, user), the streams its source table
    /// lists, and the saved caster logins, kept in the local settings. The password is not part of
    /// the model; the dialog reads it from its password box.
    /// </summary>
    public class NetworkRtkDialogModel : ScreenModelBase
    {
        private const string CasterLoginInfosSetting = "NetworkRtkCasterLoginInfos";

        private bool _isGetStreamsButtonEnabled = true;
        private bool _isStartButtonEnabled;
        private bool _isStopButtonEnabled;
        private bool _isSendGgaCheckboxVisible;
        private int _selectedDataStreamIndex = -1;
        private int _dataStreamCount;
        private string _selectedCasterLoginInfo;

        public NetworkRtkDialogModel() : base(Lang.NetworkRtk_Title)
        {
            CasterHost = new StringTextField(Lang.NetworkRtk_CasterHost, 1, false);
            CasterPort = new IntTextField(Lang.NetworkRtk_CasterPort, 1, 65535);
            CasterUsername = new StringTextField(Lang.NetworkRtk_Username);
            SendGgaMessage = new BoolSelectionField(Lang.NetworkRtk_SendGgaMessage, Lang.Common_Yes, Lang.Common_No) { SelectedNativeValue = AppLogicSettings.NetworkRtkSendGga, IsVisible = false };
            SavedCasterLoginInfos = new ObservableCollection<CasterLoginInfo>(AppLogicSettings.LocalSettings.Contains(CasterLoginInfosSetting)
                ? AppLogicSettings.LocalSettings.GetSerializableList(CasterLoginInfosSetting, CasterLoginInfo.Deserialize)
                : Enumerable.Empty<CasterLoginInfo>());
        }

        public StringTextField CasterHost { get; }
        public IntTextField CasterPort { get; }
        public StringTextField CasterUsername { get; }
        public BoolSelectionField SendGgaMessage { get; }

        public ObservableCollection<CasterLoginInfo> SavedCasterLoginInfos { get; }

        /// <summary>The display name of the saved login chosen in the list.</summary>
        public string SelectedCasterLoginInfo
        {
            get => _selectedCasterLoginInfo;
            set => SetProperty(ref _selectedCasterLoginInfo, value);
        }

        public ObservableCollection<NtripDataStream> DataStreams { get; } = new ObservableCollection<NtripDataStream>();

        /// <summary>Start needs a chosen stream, so it is enabled only while one is chosen and no stream runs.</summary>
        public int SelectedDataStreamIndex
        {
            get => _selectedDataStreamIndex;
            set
            {
                SetProperty(ref _selectedDataStreamIndex, value);
                IsStartButtonEnabled = value >= 0 && !IsStopButtonEnabled;
            }
        }

        public int DataStreamCount
        {
            get => _dataStreamCount;
            set => SetProperty(ref _dataStreamCount, value);
        }

        public bool IsGetStreamsButtonEnabled
        {
            get => _isGetStreamsButtonEnabled;
            set => SetProperty(ref _isGetStreamsButtonEnabled, value);
        }

        public bool IsStartButtonEnabled
        {
            get => _isStartButtonEnabled;
            set => SetProperty(ref _isStartButtonEnabled, value && SelectedDataStreamIndex >= 0);
        }

        public bool IsStopButtonEnabled
        {
            get => _isStopButtonEnabled;
            set => SetProperty(ref _isStopButtonEnabled, value);
        }

        public bool IsSendGgaCheckboxVisible
        {
            get => _isSendGgaCheckboxVisible;
            set
            {
                SetProperty(ref _isSendGgaCheckboxVisible, value);
                SendGgaMessage.IsVisible = value;
            }
        }

        public bool IsMountPointCountVisible { get; set; }

        /// <summary>Stores the saved logins, in their order, and the send-GGA choice.</summary>
        public void SaveSettings()
        {
            AppLogicSettings.LocalSettings.SetSerializableList(CasterLoginInfosSetting, SavedCasterLoginInfos);
            AppLogicSettings.NetworkRtkSendGga = SendGgaMessage.SelectedNativeValue;
            AppLogicSettings.Save();
        }

        protected override ValidationResult ValidateAndSaveInternal(bool save)
        {
            return ValidateInputFields();
        }
    }
}
