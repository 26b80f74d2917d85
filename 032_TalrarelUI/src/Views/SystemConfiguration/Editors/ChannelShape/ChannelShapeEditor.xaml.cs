/*
 * Code-behind for a WPF window that edits a channel's cross-section shape and its velocity
 * settings through a ChannelShapeEditorModel view model. The constructor builds the view model
 * and, whenever ChannelType changes, updates the grid headers and the orientation list. OK runs
 * its checks in a fixed order, then closes the window, copies the edited values into the shared
 * device configuration snapshot and saves it. Import reads a system configuration, .geo or .csv
 * file into a configuration and hands it to TransferDeviceConfigurationToEditedValues. Chart
 * clicks and drags select either area equations or grid points, and equations are inserted so the
 * list stays ordered by MinStage.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using Talrarel.BusinessLogic.Devices;
using Microsoft.Win32;
using Unity;
using Microsoft.Research.DynamicDataDisplay;
using Talrarel.Framework.UI.Collections;
using Talrarel.Globals;
using Talrarel.UI.Dialogs.CsvImportWizard;
using Talrarel.Framework.UI;
using Talrarel.Globals.Localization;
using Talrarel.Globals.Structures;
using Talrarel.Globals.Utilities;
using TalteVan.UI.Controls.D3Charting;
using Components3;
using File = System.IO.File;

namespace Talrarel.UI.Views.SystemConfiguration.Editors.ChannelShape
{
    /// <summary>
    /// Interaction logic for ChannelShapeEditor.xaml.
    /// </summary>
    public sealed partial class ChannelShapeEditor : MvvmWindow<ChannelShapeEditorModel>
    {
        /// <summary>
        /// Caption for every message box this window shows.
        /// </summary>
        private const string AppTitle = "TalteVan IQ: Intelligent Flow";

        /// <summary>
        /// When velocityView is false, the window shows the flow configuration title, and OK also
        /// runs the pipe size warnings and the cell placement checks.
        /// </summary>
        public ChannelShapeEditor(ISystemConfigurationEditorViewModel systemConfigurationEditorViewModel,
                                  bool velocityView)
        {
            // Must run first, because the named controls used below are created here.
            InitializeComponent();

            // ViewModel has to be assigned before any of the lines below read it.
            ViewModel = new ChannelShapeEditorModel(systemConfigurationEditorViewModel, velocityView);

            // Initial list only; ChannelTypeChanged fetches the list again whenever the channel
            // type changes.
            _iqOrientationPullDown.ItemsSource = ViewModel.GetAllowedOrientations();

            // The handler matches the property name as a literal string, so it only reacts to a
            // change raised under exactly "ChannelType".
            ViewModel.PropertyChanged += (sender, e) =>
            {
                if (e.PropertyName == "ChannelType")
                    ChannelTypeChanged();
            };

            // Gives the chart a reference back to this window.
            _pointsChart.SetParentEditorControl(this);

            _pointsChart.SetParentEditorControl(this);


            if (!velocityView)
                _control.Title = Lang.FlowConfigurationSection_Title;

            // Called once here so the headers, the Z2 column and the orientations already match
            // the initial channel type before any change event fires.
            ChannelTypeChanged();
        }

        /// <summary>
        /// Builds the Z header with a "bottom" word only for IrregularPipe, where each point has a
        /// bottom and a top height, and appends the length unit. The Z2 (top) column is visible
        /// only for that type.
        /// </summary>
        private void ChannelTypeChanged()
        {
            _z1Column.Header = "Z " + (ViewModel.ChannelType == ChannelType.IrregularPipe
                                          ? Lang.ChannelShapeEditor_bottom
                                          : "") + " (" + PresentationConstants.LengthUnitAbbreviation + ")";
            _z2Column.Header = Lang.ChannelShapeEditor_Ztop + " (" + PresentationConstants.LengthUnitAbbreviation + ")";
            _z2Column.Visibility = ViewModel.ChannelType == ChannelType.IrregularPipe
                                       ? Visibility.Visible
                                       : Visibility.Collapsed;
            // The allowed orientations depend on the channel type, so the list is reloaded on
            // every type change.
            _iqOrientationPullDown.ItemsSource = ViewModel.GetAllowedOrientations();
        }

        /// <summary>
        /// Warns only and never blocks saving. The displayed diameter is first converted to the
        /// base length unit, so it is compared with MinPipeDimension and MaxPipeDimension in the
        /// same units. An invalid diameter or a non-round channel type skips the check.
        /// </summary>
        private void PipeDiameterChanged()
        {
            if (ViewModel.ChannelType == ChannelType.RoundPipe && ViewModel.ChannelPipeDiameter.IsValid)
            {
                if (PresentationConstants.LengthUnit.ConvertToBaseUnit(ViewModel.ChannelPipeDiameter.Value) >
                    ViewModel.MaxPipeDimension ||
                    PresentationConstants.LengthUnit.ConvertToBaseUnit(ViewModel.ChannelPipeDiameter.Value) <
                    ViewModel.MinPipeDimension)
                {
                    MessageBox.Show(this, Lang.ChannelShapeSection_PipeExceedsSizeRequirements,
                                    AppTitle, MessageBoxButton.OK,
                                    MessageBoxImage.Exclamation);
                }
            }
        }


        /// <summary>
        /// The elliptical version of the same warning. Both width and height must be valid, and one
        /// out-of-range dimension, or both, raises a single message.
        /// </summary>
        private void PipeHeightWidthChanged()
        {
            if (ViewModel.ChannelType == ChannelType.EllipsePipe && ViewModel.ChannelPipeWidth.IsValid &&
                ViewModel.ChannelPipeHeight.IsValid)
            {
                if (PresentationConstants.LengthUnit.ConvertToBaseUnit(ViewModel.ChannelPipeWidth.Value) >
                    ViewModel.MaxPipeDimension ||
                    PresentationConstants.LengthUnit.ConvertToBaseUnit(ViewModel.ChannelPipeWidth.Value) <
                    ViewModel.MinPipeDimension ||
                    PresentationConstants.LengthUnit.ConvertToBaseUnit(ViewModel.ChannelPipeHeight.Value) >
                    ViewModel.MaxPipeDimension ||
                    PresentationConstants.LengthUnit.ConvertToBaseUnit(ViewModel.ChannelPipeHeight.Value) <
                    ViewModel.MinPipeDimension)
                {
                    MessageBox.Show(this, Lang.ChannelShapeSection_PipeExceedsSizeRequirements,
                                    AppTitle, MessageBoxButton.OK,
                                    MessageBoxImage.Exclamation);
                }
            }
        }

        private void CloseButtonClick(object sender, RoutedEventArgs e)
        {
            Close();
        }

        /// <summary>
        /// Each check below shows one message and returns with the window still open. Only when all
        /// of them pass does the handler close the window and save.
        /// </summary>
        private void OkButtonClick(object sender, RoutedEventArgs e)
        {

            // Service mode skips this check. The check reads the channel type stored in the
            // snapshot's device configuration, which ComboBox_SelectionChanged keeps equal to
            // ViewModel.ChannelType.
            if (!ViewModel.AppContext.IsServiceModeEnabled &&
                !DeviceConfigurationHelper.IsMeanVelocityEquationTypeSupported(
                    ViewModel.SystemConfigurationEditorViewModel.DeviceInfoSnapshot.DeviceConfiguration.IqType,
                    ViewModel.SystemConfigurationEditorViewModel.DeviceInfoSnapshot.DeviceConfiguration.
                        IsEliteOptionEnabled,
                    ViewModel.SystemConfigurationEditorViewModel.DeviceInfoSnapshot.DeviceConfiguration.ChannelType,
                    ViewModel.MeanVelocityEquationType))
            {
                MessageBox.Show(this, Lang.ValidationError_IncorrectMeanVelocityEquationTypeForChannelType, AppTitle,
                                MessageBoxButton.OK, MessageBoxImage.Exclamation);
                return;
            }

            // The selected type must be one the view model currently allows.
            if (!ViewModel.GetAllowedChannelTypes().Contains(ViewModel.ChannelType))
            {
                MessageBox.Show(this, Lang.ChannelShapeSection_ChannelTypeNotValid, AppTitle,
                                MessageBoxButton.OK, MessageBoxImage.Exclamation);
                return;
            }


            // Catches field-level validation errors held by the view model.
            if (!ViewModel.CheckIsValid())
            {
                MessageBox.Show(this, Lang.Common_FixValidationErrors, AppTitle,
                                MessageBoxButton.OK, MessageBoxImage.Exclamation);
                return;
            }

            // In flow view, the pipe size warnings come first and only inform the user. After
            // that, the cell placement result decides whether saving goes ahead.
            if (!ViewModel.IsVelocityView)
            {
                PipeDiameterChanged();
                PipeHeightWidthChanged();
                string message = null;
                // The cell-placement check runs only when cells are configurable and set to
                // Manual, the multi-cell setting. A null message means no problem was found.
                if (ViewModel.IsVelocityCellConfigurable && ViewModel.IqVelocityCells == IqVelocityCells.Manual)
                {

                    // The two irregular types use the irregular placement check and every other
                    // type uses the regular one. Both checks run on ClonedDataForDrawing's
                    // configuration, not on the snapshot.
                    if (ViewModel.ChannelType == ChannelType.Irregular ||
                        ViewModel.ChannelType == ChannelType.IrregularPipe)
                    {
                        message =
                            DeviceConfigurationHelper.CheckMultiCellInsideIrregularChannel(
                                ViewModel.ClonedDataForDrawing.DeviceConfiguration);
                    }
                    else
                    {
                        message =
                            DeviceConfigurationHelper.CheckMultiCellsInsideRegularChannel(
                                ViewModel.ClonedDataForDrawing.DeviceConfiguration);
                    }
                }

                // A non-null message names the cell placement problem and keeps the editor open.
                if (message != null)
                {
                    MessageBox.Show(this, message, AppTitle,
                                    MessageBoxButton.OK, MessageBoxImage.Exclamation);
                    return;
                }
            }

            // The window closes before anything is written. If one of the returns below is taken,
            // the handler ends with the window already closed.
            Close();

            try
            {
                // Edited values are written into the snapshot's configuration here, before the
                // connection check. The snapshot therefore already holds them even if the handler
                // returns early without SaveChanges.
                ViewModel.TransferEditedValuesToDeviceConfiguration(
                    ViewModel.SystemConfigurationEditorViewModel.DeviceInfoSnapshot.DeviceConfiguration, false);

                ViewModel.SystemConfigurationEditorViewModel.DeviceInfoSnapshot.DeviceConfiguration
                    .ChannelShapeChanged = true;

                // MainWindow is resolved from the container and used for the connection check and
                // for the site memory reset.
                var activeWindow = ViewModel.Resolver.Resolve<MainWindow>();
                // The connection is checked only when the system is online. Offline, the handler
                // goes straight to SaveChanges.
                if (!ViewModel.SystemConfigurationEditorViewModel.SystemStatusDisplayControlModel.IsOffline)
                {
                    if (!activeWindow.CheckConnection())
                        return;
                }

                ViewModel.SystemConfigurationEditorViewModel.SaveChanges();

                // The site memory reset happens only after a successful save and only while the
                // app flag is set. The flag is cleared before ResetSiteMemory, so a later save
                // does not repeat the reset unless the flag is set again.
                if (ViewModel.AppContext.IsInitializeSiteMemory)
                {
                    if (!activeWindow.IsValidDataInIqState())
                        return;

                    var message = Lang.ResetSiteMemory_Message;
                    ViewModel.AppContext.IsInitializeSiteMemory = false;
                    activeWindow.ResetSiteMemory(message);
                }
            }
            catch (Exception ex)
            {
                // Exceptions that HandleCommonExceptionTypes does not report are rethrown with
                // their original stack.
                if (!GlobalUtilities.HandleCommonExceptionTypes(this, ex))
                    throw;
            }
        }

        /// <summary>
        /// Shows the points error text that the view model prepared.
        /// </summary>
        private void PointsErrorInfo(object sender, RoutedEventArgs e)
        {
            MessageBox.Show(this, ViewModel.PointsErrorMessage, AppTitle, MessageBoxButton.OK,
                            MessageBoxImage.Exclamation);
        }

        /// <summary>
        /// Shows the equations error text that the view model prepared.
        /// </summary>
        private void EquationsErrorInfo(object sender, RoutedEventArgs e)
        {
            MessageBox.Show(this, ViewModel.EquationsErrorMessage, AppTitle, MessageBoxButton.OK,
                            MessageBoxImage.Exclamation);
        }

        private void DeletePoints(object sender, RoutedEventArgs e)
        {
            // ToList copies the selection first, because removing rows can change the grid
            // selection, and that reassigns SelectedPositions during the loop.
            foreach (var position in ViewModel.SelectedPositions.ToList())
            {
                ViewModel.ChannelCustomShape.Remove(position);
            }
            ViewModel.RefreshValues();
        }

        private void AppendPoint(object sender, RoutedEventArgs e)
        {
            // A new point starts at all zeros, goes at the end, and is selected so the user can
            // edit it straight away.
            var nextPosition = new PositionsModel(0, 0, 0);
            ViewModel.ChannelCustomShape.Add(nextPosition);
            ViewModel.RefreshValues();
            _pointsDataGrid.SelectedItem = nextPosition;
        }

        private void InsertPoint(object sender, RoutedEventArgs e)
        {
            var nextPosition = new PositionsModel(0, 0, 0);
            // Inserts before the selected row, or at the top when nothing is selected (index -1).
            // For example, with row 3 selected the new point becomes row 3 and the old row 3 moves
            // to 4.
            ViewModel.ChannelCustomShape.Insert(_pointsDataGrid.SelectedIndex < 0 ? 0 : _pointsDataGrid.SelectedIndex,nextPosition);
            ViewModel.RefreshValues();
            _pointsDataGrid.SelectedItem = nextPosition;
        }

        private void PointsSelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            // Keeps the view model's selection equal to the grid's, which DeletePoints relies on.
            ViewModel.SelectedPositions =
                _pointsDataGrid.SelectedItems.Cast<PositionsModel>().ToList();
        }

        /// <summary>
        /// Chooses the import path from the file extension, ignoring case. Each path changes only
        /// the edited values; the snapshot is changed later by OK.
        /// </summary>
        private void ImportButtonClick(object sender, RoutedEventArgs e)
        {
            try
            {
                var openFileDialog = new OpenFileDialog
                {
                    Filter = Lang.Common_SystemConfigurationFile + " (*.taltevan_system_config)|*.taltevan_system_config|" +
                    Lang.Common_GeoFile + " (*.geo)|*.geo|" +
                    Lang.Common_CsvFile + " (*.csv)|*.csv",
                    FilterIndex = AppSettings.ChannelShapeEditorImportFileFilterIndex,
                    Multiselect = false,
                    CheckFileExists = true,
                    CheckPathExists = true
                };

                if (openFileDialog.ShowDialog(Window.GetWindow(this)) != true)
                    return;

                // Remembers the chosen filter, so the next import opens with the same file type.
                AppSettings.ChannelShapeEditorImportFileFilterIndex = openFileDialog.FilterIndex;
                AppSettings.Save();

                if (openFileDialog.FileName.EndsWith(".taltevan_system_config",
                                                     StringComparison.OrdinalIgnoreCase))
                {
                    // A system configuration file is loaded whole, and all of its channel values
                    // replace the edited ones.
                    var deviceConfiguration = new DeviceConfiguration(openFileDialog.FileName);

                    ViewModel.TransferDeviceConfigurationToEditedValues(deviceConfiguration);
                }
                else if (openFileDialog.FileName.EndsWith(".geo", StringComparison.OrdinalIgnoreCase))
                {
                    // The .geo path starts from a clone of the current drawing configuration, so
                    // any field the file does not set keeps its current value.
                    var deviceConfiguration = ViewModel.ClonedDataForDrawing.DeviceConfiguration.Clone();

                    var geoBytes = File.ReadAllBytes(openFileDialog.FileName);
                    if (geoBytes.Length == 0)
                        throw new IOException(Lang.Exceptions_Invalidfile);

                    // The first byte must equal 5. The rest of the file is the payload that
                    // CollectionClass reads.
                    if (geoBytes[0] != 5)
                        throw new IOException(Lang.Exceptions_Version5geofileformatsupported);

                    // The payload goes through a temporary file because ReadFromFile takes a path.
                    // TempFile is disposed when the block ends.
                    using (var tempFile = new TempFile())
                    {
                        // For example, a 100-byte file gives a 99-byte payload copied from index 1
                        // onward.
                        var geoArray = new byte[geoBytes.Length - 1];
                        Array.Copy(geoBytes, 1, geoArray, 0, geoArray.Length);
                        File.WriteAllBytes(tempFile, geoArray);

                        var coll = new CollectionClass();
                        if (!coll.ReadFromFile(tempFile))
                            throw new IOException(Lang.Exceptions_Invalidfile);

                        // Only the elevation is taken from the file. The instrument's Y is kept
                        // from the current position.
                        deviceConfiguration.ChannelShapeConfiguration.ChannelInstrumentPosition
                            = new PositionYzz2(deviceConfiguration.ChannelShapeConfiguration.ChannelInstrumentPosition.Y,
                                               DeviceConfiguration.InvalidMetersToNaN(
                                                   (double)coll.GetItemValue("SystemElevation", 0.0)));

                        // Maps the file's type byte as follows: 0 irregular, 1 open trapezoid, 2
                        // round pipe, 3 ellipse, 4 closed trapezoid (culvert keys), 5 equations. A
                        // missing byte defaults to 0, and any other value throws.
                        switch ((byte)coll.GetItemValue("ChannelType", (byte)0))
                        {
                            case 0:
                                deviceConfiguration.ChannelShapeConfiguration.ChannelType =
                                    ChannelType.Irregular;
                                deviceConfiguration.ChannelShapeConfiguration.SurveyOrigin =
                                    SurveyOrigin.LeftEdgeOfWater;
                                var customPoints =
                                    new List<PositionYzz2>();
                                // Without a "Points" entry the custom shape becomes empty. The
                                // file's x becomes Y and its y becomes Z.
                                if (coll.GetItemValue("Points", null) is ICollection subColl)
                                {
                                    long count = subColl.Count;
                                    for (int ndx = 0; ndx < count; ndx++)
                                    {
                                        // Reading stops at the first entry that is not a
                                        // collection, and every entry after it is dropped.
                                        if (!(subColl.GetItemValue(ndx, null) is ICollection pointsColl))
                                            break;

                                        double y = (double)pointsColl.GetItemValue("x", double.NaN);
                                        double z = (double)pointsColl.GetItemValue("y", double.NaN);

                                        // Reading also stops at the first point with a NaN or
                                        // invalid coordinate. For example, if entries 0 and 1 are
                                        // valid and entry 2 has no x, two points are kept.
                                        if (double.IsNaN(DeviceConfiguration.InvalidMetersToNaN(y)) ||
                                            double.IsNaN(DeviceConfiguration.InvalidMetersToNaN(z)))
                                            break;

                                        customPoints.Add(new PositionYzz2(y, z));
                                    }
                                }

                                deviceConfiguration.ChannelShapeConfiguration.ChannelCustomShape = customPoints.ToArray();
                                break;
                            case 1:
                                deviceConfiguration.ChannelShapeConfiguration.ChannelType =
                                    ChannelType.TrapezoidOpen;
                                // Missing trapezoid values default to NaN and so arrive as NaN.
                                deviceConfiguration.ChannelShapeConfiguration.ChannelDepth
                                    = DeviceConfiguration.InvalidMetersToNaN((double)coll.GetItemValue("TrapezoidDepth", double.NaN));

                                deviceConfiguration.ChannelShapeConfiguration.ChannelTopWidth
                                    = DeviceConfiguration.InvalidMetersToNaN((double)coll.GetItemValue("TrapezoidTop", double.NaN));
                                deviceConfiguration.ChannelShapeConfiguration.ChannelBottomWidth
                                    = DeviceConfiguration.InvalidMetersToNaN((double)coll.GetItemValue("TrapezoidBottom", double.NaN));
                                break;
                            case 2:
                                deviceConfiguration.ChannelShapeConfiguration.ChannelType = ChannelType.RoundPipe;
                                deviceConfiguration.ChannelShapeConfiguration.ChannelPipeDiameter
                                    = DeviceConfiguration.InvalidMetersToNaN((double)coll.GetItemValue("RoundDiameter", double.NaN));
                                break;
                            case 3:
                                deviceConfiguration.ChannelShapeConfiguration.ChannelType =
                                    ChannelType.EllipsePipe;
                                deviceConfiguration.ChannelShapeConfiguration.ChannelPipeHeight
                                    = DeviceConfiguration.InvalidMetersToNaN((double)coll.GetItemValue("EllipseHeight", double.NaN));
                                deviceConfiguration.ChannelShapeConfiguration.ChannelPipeWidth
                                    = DeviceConfiguration.InvalidMetersToNaN((double)coll.GetItemValue("EllipseWidth", double.NaN));
                                break;
                            case 4:
                                deviceConfiguration.ChannelShapeConfiguration.ChannelType =
                                    ChannelType.TrapezoidClosed;
                                deviceConfiguration.ChannelShapeConfiguration.ChannelDepth
                                    = DeviceConfiguration.InvalidMetersToNaN((double)coll.GetItemValue("CulvertDepth", double.NaN));
                                deviceConfiguration.ChannelShapeConfiguration.ChannelTopWidth
                                    = DeviceConfiguration.InvalidMetersToNaN((double)coll.GetItemValue("CulvertTop", double.NaN));
                                deviceConfiguration.ChannelShapeConfiguration.ChannelBottomWidth
                                    = DeviceConfiguration.InvalidMetersToNaN((double)coll.GetItemValue("CulvertBottom", double.NaN));
                                break;
                            case 5:
                                deviceConfiguration.ChannelShapeConfiguration.ChannelType = ChannelType.Equation;

                                var areaEquations =
                                    new List<AreaEquation>();
                                if (coll.GetItemValue("Equations", null) is ICollection subColl2)
                                {
                                    long count = subColl2.Count;
                                    for (int ndx = 0; ndx < count; ndx++)
                                    {
                                        if (!(subColl2.GetItemValue(ndx, null) is ICollection areaColl))
                                            break;

                                        // A missing equation type defaults to 0xff. Only types 0
                                        // (quadratic) and 1 (power) are kept, and other types are
                                        // skipped while the loop goes on.
                                        var validEquationType = (byte)areaColl.GetItemValue("ValidEquationType", (byte)0xff);
                                        if (validEquationType <= 1)
                                        {
                                            float minStage = (float)areaColl.GetItemValue("MinStage", float.NaN);
                                            float maxStage = (float)areaColl.GetItemValue("MaxStage", float.NaN);

                                            float constA = (float)areaColl.GetItemValue("ConstantA", float.NaN);
                                            float constB = (float)areaColl.GetItemValue("ConstantB", float.NaN);
                                            float constC = (float)areaColl.GetItemValue("ConstantC", float.NaN);

                                            // A NaN in any of the five numbers ends the loop, so
                                            // later equations are not read.
                                            if (float.IsNaN(minStage) || float.IsNaN(maxStage) ||
                                                float.IsNaN(constA) || float.IsNaN(constB) || float.IsNaN(constC))
                                                break;

                                            areaEquations.Add(new AreaEquation(validEquationType == 0 ? AreaEquationType.Quadratic : AreaEquationType.Power,
                                                                               minStage, maxStage, constA, constB,
                                                                               constC));
                                        }
                                    }
                                }

                                // Equations are stored in file order; nothing here sorts them by
                                // stage.
                                deviceConfiguration.ChannelShapeConfiguration.AreaEquations = areaEquations.ToArray();
                                break;
                            default:
                                throw new IOException(Lang.Exceptions_Unsupportedchanneltype);
                        }
                    }

                    ViewModel.TransferDeviceConfigurationToEditedValues(deviceConfiguration);
                }
                else if (openFileDialog.FileName.EndsWith(".csv", StringComparison.OrdinalIgnoreCase))
                {
                    // TrimEnd removes trailing whitespace and newlines, so the parser gets no
                    // blank final lines.
                    var csvLines = CsvParser.ParseCsv(File.ReadAllText(openFileDialog.FileName).TrimEnd());

                    var wizard = new CsvImportWizardDialog(ViewModel.AppContext.IsServiceModeEnabled, csvLines)
                    {
                        Owner = this
                    };

                    wizard.ShowDialog();

                    // A null ResultPositions leaves the editor unchanged.
                    if (wizard.ResultPositions == null)
                        return;

                    var deviceConfiguration = ViewModel.ClonedDataForDrawing.DeviceConfiguration.Clone();

                    // The wizard decides between pipe and open irregular types. The survey origin
                    // is always set to the left edge for CSV points.
                    deviceConfiguration.ChannelShapeConfiguration.ChannelType = wizard.IsPipeImport
                                                                                    ? ChannelType.IrregularPipe
                                                                                    : ChannelType.Irregular;
                    deviceConfiguration.ChannelShapeConfiguration.SurveyOrigin = SurveyOrigin.LeftEdgeOfWater;
                    deviceConfiguration.ChannelShapeConfiguration.ChannelCustomShape =
                        wizard.ResultPositions.ToArray();

                    ViewModel.TransferDeviceConfigurationToEditedValues(deviceConfiguration);
                }
                else
                {
                    // Any other extension is reported through the common exception handling below.
                    throw new IOException(Lang.Exceptions_Invalidfiletype);
                }
            }
            catch (Exception ex)
            {
                if (!GlobalUtilities.HandleCommonExceptionTypes(this, ex))
                    throw;
            }
        }

        /// <summary>
        /// Handles a chart selection in one of two modes: area equations for the Equation type, and
        /// grid points for all other types.
        /// </summary>
        public void ChartSelectionApplied(object sender, TalteVan.UI.Controls.D3Charting.ChartPlotterNavigation.SelectionAppliedEventArgs e)
        {
            if (ViewModel.ChannelType == ChannelType.Equation)
            {
                // The old selection is cleared first, so a drag, or a click that finds nothing,
                // leaves no equation selected.
                ViewModel.SelectedEquation = null;

                if (!e.IsClickSelect)
                    return;

                // The clicked x is a stage in display units and is converted to the base unit for
                // CalculateArea. The area is then converted back to display units so it can be
                // compared with the clicked y.
                var area = PresentationConstants.LengthUnit.ConvertToBaseUnit(e.SelectedArea.XMin);
                // The tolerance is the data height of 10 screen pixels.
                var pointTolerance = GetPointToleranceY();

                AreaEquation foundEquation = null;
                var foundDelta = double.MaxValue;
                foreach (var areaEquation in ViewModel.AreaEquations)
                {
                    var yValue = PresentationConstants.AreaUnit.ConvertFromBaseUnit(areaEquation.CalculateArea(area));
                    // Equations that give NaN or infinity at this stage are skipped.
                    if (!GlobalUtilities.IsNaNOrInfinity(yValue))
                    {
                        double delta = Math.Abs((yValue - e.SelectedArea.YMin));
                        // The closest curve within tolerance wins. For example, with tolerance
                        // 0.5, a click at y 3.5 and curves at 3.2 and 3.6, the deltas are 0.3 and
                        // 0.1, so the second curve is chosen.
                        if (delta < pointTolerance)
                        {
                            if (delta < foundDelta)
                            {
                                foundEquation = areaEquation;
                                foundDelta = delta;
                            }
                        }
                    }
                }

                ViewModel.SelectedEquation = foundEquation;
            }
            else
            {
                _pointsDataGrid.SelectedItems.Clear();

                // When InvertX is true the chart's x axis is mirrored, so chart span XMin..XMax
                // equals data span -XMax..-XMin. For example, 2..5 becomes a rectangle starting at
                // -5 with width 3, that is -5..-2.
                var selectedArea = InvertX
                                       ? new DataRect(-e.SelectedArea.XMax, e.SelectedArea.YMin,
                                                      e.SelectedArea.Width, e.SelectedArea.Height)
                                       : e.SelectedArea;

                List<PositionsModel> selections;

                if (!e.IsClickSelect)
                {
                    // A drag selects every point whose (Y, Z) lies in the rectangle, or whose (Y,
                    // Z2) does for IrregularPipe. Because && binds tighter than ||, these two
                    // tests are alternatives.
                    selections =
                        ViewModel.ChannelCustomShape.Where(
                            p =>
                            p.Y.IsValidStandalone && p.Z.IsValidStandalone &&
                            selectedArea.Contains(p.Y.Value, p.Z.Value) ||
                            ViewModel.ChannelType == ChannelType.IrregularPipe && p.Z2.IsValidStandalone &&
                            selectedArea.Contains(p.Y.Value, p.Z2.Value)).ToList();
                }
                else
                {
                    // A click selects the single nearest point. The search starts with a radius of
                    // 5 screen pixels measured along X, and each match shrinks the radius, so a
                    // later point is taken only if it is closer.
                    var pointTolerance = GetPointToleranceX();

                    var firstPosition = (PositionsModel)null;

                    foreach (var position in ViewModel.ChannelCustomShape)
                    {
                        if (position.Y.IsValidStandalone)
                        {
                            var delta = !position.Z.IsValidStandalone
                                            ? double.MaxValue
                                            : Math.Sqrt(Math.Pow(selectedArea.XMin - position.Y.Value, 2) +
                                                        Math.Pow(selectedArea.YMin - position.Z.Value, 2));
                            // A strict comparison means that, on a tie, the earlier point is kept.
                            if (pointTolerance > delta)
                            {
                                pointTolerance = delta;
                                firstPosition = position;
                            }

                            // For IrregularPipe the top height Z2 is tested as well, and whichever
                            // of Z or Z2 is closer counts.
                            if (ViewModel.ChannelType == ChannelType.IrregularPipe)
                            {
                                delta = !position.Z2.IsValidStandalone
                                            ? double.MaxValue
                                            : Math.Sqrt(Math.Pow(selectedArea.XMin - position.Y.Value, 2) +
                                                        Math.Pow(selectedArea.YMin - position.Z2.Value, 2));
                                if (pointTolerance > delta)
                                {
                                    pointTolerance = delta;
                                    firstPosition = position;
                                }
                            }
                        }
                    }

                    // When no point is near, the grid selection stays cleared, because it was
                    // cleared at the start of this branch.
                    if (firstPosition == null)
                        return;

                    selections = new List<PositionsModel> { firstPosition };
                }

                if (selections.Count > 0)
                {
                    foreach (var selection in selections)
                    {
                        _pointsDataGrid.SelectedItems.Add(selection);
                    }

                    // Brings the first selected point into view in the grid.
                    _pointsDataGrid.ScrollIntoView(selections[0]);
                }
            }
        }

        /// <summary>
        /// Returns the data width of 5 horizontal screen pixels. For example, if 100 pixels span 10
        /// data units, the result is 0.5.
        /// </summary>
        private double GetPointToleranceX()
        {
            var dataPoint1 = _pointsChart.Chart.Transform.ScreenToData(new Point(0, 0));
            var dataRect1 =
                dataPoint1.X;
            var dataPoint2 = _pointsChart.Chart.Transform.ScreenToData(new Point(5, 0));
            var dataRect2 =
                dataPoint2.X;
            return Math.Abs(dataRect1 - dataRect2);
        }

        /// <summary>
        /// Returns the data height of 10 vertical screen pixels, found the same way as the X
        /// tolerance.
        /// </summary>
        private double GetPointToleranceY()
        {
            var dataPoint1 = _pointsChart.Chart.Transform.ScreenToData(new Point(0, 0));
            var dataRect1 =
                dataPoint1.Y;
            var dataPoint2 = _pointsChart.Chart.Transform.ScreenToData(new Point(0, 10));
            var dataRect2 =
                dataPoint2.Y;
            return Math.Abs(dataRect1 - dataRect2);
        }

        /// <summary>
        /// True only for the irregular types surveyed from the right edge, whose chart is drawn
        /// mirrored.
        /// </summary>
        private bool InvertX
        {
            get
            {
                return (ViewModel.ChannelType == ChannelType.Irregular ||
                        ViewModel.ChannelType == ChannelType.IrregularPipe) &&
                       ViewModel.SurveyOrigin == SurveyOrigin.RightEdgeOfWater;
            }
        }


        private void DeleteEquation(object sender, RoutedEventArgs e)
        {
            // Removes the selected equation and refreshes the derived values.
            ViewModel.AreaEquations.Remove(ViewModel.SelectedEquation);
            ViewModel.RefreshValues();
        }

        private void AddEquation(object sender, RoutedEventArgs e)
        {
            // Finds the highest stage across all equations. The nullable cast makes Max return
            // null on an empty list instead of throwing. The new equation's MinStage starts at
            // that value, so equations ending at 1.5 and 3 prefill 3, and an empty list prefills
            // NaN.
            var maxStage = ViewModel.AreaEquations.Max(ae => (double?)Math.Max(ae.MinStage, ae.MaxStage));
            var areaEquation = AreaEquationEditor.ShowDialog(ViewModel.Resolver,
                                                             new AreaEquation(AreaEquationType.Quadratic,
                                                                              maxStage.HasValue
                                                                                  ? (double)maxStage
                                                                                  : double.NaN,
                                                                              double.NaN, double.NaN,
                                                                              double.NaN, double.NaN), Owner);

            // A null result from the dialog leaves the list unchanged.
            if (areaEquation != null)
            {
                AddEquationToCorrectPositionInList(areaEquation);
            }
        }

        private void EditEquationClick(object sender, RoutedEventArgs e)
        {
            EditEquation();
        }

        private void EquationsDoubleClick(object sender, MouseButtonEventArgs e)
        {
            EditEquation();
        }

        /// <summary>
        /// An edit removes the old equation and inserts its replacement again in sorted order, so a
        /// changed MinStage moves it to its new place.
        /// </summary>
        public void EditEquation()
        {
            if (ViewModel.SelectedEquation == null)
                return;

            var newEquation = AreaEquationEditor.ShowDialog(ViewModel.Resolver, ViewModel.SelectedEquation, Owner);
            if (newEquation != null)
            {
                ViewModel.AreaEquations.Remove(ViewModel.SelectedEquation);
                AddEquationToCorrectPositionInList(newEquation);
            }
        }

        private void AddEquationToCorrectPositionInList(AreaEquation areaEquation)
        {
            // The insert index is the number of equations with a smaller MinStage, which keeps a
            // sorted list sorted. An equal MinStage goes before the existing ones. For example,
            // stages 0, 2, 4 plus a new 3 give index 2, so the order becomes 0, 2, 3, 4.
            ViewModel.AreaEquations.Insert(ViewModel.AreaEquations.Count(e => e.MinStage < areaEquation.MinStage),
                areaEquation);
            // The new equation becomes the selection, so it is highlighted after the refresh.
            ViewModel.SelectedEquation = areaEquation;
            ViewModel.RefreshValues();
        }

        /// <summary>
        /// Writes the cell setting into both the drawing clone and the snapshot at once, without
        /// waiting for OK.
        /// </summary>
        private void Selector_OnSelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            ViewModel.ClonedDataForDrawing.DeviceConfiguration.ChannelShapeConfiguration.IqVelocityCells = ViewModel.IqVelocityCells;
            ViewModel.SystemConfigurationEditorViewModel.DeviceInfoSnapshot.DeviceConfiguration.ChannelShapeConfiguration
                .IqVelocityCells = ViewModel.IqVelocityCells;
        }

        /// <summary>
        /// Pushes the velocity type, channel type and cell setting into the snapshot immediately.
        /// This is what lets the OK check read the current channel type from the snapshot.
        /// </summary>
        private void ComboBox_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            ViewModel.SystemConfigurationEditorViewModel.DeviceInfoSnapshot.DeviceConfiguration.FlowSettingsConfiguration.IndexVelocityType = ViewModel.IndexVelocityType;
            ViewModel.SystemConfigurationEditorViewModel.DeviceInfoSnapshot.DeviceConfiguration.ChannelShapeConfiguration.ChannelType = ViewModel.ChannelType;
            ViewModel.SystemConfigurationEditorViewModel.DeviceInfoSnapshot.DeviceConfiguration.ChannelShapeConfiguration.IqVelocityCells = ViewModel.IqVelocityCells;
            ViewModel.ClonedDataForDrawing.DeviceConfiguration.ChannelShapeConfiguration.IqVelocityCells = ViewModel.IqVelocityCells;
            // With no channel type, the instrument position is reset to zero in both the view
            // model and the snapshot.
            if (ViewModel.ChannelType == ChannelType.None)
            {
                ViewModel.InstrumentY.Value = 0;
                ViewModel.InstrumentZ.Value = 0;
                ViewModel.SystemConfigurationEditorViewModel.DeviceInfoSnapshot.DeviceConfiguration.ChannelShapeConfiguration
                .ChannelInstrumentPosition = new PositionYzz2(0,0,0);
            }

            ViewModel.RefreshValues();
           
        }

    }
}
