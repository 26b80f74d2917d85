/*
 * Main application window: it registers itself in AppContext, pads its content for the frame
 * shadow, remembers its last non-minimized state for restoring, offers to email crash reports once
 * loaded, and asks for confirmation before closing. It also keeps a stack of animated inline
 * dialogs. Each dialog sits in its own overlay grid, and only the top overlay is enabled. When the
 * stack empties, the main content and the toolbar controls are enabled again. CloseInlineDialog
 * accepts only the topmost dialog.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;
using System.Windows.Media;
using System.Windows.Media.Animation;
using TalteVan.Globals;
using TalteVan.UI.Controls.MessageBox;
using TalteVan.UI.Mvvm;
using TalteVan.UI.Views.Main;

namespace TalteVan.UI.Views.Main
{
  public partial class MainWindow : WindowBase<MainWindowModel>
  {
    #region Private Data
    /// <summary>
    /// Read by BringToFrontAndActivate and updated only by the StateChanged handler set up in the
    /// constructor.
    /// </summary>
    private WindowState _lastNonMinimizedState;
    #endregion Private Data

    public MainWindow()
    {
      InitializeComponent();
      // OnClosing later closes the window through this reference.
      AppContext.MainWindow = this;

      // make sure the content isn't under the frame's drop shadow
      double margin = UIUtilities.GetWindowFrameCompensationMargin();
      // Only the left and right margins are padded; the top and bottom stay at zero.
      _windowFrameCompensationGrid.Margin = new Thickness(margin, 0, margin, 0);

      // we track the last state that the window was in that isn't minimized. this is so that we
      //   can restore to the proper state. for example if the window was maximized before being
      //   minimized we want it come back that way when the taskbar icon it clicked on.
      _lastNonMinimizedState = WindowState;
      StateChanged += (sender, args) =>
        {
          if (WindowState != WindowState.Minimized)
            _lastNonMinimizedState = WindowState;
        };

      this.ViewModel = new MainWindowModel();
      
      Loaded += WindowLoaded;
    }

    #region Event Handlers

    /// <summary>
    /// Looks for *.txt files in the CrashReports folder under the application data folder, creating
    /// that folder if needed. If any are found, it asks Yes / No / Do not show again. Button 0
    /// emails the files, button 1 or a null result does nothing, and button 2 turns the check off.
    /// </summary>
    private async void WindowLoaded(object sender, RoutedEventArgs e)
    {
      // let's see if there are crash reports
      if (AppSettings.CheckForCrashReports)
      {
        string settingsPath = System.IO.Path.Combine(GlobalConstants.ApplicationDataFolder, "CrashReports");
        GlobalUtilities.CreateFolderIfMissing(settingsPath);

        string[] crashReportsFiles = System.IO.Directory.GetFiles(settingsPath, "*.txt");
        if (crashReportsFiles.Any( ))
        {
          var result = await MessageBoxEx.ShowAsync(this,
                                                    Localization.Lang.PC_Main_CrashReportsFoundSubmitToSupport,
                                                    Localization.Lang.SS_Common_Question,
                                                    buttons: new[] { Localization.Lang.SS_Common_Yes, Localization.Lang.SS_Common_No, Localization.Lang.SS_DoNotShowAgain },
                                                    icon: MessageBoxIcon.Question);
          // A null result or button 1 leaves the files on disk, so the question comes up again on
          // the next load.
          if (result == null || result.ButtonIndex == 1)
            return;

          // Button 2 saves the opt-out, and the remaining files are no longer looked for while the
          // setting stays false.
          if (result.ButtonIndex == 2)
          {
            AppSettings.CheckForCrashReports = false;
            AppSettings.Save( );
            return;
          }

          try
          {
            // Every file is read before any is deleted, so a failed read deletes nothing. The
            // files are deleted before the email call, so they are gone whatever the outcome of
            // the send.
            byte[][] fileBytes = crashReportsFiles.Select(System.IO.File.ReadAllBytes).ToArray();
            foreach (string file in crashReportsFiles)
              System.IO.File.Delete(file);
            // The names are bare file names and line up with fileBytes by index, because both
            // arrays come from crashReportsFiles in the same order.
            await UIUtilities.EmailCrashReports(this, "Desktop_v2.0", crashReportsFiles.Select(System.IO.Path.GetFileName).ToArray(), fileBytes);
          }
          catch (Exception ex)
          {
            // A failure while reading, deleting or emailing goes to the message logger instead of
            // being thrown out of the handler.
            AppContext.MessageLogger.ProcessLog(Localization.Lang.SS_Common_Error, Localization.Lang.PC_Device_CrashReportsError, ex);
          }
        }
      }
    }

    /// <summary>
    /// While ConfirmMainWindowClosing is true, the first close attempt is always cancelled, because
    /// the answer only arrives after OnClosing has returned. On button 0 the flag is cleared and
    /// Close is called again, and that second pass skips the prompt and lets the window close.
    /// </summary>
    protected override async void OnClosing(CancelEventArgs e)
    {
      if (AppContext.ConfirmMainWindowClosing)
      {
        // Cancel is set before the first await because the caller reads it as soon as this method
        // returns; setting it after the await would come too late.
        e.Cancel = true;

        // In touch mode the toolbar is disabled while the question is open and re-enabled
        // afterwards, whatever the answer.
        if (AppSettings.IsTouchModeEnabled)
          _toolBar.IsEnabled = false;
        var result = await MessageBoxEx.ShowAsync(this,
                                                  Localization.Lang.PC_Main_CloseApplication,
                                                  Localization.Lang.SS_Common_Confirmation,
                                                  buttons: MessageBoxEx.OkCancelButtons,
                                                  icon: MessageBoxIcon.Question);
        if (AppSettings.IsTouchModeEnabled)
          _toolBar.IsEnabled = true;
        if (result != null)
        {
          // Only button 0 goes ahead; any other button or a null result keeps the window open.
          if (result.ButtonIndex == 0)
          {
            // Clean up stuff
            try
            {
              // delete any "story boar" snapshots
              string[] images = System.IO.Directory.GetFiles(GlobalConstants.ApplicationDataFolder, "FT2_*.png");
              // Deletes the FT2_*.png files in the application data folder. The first exception
              // ends the loop, leaving any remaining files, and is swallowed so that closing still
              // proceeds.
              foreach (string image in images)
              {
                System.IO.File.Delete(image);
              }
            }
            catch (Exception)
            {
            }

            // Cleared before Close so the re-entered OnClosing goes straight to base.OnClosing
            // without cancelling.
            AppContext.ConfirmMainWindowClosing = false;
            AppContext.MainWindow.Close( );
          }
        }
      }

      // Runs on both passes; on the prompting pass e.Cancel is already true, so the window stays
      // open.
      base.OnClosing(e);
    }
    #endregion Event Handlers

    #region Public Methods
    /// <summary>
    /// Restores the remembered state, normal or maximized, rather than Normal, then activates the
    /// window.
    /// </summary>
    public void BringToFrontAndActivate()
    {
      WindowState = _lastNonMinimizedState;
      Activate();
    }
    #endregion Public Methods

    #region InlineDialog
    /// <summary>
    /// Open inline dialogs, each paired with the overlay grid that holds it; the top entry is the
    /// one that takes input.
    /// </summary>
    readonly Stack<KeyValuePair<Controls.SmartDialog.SmartDialogBase, Grid>> _inlineDialogs = new Stack<KeyValuePair<Controls.SmartDialog.SmartDialogBase, Grid>>();

    /// <summary>
    /// First disables what lies beneath the new dialog: the previous top overlay, or on the first
    /// dialog the main content grid and the toolbar controls. It then builds a translucent overlay
    /// holding a themed panel with a title row and the dialog, pushes the pair and adds the overlay
    /// to the root grid.
    /// </summary>
    public void ShowInlineDialog(Controls.SmartDialog.SmartDialogBase dialog)
    {
      if (_inlineDialogs.Any())
        _inlineDialogs.Peek().Value.IsEnabled = false;
      else
      {
        _windowFrameCompensationGrid.IsEnabled = false;
        _toolBar.SetMainControlsEnabled(false);
      }

      // The margins come from the current ActualHeight of the toolbar, the status bar and their
      // separators, so both bars stay uncovered; the heights are read once, not tracked.
      var overlayGrid = new Grid
      {
        Background = new SolidColorBrush(UIUtilities.ToColor(0x3f000000)),
        Margin = new Thickness(0, _toolBar.ActualHeight + _toolBarSeparator.ActualHeight, 0, _statusBar.ActualHeight + _statusBarSeparator.ActualHeight)
      };
      var backgroundGrid = new Grid
      {
        Background = (SolidColorBrush)Application.Current.Resources["WindowBackgroundBrush"],
        VerticalAlignment = VerticalAlignment.Center
      };

      var dockPanel = new DockPanel();
      backgroundGrid.Children.Add(dockPanel);

      var title = new TextBlock
      {
        Padding = new Thickness(20),
        TextAlignment = System.Windows.TextAlignment.Center,
        FontWeight = FontWeights.Bold,
        TextWrapping = TextWrapping.Wrap,
        Background = (SolidColorBrush)Application.Current.Resources["ToolBarBrush"]
      };
      // Because the dialog is the binding source, later changes to its Title update the heading.
      title.SetBinding(TextBlock.TextProperty, new Binding("Title") { Source = dialog });
      title.SetValue(DockPanel.DockProperty, Dock.Top);
      dockPanel.Children.Add(title);

      dialog.HorizontalAlignment = HorizontalAlignment.Center;
      dialog.Margin = new Thickness(20, 0, 20, 0);
      dockPanel.Children.Add(dialog);

      overlayGrid.Children.Add(backgroundGrid);

      _inlineDialogs.Push(new KeyValuePair<Controls.SmartDialog.SmartDialogBase, Grid>(dialog, overlayGrid));

      _rootGrid.Children.Add(overlayGrid);

      // time to animate
      var transform = new ScaleTransform(0, 0, _windowFrameCompensationGrid.ActualWidth / 2, 0);
      // The panel grows from zero scale around the horizontal center of the content grid, and one
      // 200 ms animation from 0 to 1 drives both scale axes and the overlay opacity.
      backgroundGrid.RenderTransform = transform;
      var animation = new DoubleAnimation(0, 1, TimeSpan.FromMilliseconds(200));
      // When the animation finishes, the animated transform is replaced with Identity.
      animation.Completed += (sender, args) => { backgroundGrid.RenderTransform = Transform.Identity; };
      transform.BeginAnimation(ScaleTransform.ScaleXProperty, animation);
      transform.BeginAnimation(ScaleTransform.ScaleYProperty, animation);
      overlayGrid.BeginAnimation(OpacityProperty, animation);
    }
    
    /// <summary>
    /// Throws ArgumentException for any dialog other than the topmost; with an empty stack, Peek
    /// throws InvalidOperationException.
    /// </summary>
    public void CloseInlineDialog(Controls.SmartDialog.SmartDialogBase dialog)
    {
      if (dialog != _inlineDialogs.Peek().Key)
        throw new ArgumentException( );

      Grid overlayGrid = _inlineDialogs.Pop().Value;
      // Disabled at once so the dialog takes no input during the 100 ms fade-out.
      overlayGrid.IsEnabled = false;

      var animation = new DoubleAnimation(1, 0, TimeSpan.FromMilliseconds(100));
      // Removal and re-enabling wait for the fade to end. The new top overlay is enabled again,
      // or, when none remain, the main content and the toolbar controls are.
      animation.Completed += (sender, args) =>
      {
        _rootGrid.Children.Remove(overlayGrid);

        if (_inlineDialogs.Any())
          _inlineDialogs.Peek().Value.IsEnabled = true;
        else
        {
          _windowFrameCompensationGrid.IsEnabled = true;
          _toolBar.SetMainControlsEnabled(true);
        }
      };
      overlayGrid.BeginAnimation(OpacityProperty, animation);
    }
    #endregion InlineDialog
  }
}
