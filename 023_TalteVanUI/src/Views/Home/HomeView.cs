/*
 * Builds the home screen, with large scroll-box buttons that push the configuration, utilities,
 * communication and about views, a left soft button for data files, and a right soft button that
 * either starts or continues data collection. Which right button shows depends on whether
 * AppContext.DataCollectionModel holds a data file, rechecked on each DataFile property change and
 * unsubscribed on dispose.
 */
using System.ComponentModel;
using TalteVan.Framework.Configuration;
using TalteVan.Globals;
using TalteVan.Localization;
using TalteVan.UI.Core;
using TalteVan.UI.FormsX;
using TalteVan.UI.Tools;
using TalteVan.UI.Views.About;
using TalteVan.UI.Views.DataCollection.Discharge;
using TalteVan.UI.Views.DataCollection.Discharge.EditStation;
using TalteVan.UI.Views.DataFiles;
using TalteVan.UI.Views.DeviceConfiguration;
using TalteVan.UI.Views.NewDataFile;
using TalteVan.UI.Views.Utilities;
using TalteVan.UI.Views.Utilities.Communication;

namespace TalteVan.UI.Views.Home
{
  public sealed class HomeView : View
  {
    private Button _startNewDataCollectionButton;
    private Button _continueDataCollectionButton;
    private bool _isDisposed;
    public HomeView()
      : base(Lang.HH_Home_Title)
    {
      InitializeComponent();
      // Subscribed only after InitializeComponent, since the handler reads both right soft-button
      // fields.
      AppContext.DataCollectionModel.PropertyChanged += new PropertyChangedEventHandler(WorkingDataPropertyChanged);
    }

    #region Initializer

    public void InitializeComponent()
    {
      var scrollBox = AddChild<ScrollBox>(new ScrollBox());
      var c = new ControlPositionIncrementer(ControlPositionIncrementerType.ScrollBox);

      FocusManager.Add(scrollBox.AddChild<Button>(new Button(Lang.HH_DeviceConfiguration_Title, ButtonType.Large, c.ControlY, c.ShortcutKey,
        UIUtilities.LoadGlobalImage("Icons/Configuration.png"),
        (sender, e) => Navigator.PushNormalView(new DeviceConfigurationView()))));
      c.Increment();
      FocusManager.Add(scrollBox.AddChild<Button>(new Button(Lang.HH_Utilities_Title, ButtonType.Large, c.ControlY, c.ShortcutKey,
        UIUtilities.LoadLocalImage(this, "Utilities.png"),
        (sender, e) => Navigator.PushNormalView(new UtilitiesView()))));
      c.Increment();
      FocusManager.Add(scrollBox.AddChild<Button>(new Button(Lang.HH_Communication_Title, ButtonType.Large, c.ControlY, c.ShortcutKey,
        UIUtilities.LoadLocalImage(this, "Communication.png"),
        (sender, e) => Navigator.PushNormalView(new CommunicationView()))));
      c.Increment();
      FocusManager.Add(scrollBox.AddChild<Button>(new Button(Lang.HH_About_Title, ButtonType.Large, c.ControlY, c.ShortcutKey,
        UIUtilities.LoadLocalImage(this, "About.png"),
        (sender, e) => Navigator.PushNormalView(new AboutView()))));
      c.Increment();

      LeftSoftButton = AddChild<Button>(new Button(Lang.HH_DataFiles_Title, ButtonType.SoftLeft,
        UIUtilities.LoadLocalImage(this, "DataFiles.png"),
        (sender, e) => Navigator.PushNormalView(new FoldersView())));
      _startNewDataCollectionButton = AddChild<Button>(new Button(Lang.HH_Home_StartNewDataCollection, ButtonType.SoftRight,
        UIUtilities.LoadLocalImage(this, "NewDataFile.png"),
        (sender, e) =>
        {
          if (GlobalUtilities.GetDataDriveFreeSpaceMB() < 512)
          {
            Navigator.PushPopupView(new MessageBox(Lang.HH_Other_NotEnoughDiskSpace, Lang.SS_Common_Error));
            return;
          }
          Navigator.PushNormalView(new NewDataFileView());
        }));
      _continueDataCollectionButton = AddChild<Button>(new Button(Lang.HH_DataCollection_Title, ButtonType.SoftRightWithArrow,
        (sender, e) =>
        {
          if (AppContext.DataCollectionModel.DataFile.Configuration.DataCollectionMode != DataCollectionMode.Discharge || AppContext.DataCollectionModel.InProgressStation == null)
          {
            Navigator.PushNormalView(UIUtilities.CreateAppropriateDataCollectionView());
          }
          else
          {
            var mainView = new DischargeDataCollectionView();
            var popupView = new EditStationView(AppContext.DataCollectionModel.InProgressStation);
            Navigator.PushNormalView(new StationMeasurementsView(popupView));
            Navigator.AddInvisiblePopupView(popupView, 1);
            Navigator.AddInvisibleNormalView(mainView, 2);
          }
        }));
      UpdateRightSoftButton();
    }

    #endregion

    private void WorkingDataPropertyChanged(object sender, PropertyChangedEventArgs e)
    {
      if (UIUtilities.IsNullOrValue(e.PropertyName, "DataFile"))
      {
        UpdateRightSoftButton();
      }
    }

    private void UpdateRightSoftButton()
    {
      // Both buttons stay children of the view; only their visibility and the RightSoftButton
      // reference swap.
      if (AppContext.DataCollectionModel.DataFile == null)
      {
        RightSoftButton = _startNewDataCollectionButton;
        _startNewDataCollectionButton.IsVisible = true;
        _continueDataCollectionButton.IsVisible = false;
      }
      else
      {
        RightSoftButton = _continueDataCollectionButton;
        _startNewDataCollectionButton.IsVisible = false;
        _continueDataCollectionButton.IsVisible = true;
      }
    }

    protected override void Dispose(bool disposing)
    {
      if (disposing && !_isDisposed)
      {
        _isDisposed = true;
        // A fresh delegate still removes the handler, because delegates compare by target and
        // method.
        AppContext.DataCollectionModel.PropertyChanged -= new PropertyChangedEventHandler(WorkingDataPropertyChanged);
      }

      base.Dispose(disposing);
    }
  }
}
