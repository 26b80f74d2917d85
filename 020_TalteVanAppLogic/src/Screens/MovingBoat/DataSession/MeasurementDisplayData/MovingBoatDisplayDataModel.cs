/*
 * Holds the per-measurement display layout for a moving-boat session: the columns of the samples
 * table, the sidebar entries, the QC warnings list, and the chart, status window and parameter
 * objects built for the measurement. Layout settings come from two static property bags, one for
 * normal measurements and one for stationary summaries. The constructor reads the bag that fits
 * the measurement, validates what it finds, and falls back to built-in defaults. Each later change
 * to the table columns or the sidebar rebuilds the in-memory bag and asks the measurement to
 * rebuild its display data. The bags reach disk only when the static SaveConfiguration is called.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Globalization;
using System.Linq;
using TalteVan.AppLogic.Screens.MovingBoat.DataSession.Chart;
using TalteVan.AppLogic.Screens.MovingBoat.DataSession.Parameters;
using TalteVan.AppLogic.Screens.MovingBoat.DataSession.QCWarnings;
using TalteVan.AppLogic.Screens.MovingBoat.DataSession.ShipTrack;
using TalteVan.AppLogic.Screens.MovingBoat.DataSession.StatusWindow;
using TalteVan.Framework.Data.MovingBoat;
using TalteVan.Framework.UI.Mvvm;
using TalteVan.Globals;
using TalteVan.Globals.Persistence;
using TalteVan.Globals.Tools;

namespace TalteVan.AppLogic.Screens.MovingBoat.DataSession.MeasurementDisplayData
{
    public sealed class MovingBoatDisplayDataModel : ModelBase, IDisposable
    {
        #region [Members]

        /// <summary>
        /// Static, so it is shared by every instance. UpdateSettings replaces this bag in memory,
        /// and the next instance built for a non-stationary measurement reads that new layout in
        /// its constructor, even before anything is saved.
        /// </summary>
        private static PropertyBag _displayDataConfiguration = SettingsManager.LoadSettings(nameof(MovingBoatDisplayDataModel));
        /// <summary>
        /// The settings key is the text of the field's own name, and SaveConfiguration uses that
        /// same key. Renaming the field without keeping the key would orphan stored stationary
        /// layouts.
        /// </summary>
        private static PropertyBag _stationaryDisplayDataConfiguration = SettingsManager.LoadSettings(
            nameof(_stationaryDisplayDataConfiguration));
        /// <summary>
        /// Each entry pairs a parameter index into Parameters with an element index within that
        /// parameter.
        /// </summary>
        private ReadOnlyCollection<MovingBoatTableDataDisplayParameterInfo> _samplesTableParameters;
        /// <summary>
        /// Both header rows and parameter rows live here. In UpdateSettings, entries with a
        /// ParameterIndex of -1 are left out when the list is saved.
        /// </summary>
        private ReadOnlyCollection<MovingBoatSidebarItemModel> _sidebarFields;
        private ObservableCollection<MovingBoatQCWarningsItemModel> _qcWarningsItems;
        private bool _isDisposed;

        #endregion

        #region [Properties]

        #region [PUBLIC]

        public MovingBoatAdcpMeasurementModel Measurement { get; }
        public bool IsPreviewData { get; }
        public MovingBoatParameters Parameters { get; }
        public ChartsDisplayData Charts { get; }
        public MovingBoatStatusWindowModel StatusWindow { get; }

        public ReadOnlyCollection<MovingBoatTableDataDisplayParameterInfo> SamplesTableParameters
        {
            get => _samplesTableParameters;
            set
            {
                // When SetProperty reports no change, the method returns early, so neither the
                // settings write nor the measurement rebuild runs.
                if(!SetProperty(ref _samplesTableParameters, value))
                {
                    return;
                }

                // Settings are rebuilt before the rebuild, so the shared bag already holds the new
                // layout.
                UpdateSettings();

                // The measurement regenerates its display data so the new column set takes effect.
                Measurement.ReinitializeDisplayData();
            }
        }

        public ReadOnlyCollection<MovingBoatSidebarItemModel> SidebarFields
        {
            get => _sidebarFields;
            set
            {
                // Same pattern as SamplesTableParameters: an unchanged value stops here, while a
                // changed value is written to the shared bag and triggers a display rebuild.
                if(!SetProperty(ref _sidebarFields, value))
                {
                    return;
                }

                UpdateSettings();

                Measurement.ReinitializeDisplayData();
            }
        }

        public ObservableCollection<MovingBoatQCWarningsItemModel> QCWarningsItems
        {
            get => _qcWarningsItems;
            // Only raises change notification. Unlike the two layout properties, QC warnings are
            // not persisted.
            set => SetProperty(ref _qcWarningsItems, value);
        }

        #endregion

        #endregion

        #region [Constructor/Destructor]

        public MovingBoatDisplayDataModel(MovingBoatAdcpMeasurementModel measurement)
        {
            Measurement=measurement;
            // Preview mode applies only while the measurement is real-time and its current
            // real-time step is the preview sample type.
            IsPreviewData=Measurement.IsRealTime&&(Measurement.RealTimeCurrentStep==MovingBoatSampleType.Preview||
                                                   Measurement.RealTimeCurrentStep==MovingBoatSampleType.Preview);

            // Parameters is created first because the rest of the constructor resolves saved names
            // and indices against it.
            Parameters=new MovingBoatParameters(this);
            Charts=new ChartsDisplayData(this, true);
            StatusWindow=new MovingBoatStatusWindowModel();
            _qcWarningsItems=new ObservableCollection<MovingBoatQCWarningsItemModel>();

            // Normal measurements and stationary summaries keep separate layouts, so each kind
            // restores its own columns and sidebar.
            var config=!Measurement.IsStationarySummary? _displayDataConfiguration:_stationaryDisplayDataConfiguration;

            // A null result means nothing is stored under this key. In that case the block is
            // skipped and the defaults are applied at the check further down.
            var samplesTableParameters=config.GetStringArray("SamplesTableParameters", null);
            if(samplesTableParameters!=null)
            {
                var parameters=new List<MovingBoatTableDataDisplayParameterInfo>();
                // Validation is all-or-nothing. Any single bad entry clears this flag, and the
                // whole stored list is then discarded.
                var result=true;
                var pNames=Parameters.Select(p => p.InvariantName).ToArray();
                foreach(var ss in samplesTableParameters)
                {
                    // Entries have the form invariant name, underscore, element index, which is
                    // what UpdateSettings writes. For example, "X_2" splits into "X" and "2". A
                    // name that itself contains an underscore splits into more than two parts and
                    // fails this check.
                    var tuple=ss.Split('_');
                    if(tuple.Length!=2)
                    {
                        result=false;
                        break;
                    }

                    var pIdx=Array.IndexOf(pNames, tuple[0]);
                    // The name must match a known parameter's invariant name.
                    if(pIdx<0||pIdx>=Parameters.Count)
                    {
                        result=false;
                        break;
                    }

                    var param=Parameters[pIdx];
                    // Parameters that are not allowed in the samples table are rejected even if
                    // their names match.
                    if(!param.UseParameterInSamplesTable)
                    {
                        result=false;
                        break;
                    }

                    if(!int.TryParse(tuple[1], NumberStyles.Integer, NumberFormatInfo.InvariantInfo, out var elementIdx))
                    {
                        result=false;
                        break;
                    }

                    // The element index must fall in 0 to ElementCount - 1. For a parameter with
                    // ElementCount 3, "X_3" fails here and "X_2" is accepted.
                    if(elementIdx<0||elementIdx>=param.ElementCount)
                    {
                        result=false;
                        break;
                    }

                    parameters.Add(new MovingBoatTableDataDisplayParameterInfo(pIdx, elementIdx));
                }

                // This guarantees a sample-number column. When no parsed entry refers to
                // SampleNumber, one is inserted at the front with element 0. It also applies to an
                // empty stored array, because All is true on an empty list, which leaves sample
                // number as the only column.
                if(parameters.All(p => Parameters[p.ParameterIndex]!=Parameters.SampleNumber))
                {
                    parameters.Insert(0,
                        new MovingBoatTableDataDisplayParameterInfo(Parameters.IndexOf(Parameters.SampleNumber), 0));
                }

                // Storing directly into the field skips the setter, so nothing is written back and
                // the measurement is not rebuilt during construction.
                if(result)
                {
                    _samplesTableParameters=new ReadOnlyCollection<MovingBoatTableDataDisplayParameterInfo>(parameters);
                }
            }

            // This covers both a missing setting and a stored list that failed validation.
            if(_samplesTableParameters==null)
            {
                ResetDefaultSamplesTableParameters();
            }

            var sidebarFields=config.GetStringArray("SidebarFields", null);
            if(sidebarFields!=null)
            {
                // Each stored invariant name is resolved to the first parameter with that name
                // that may appear in the sidebar. Unknown or disallowed names give null and are
                // silently dropped.
                var parameters=sidebarFields.Select(parameterInfo =>
                                                        Parameters.FirstOrDefault(p =>
                                                                                      p.InvariantName==parameterInfo&&
                                                                                      p
                                                                                          .UseParameterInSideBar))
                                            .Where(p => p!=null).ToList();

                MovingBoatSidebarItemModel[] sfs;
                // With this setting on, the stored order is not kept. Entries are grouped by
                // parameter group, with higher DisplayPriority groups first and ties broken by
                // group name. Each group gets a header row followed by its parameters sorted by
                // name.
                if(AppLogicSettings.MovingBoatSideBarManualOrderingEnabled)
                {
                    sfs=parameters.GroupBy(p => p.Group).OrderByDescending(g => g.Key.DisplayPriority)
                                  .ThenBy(g => g.Key.Name).SelectMany(g => Enumerable.Concat(
                                                                          new[]
                                                                          {
                                                                              new MovingBoatSidebarItemModel(g.Key.Name)
                                                                          },
                                                                          g.OrderBy(p => p.Name).Select(p =>
                                                                              new MovingBoatSidebarItemModel(
                                                                                  p.Name+(p.Measurement==null ? "" : " ("+p.Measurement.DisplayUnit.Abbreviation+")"),
                                                                                  Parameters.IndexOf(p)))))
                                  .ToArray();
                }
                else
                {
                    // With the setting off, the stored order is kept as is and no group header
                    // rows are added.
                    sfs=parameters.Select(p => new MovingBoatSidebarItemModel(
                                              p.Name+(p.Measurement==null ? "" : " ("+p.Measurement.DisplayUnit.Abbreviation+")"),
                                              Parameters.IndexOf(p))).ToArray();
                }

                // Assigned to the field rather than the property, so construction does not write
                // settings or trigger a rebuild.
                _sidebarFields=new ReadOnlyCollection<MovingBoatSidebarItemModel>(sfs);
            }

            // When no sidebar setting is stored, the defaults are used. An empty stored array
            // instead yields an empty, non-null sidebar.
            if(_sidebarFields==null)
            {
                ResetDefaultSidebarFields();
            }
        }

        #endregion

        #region [Method Implementation]

        /// <summary>
        /// Builds a fresh bag from the current layout and swaps it in for the static one. Keys from
        /// the previous bag that are not written here are lost. Both properties are read, so this
        /// must run only after both fields are set, which the constructor ensures before any setter
        /// can be called.
        /// </summary>
        private void UpdateSettings()
        {
            var config=new PropertyBag();

            // Written in the same name_index form the constructor parses, using invariant
            // formatting so the round trip does not depend on culture.
            config.SetStringArray("SamplesTableParameters", SamplesTableParameters
                                                               .Select(pi =>
                                                                           Parameters[pi.ParameterIndex]
                                                                               .InvariantName+"_"+
                                                                           pi.ElementIndex.ToString(
                                                                               NumberFormatInfo.InvariantInfo))
                                                               .ToArray());

            // Only the invariant names of parameter rows are saved. On load, headers are rebuilt
            // or omitted depending on the manual-ordering setting.
            config.SetStringArray("SidebarFields", SidebarFields
                                                  .Where(sf => sf.ParameterIndex!=-1)
                                                  .Select(sf => Parameters[sf.ParameterIndex].InvariantName).ToArray());

            // Each non-null chart holder property the helper finds on this model saves its own
            // configuration under the property name. Ordering by key keeps the bag's contents in a
            // stable order.
            foreach(var ch in this.GetPropertiesWithNamesOfType<MovingBoatChartHolderModel>().Where(ch => ch.Value!=null)
                    .OrderBy(p => p.Key))
            {
                config.SetPropertyBag(ch.Key, ch.Value.SerializeConfiguration());
            }

            // Ship-track models are saved the same way as chart holders, one nested bag per
            // property name.
            foreach(var st in this.GetPropertiesWithNamesOfType<MovingBoatShipTrackModel>()
                    .Where(ch => ch.Value!=null).OrderBy(p => p.Key))
            {
                config.SetPropertyBag(st.Key, st.Value.SerializeConfiguration());
            }

            // The target bag follows the same stationary split used when loading in the
            // constructor.
            if(!Measurement.IsStationarySummary)
            {
                _displayDataConfiguration=config;
            }

            else
            {
                _stationaryDisplayDataConfiguration=config;
            }
        }

        /// <summary>
        /// Builds the default column set for the measurement kind. Every default column uses
        /// element 0.
        /// </summary>
        public void ResetDefaultSamplesTableParameters()
        {
            ReadOnlyCollection<MovingBoatTableDataDisplayParameterInfo> mbtddps;

            if(!Measurement.IsStationarySummary)
            {
                mbtddps=new ReadOnlyCollection<MovingBoatTableDataDisplayParameterInfo>(
                    new[] {
                        new MovingBoatTableDataDisplayParameterInfo(Parameters.IndexOf(Parameters.SampleType), 0),
                        new MovingBoatTableDataDisplayParameterInfo(Parameters.IndexOf(Parameters.SampleNumber), 0),
                        new MovingBoatTableDataDisplayParameterInfo(Parameters.IndexOf(Parameters.SampleTime), 0),
                        new MovingBoatTableDataDisplayParameterInfo(Parameters.IndexOf(Parameters.TrackDistance), 0),
                        new MovingBoatTableDataDisplayParameterInfo(Parameters.IndexOf(Parameters.Dmg), 0),
                        new MovingBoatTableDataDisplayParameterInfo(Parameters.IndexOf(Parameters.Depth), 0),
                        new MovingBoatTableDataDisplayParameterInfo(Parameters.IndexOf(Parameters.Cells), 0),
                        new MovingBoatTableDataDisplayParameterInfo(
                            Parameters.IndexOf(Parameters.NumberOfSatellites), 0),
                        new MovingBoatTableDataDisplayParameterInfo(Parameters.IndexOf(Parameters.FixQuality), 0),
                        new MovingBoatTableDataDisplayParameterInfo(Parameters.IndexOf(Parameters.MeanSpeed), 0),
                        new MovingBoatTableDataDisplayParameterInfo(Parameters.IndexOf(Parameters.BoatSpeed), 0),
                        new MovingBoatTableDataDisplayParameterInfo(Parameters.IndexOf(Parameters.LeftDischarge), 0),
                        new MovingBoatTableDataDisplayParameterInfo(Parameters.IndexOf(Parameters.RightDischarge), 0),
                        new MovingBoatTableDataDisplayParameterInfo(Parameters.IndexOf(Parameters.TotalDischarge), 0)
                    });
            }
            else
            {
                mbtddps=new ReadOnlyCollection<MovingBoatTableDataDisplayParameterInfo>(
                    new[] {
                        new MovingBoatTableDataDisplayParameterInfo(
                            Parameters.IndexOf(Parameters.UseBottomTrack), 0),
                        new MovingBoatTableDataDisplayParameterInfo(Parameters.IndexOf(Parameters.SampleTime), 0),
                        new MovingBoatTableDataDisplayParameterInfo(Parameters.IndexOf(Parameters.SampleNumber), 0),
                        new MovingBoatTableDataDisplayParameterInfo(
                            Parameters.IndexOf(Parameters.StationaryStationType), 0),
                        new MovingBoatTableDataDisplayParameterInfo(Parameters.IndexOf(Parameters.TrackDistance), 0),
                        new MovingBoatTableDataDisplayParameterInfo(Parameters.IndexOf(Parameters.Depth), 0),
                        new MovingBoatTableDataDisplayParameterInfo(
                            Parameters.IndexOf(Parameters.StationaryNormalVelocityTimeSeries), 0),
                        new MovingBoatTableDataDisplayParameterInfo(
                            Parameters.IndexOf(Parameters.StationaryVelocityCorrectionFactor), 0),
                        new MovingBoatTableDataDisplayParameterInfo(
                            Parameters.IndexOf(Parameters.StationaryFlowAngleCorrection), 0),
                        new MovingBoatTableDataDisplayParameterInfo(
                            Parameters.IndexOf(Parameters.StationaryArea), 0),
                        new MovingBoatTableDataDisplayParameterInfo(
                            Parameters.IndexOf(Parameters.StationaryStationDischarge), 0),
                        new MovingBoatTableDataDisplayParameterInfo(Parameters.IndexOf(Parameters.Cells), 0),
                        new MovingBoatTableDataDisplayParameterInfo(
                            Parameters.IndexOf(Parameters.StationaryPercentDischarge), 0),
                        new MovingBoatTableDataDisplayParameterInfo(
                            Parameters.IndexOf(Parameters.StationaryMeanFlowAngle), 0),
                        new MovingBoatTableDataDisplayParameterInfo(
                            Parameters.IndexOf(Parameters.StationaryAveragingTime), 0),
                        new MovingBoatTableDataDisplayParameterInfo(
                            Parameters.IndexOf(Parameters.StationaryStationSamples), 0),
                        new MovingBoatTableDataDisplayParameterInfo(
                            Parameters.IndexOf(Parameters.StationaryVelocityMethod), 0),
                        new MovingBoatTableDataDisplayParameterInfo(
                            Parameters.IndexOf(Parameters.WaterProfilingTypeText), 0)
                    });
            }

            // While the field is still null, which happens only on the constructor's fallback
            // path, it is set silently. Otherwise the setter runs, so the defaults are written to
            // settings and the display is rebuilt.
            if(_samplesTableParameters==null)
            {
                _samplesTableParameters=mbtddps;
            }
            else
            {
                SamplesTableParameters=mbtddps;
            }
        }

        /// <summary>
        /// Picks the default sidebar parameters for the measurement kind, then lays them out as
        /// grouped rows.
        /// </summary>
        public void ResetDefaultSidebarFields()
        {
            IEnumerable<MovingBoatParameter> cp=null;

            if(!Measurement.IsStationarySummary)
            {
                cp=new List<MovingBoatParameter>
                {
                    Parameters.SampleNumber,
                    Parameters.SampleType,
                    Parameters.Voltage,
                    Parameters.TotalDischarge,
                    Parameters.FixQuality,
                    Parameters.BoatSpeed,
                    Parameters.Depth,
                    Parameters.Cells,
                    Parameters.TrackDistance,
                    Parameters.Dmg,
                    Parameters.BottomTrackRange,
                    Parameters.VerticalBeamRange,
                    Parameters.SpeedInLastCell,
                    Parameters.Temperature
                };
            }
            else
            {
                cp=new List<MovingBoatParameter>
                {
                    Parameters.SampleNumber,
                    Parameters.StationaryStationType,
                    Parameters.TrackDistance,
                    Parameters.Depth
                };
            }

            // The General group always comes first and the other groups follow in name order. Each
            // group gets a header row, then its parameters sorted by name, with the display unit
            // abbreviation appended when the parameter has a measurement. For example, a parameter
            // named Depth with unit m shows as "Depth (m)".
            var items = cp.GroupBy(p => p.Group).OrderBy(g => g.Key == Parameters.Groups.General ? 0 : 1)
                        .ThenBy(g => g.Key.Name).SelectMany(g => new[] {new MovingBoatSidebarItemModel(g.Key.Name)}
                                                                .Concat(g.OrderBy(p => p.Name).Select(p =>
                                                                    new MovingBoatSidebarItemModel(
                                                                        p.Name+(p.Measurement==null ? "" : " ("+p.Measurement.DisplayUnit.Abbreviation+")"),
                                                                        Parameters.IndexOf(p))))).ToArray();

            var sidebarFields=new ReadOnlyCollection<MovingBoatSidebarItemModel>(items);

            // Same silent-or-notify split as in ResetDefaultSamplesTableParameters.
            if(_sidebarFields==null)
            {
                _sidebarFields=sidebarFields;
            }
            else
            {
                SidebarFields=sidebarFields;
            }
        }

        /// <summary>
        /// Fills the sidebar with every parameter that can show as a single value there.
        /// </summary>
        public void AddAllSidebarFields()
        {
            // Only time-series or text parameters with exactly one element that are allowed in the
            // sidebar qualify. Unlike the defaults, every group here, General included, is ordered
            // purely by name.
            var items = Parameters.Where(p =>
                                         (p.ParameterType==MovingBoatParameterType.TimeSeries||
                                          p.ParameterType==MovingBoatParameterType.Text)&&p.ElementCount==1 &&
                                         p.UseParameterInSideBar).ToList().GroupBy(p => p.Group)
                                  .OrderBy(g => g.Key.Name).SelectMany(g =>
                                                                           new[] {new MovingBoatSidebarItemModel(g.Key.Name)}
                                                                              .Concat(g.OrderBy(p => p.Name).Select(p =>
                                                                                  new MovingBoatSidebarItemModel(
                                                                                      p.Name+
                                                                                      (p.Measurement==null ? "" : " ("+p.Measurement.DisplayUnit
                                                                                                 .Abbreviation+")"),
                                                                                      Parameters.IndexOf(p)))))
                                  .ToArray();

            var sidebarFields=new ReadOnlyCollection<MovingBoatSidebarItemModel>(items);

            if(_sidebarFields==null)
            {
                _sidebarFields=sidebarFields;
            }
            else
            {
                SidebarFields=sidebarFields;
            }
        }

        /// <summary>
        /// Static, so it saves the shared layouts of all instances at once. It covers only this
        /// model's two bags, and the chart configuration is saved separately through
        /// ChartsDisplayData at the end.
        /// </summary>
        public static void SaveConfiguration()
        {
            try
            {
                // The stored settings are compared with the in-memory bag in compact string form,
                // and a bag is written only when the two differ, which avoids needless writes.
                if(SettingsManager.LoadSettings(nameof(MovingBoatDisplayDataModel)).ToCompactString()!=
                   _displayDataConfiguration.ToCompactString())
                {
                    SettingsManager.SaveSettings(
                        nameof(MovingBoatDisplayDataModel), _displayDataConfiguration);
                }

                if(SettingsManager.LoadSettings(nameof(_stationaryDisplayDataConfiguration))
                                  .ToCompactString()!=
                   _stationaryDisplayDataConfiguration.ToCompactString())
                {
                    SettingsManager.SaveSettings(
                        nameof(_stationaryDisplayDataConfiguration), _stationaryDisplayDataConfiguration);
                }
            }
            catch(Exception e) when(PlatformUtilities.IsCommonException(e))
            {
            }

            // This runs after the try block, so chart configuration is saved even when saving the
            // display layouts hit a common exception.
            ChartsDisplayData.SaveConfiguration();
        }

        public void Dispose()
        {
            // The guard makes repeated Dispose calls harmless, so Charts is disposed at most once.
            if(_isDisposed)
            {
                return;
            }
            _isDisposed=true;

            Charts.Dispose();
        }

        #endregion
    }
}
