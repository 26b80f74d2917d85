/*
 * Keeps an editable list of stations ordered by location and numbered from 1, and returns that
 * list as the screen's result once it validates. AddStation goes through UpdateStation.
 * UpdateStation removes the old entry, may switch the opposite bank and copy chosen settings onto
 * every station, then inserts the new station at a location-sorted index. Both UpdateStation and
 * RemoveStations finish with ReorderStations, which renumbers the stations. ValidateInternal
 * checks the input fields, the two edge banks and the island edge pairs before calling SetResult.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using TalteVan.Framework.Data.Stationary;
using TalteVan.Framework.UI.InputFields;
using TalteVan.Framework.UI.Mvvm;
using TalteVan.Localization;
using ValidationResult = TalteVan.Framework.UI.InputFields.ValidationResult;

namespace TalteVan.AppLogic.Screens.Stationary.DataEditing
{
    public class AllStationsScreenModel : ScreenModelWithResultBase<IList<Station>>
    {
        private readonly ObservableCollection<Station> _stations;

        public AllStationsScreenModel(IEnumerable<Station> stations, DischargeMethod dischargeMethod) :
            base(Lang.Common_StationTemplates)
        {
            // The stations are copied into a private collection; Stations wraps it read-only, so
            // callers see every change but can edit only through these methods.
            _stations = new ObservableCollection<Station>(stations.ToList());
            Stations = new ReadOnlyObservableCollection<Station>(_stations);
            DischargeMethod = dischargeMethod;
        }

        public ReadOnlyObservableCollection<Station> Stations { get; }
        public DischargeMethod DischargeMethod { get; }

        public int AddStation(Station station)
        {
            // With no old station, removal, bank switching and apply-to-all are all skipped; only
            // the sorted insert and renumbering run.
            return UpdateStation(null, station, false, false, false, false, false);
        }

        public void RemoveStations(IList<Station> stations)
        {
            if (!Stations.Any())
                return;

            // The first station may be removed only together with every other station: removing
            // just the first of three throws, removing all three does not.
            if (stations.Contains(Stations.First()) &&
                Stations.Any(st => !stations.Contains(st)))
                throw new ArgumentException(Lang.Stationary_CannotDeleteStartEdgeWhileOtherStationsArePresent);

            foreach (var station in stations)
                _stations.Remove(station);

            // Closes the numbering gaps that the removals leave.
            ReorderStations();
        }

        public int UpdateStation(Station oldStation, Station newStation,
            bool transducerDepthApplyToAll,
            bool userWaterDepthApplyToAll, bool screeningDistanceApplyToAll,
            bool velocityMethodApplyToAll, bool extrapolationApplyToAll)
        {
            if (oldStation != null)
            {
                // The old station is removed first, so it is neither counted for the insert index
                // nor found as the other bank below.
                _stations.Remove(oldStation);

                if (oldStation.StationType.IsBank() && newStation.StationType.IsBank() &&
                    oldStation.StationType != newStation.StationType)
                {
                    //if the bank is switched, the other bank also should be switched
                    var otherBankStation = _stations.FirstOrDefault(st => st.StationType.IsBank());
                    // With the old bank already gone, the first bank left is the opposite edge,
                    // and it is switched to the other bank type of newStation's type.
                    if (otherBankStation != null)
                    {
                        var copyOfOtherBankStation = otherBankStation.CloneWithChanges(
                            stationType: newStation.StationType.GetOtherBank());
                        // The clone is inserted at the original's index and the original is then
                        // removed, so the clone takes the original's position.
                        _stations.Insert(_stations.IndexOf(otherBankStation), copyOfOtherBankStation);
                        _stations.Remove(otherBankStation);
                    }
                }

                if (transducerDepthApplyToAll || userWaterDepthApplyToAll || screeningDistanceApplyToAll ||
                    velocityMethodApplyToAll || extrapolationApplyToAll)
                {
                    // Each station becomes a clone that takes the selected fields from newStation
                    // and keeps its own values otherwise; the velocity flag carries both compass
                    // and velocity method. newStation is not in the list yet and is inserted later
                    // unchanged.
                    for (var index = 0; index < Stations.Count; index++)
                    {
                        _stations[index] = _stations[index].CloneWithChanges(
                            transducerDepth: transducerDepthApplyToAll
                                ? newStation.TransducerDepth
                                : _stations[index].TransducerDepth,
                            userWaterDepth: userWaterDepthApplyToAll
                                ? newStation.UserWaterDepth
                                : _stations[index].UserWaterDepth,
                            screeningDistance: screeningDistanceApplyToAll
                                ? newStation.ScreeningDistance
                                : _stations[index].ScreeningDistance,
                            enableCompass: velocityMethodApplyToAll ? newStation.EnableCompass : _stations[index].EnableCompass,
                            velocityMethod: velocityMethodApplyToAll ? newStation.VelocityMethod : _stations[index].VelocityMethod,
                            extrapolationConfiguration: extrapolationApplyToAll ? newStation.ExtrapolationConfiguration : _stations[index].ExtrapolationConfiguration
                        );
                    }
                }
            }

            // With zero or one station there is no direction to compare, so the new station is
            // appended.
            if (_stations.Count <= 1)
            {
                _stations.Add(newStation);
                ReorderStations();
                return (_stations.Count - 1);
            }

            // The first two stations set the direction. Locations 0, 5, 10 and a new 7 give index
            // 2; for 10, 5, 0 only 10 counts, giving index 1. Equal locations are not counted, so
            // the new station goes before its ties.
            var insertIndex = (_stations[0].Location < _stations[1].Location)
                ? _stations.Count(st => st.Location < newStation.Location)
                : _stations.Count(st => st.Location > newStation.Location);
            _stations.Insert(insertIndex, newStation);
            ReorderStations();
            // ReorderStations replaces items in place without moving them, so this index is still
            // the new station's position.
            return insertIndex;
        }

        private void ReorderStations()
        {
            // Stations already carrying the number i+1 are left as they are; the others are
            // replaced by clones with that number.
            for (var i = 0; i < _stations.Count; i++)
            {
                var st = _stations[i];
                if (st.StationNumber != i + 1)
                {
                    _stations[i] = st.CloneWithChanges(stationNumber: (i + 1));
                }
            }
        }

        protected override ValidationResult ValidateInternal()
        {
            var validationResult = ValidateInputFields();
            if (!validationResult.IsSuccessful)
                return validationResult;

            if (Stations.Any())
            {
                // Both ends must be banks of different types; an empty list skips these checks and
                // passes.
                if (!Stations.First().StationType.IsBank() ||
                    !Stations.Last().StationType.IsBank() ||
                    Stations.First().StationType == Stations.Last().StationType)
                {
                    return new ValidationResult(ValidationType.Context, false,
                        Lang.Stationary_EdgeStationsMissingOrIncorrect, this);
                }

                //Ensure islands end stations are present
                for (var i = 0; i < Stations.Count; i++)
                {
                    // Each IslandEdge must be followed directly by another, and i++ consumes that
                    // pair, so three in a row fail unless a fourth follows.
                    if (Stations[i].StationType == StationType.IslandEdge)
                    {
                        if (i < (Stations.Count - 1) && Stations[i + 1].StationType == StationType.IslandEdge)
                        {
                            i++;
                        }
                        else
                        {
                            return new ValidationResult(ValidationType.Context, false,
                                Lang.Stationary_MissingIslandEndStation, this);
                        }
                    }
                }
            }

            // The result is the live internal collection, not a copy.
            SetResult(_stations);
            return ValidationResult.DefaultSuccessContextValidation;
        }
    }
}
