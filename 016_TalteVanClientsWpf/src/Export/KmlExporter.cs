/*
 * Builds SharpKml documents that draw each moving-boat measurement's ship track with velocity
 * vectors. Export first creates one line style per track reference. For each measurement it then
 * builds a folder holding one placemark per track reference that yields coordinates, described by
 * the measurement's session summary row. GetTrackAndVelocityVectorLine takes track and vector data
 * from the ship track layer, converts them from UTM to latitude and longitude, and draws an
 * out-and-back spike at each point. ExportOld and GetTrackAndVelocityVectorLineOld build a flatter
 * document with one placemark per measurement, computing vectors per sample from stored latitude,
 * longitude and extrapolated mean velocity.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.IO;
using System.Linq;
using System.Xml.Linq;
using TalteVan.AppLogic.Screens.MovingBoat.DataSession;
using TalteVan.AppLogic.Screens.MovingBoat.DataSession.SessionSummary;
using TalteVan.AppLogic.Screens.MovingBoat.DataSession.ShipTrack;
using TalteVan.Clients.Wpf.Screens.MovingBoat.Session.SessionSummary;
using TalteVan.Framework.Calculations;
using TalteVan.Framework.Data;
using TalteVan.Framework.Data.SessionStorage;
using TalteVan.Framework.Tools;
using TalteVan.Framework.UI.Charting.Tools;
using TalteVan.Localization;
using TalteVan.Units;
using SharpKml.Base;
using SharpKml.Dom;
using Vector = SharpKml.Base.Vector;
using TalteVan.AppLogic.Screens.MovingBoat.DataSession.Parameters;
using TalteVan.Framework.Data.MovingBoat;
using TalteVan.Framework.UI.Charting;
using TalteVan.Framework.UI.Charting.Layers;
using TrackReference = TalteVan.Framework.Data.TrackReference;
using CoordinateSystem = TalteVan.Framework.Data.CoordinateSystem;

namespace TalteVan.Clients.Wpf.Export
{
    /// <summary>
    /// This class exports data in KML format to enable viewing in Google Earth.
    /// </summary>
    public class KmlExporter
    {
        /// <summary>
        /// Styles are added before any placemark refers to them by id. A measurement whose folder
        /// ends up empty is left out, so an empty collection, or one with no usable track, yields a
        /// document holding only the three styles.
        /// </summary>
        public Kml Export(ReadOnlyObservableCollection<MovingBoatAdcpMeasurementModel> adcpMeasurements)
        {
            Document kmlDocument = new Document();

            // Create one style per track reference upfront
            Color32[] trackAndVelocityStyleColor = new[]
            {
                new Color32(-16776961), // Red
                new Color32(-8388480), // Purple
                new Color32(-23296), // Light blue
            };

            // Index i here pairs with index i in the color array, and both loops below assume
            // exactly three entries.
            TrackReference[] trackReferences = new TrackReference[]
            {
                TrackReference.BottomTrack, TrackReference.Gga, TrackReference.Vtg
            };

            for (int i = 0; i < 3; i++)
            {
                kmlDocument.AddStyle(new Style
                {
                    Id = getStyleId(trackReferences[i]),
                    Line = new LineStyle { Color = trackAndVelocityStyleColor[i] },
                });
            }

            // Shared by the style ids and the placemark style URLs so the two match. The
            // reference's ToString text is embedded, giving
            // trackAndVelocityVectorLine_BottomTrack_style for BottomTrack.
            string getStyleId(TrackReference tr)
            {
                return $"trackAndVelocityVectorLine_{tr.ToString()}_style";
            }

            foreach (MovingBoatAdcpMeasurementModel measurement in adcpMeasurements)
            {
                string description = "";
                // Finds the summary row whose Measurement is this model. Without one, the
                // description stays empty.
                var adcpMeasurementSummaryItem =
                    measurement.DataSession.SessionSummary.SessionSummaryItems.FirstOrDefault(si => si.Measurement == measurement);
                if (adcpMeasurementSummaryItem != null)
                {
                    string[] descriptionHeaders =
                        SessionSummaryView.GetCsvHeaders(measurement.DataSession);
                    string[] descriptionValues =
                        SessionSummaryView.GetCsvValues(adcpMeasurementSummaryItem);
                    // Headers and values are paired by position, so they are used only when the
                    // counts agree; otherwise the description stays empty.
                    if (descriptionHeaders.Length == descriptionValues.Length)
                    {
                        // Each line reads header, colon, tab, value. Headers Duration and
                        // Discharge with values 90 and 12 give "Duration:\t90" and
                        // "Discharge:\t12" joined by CRLF.
                        description = String.Join("\r\n", Enumerable.Range(0, descriptionHeaders.Length).Select(ix => descriptionHeaders[ix] + ":\t" + descriptionValues[ix]));
                    }
                }

                Folder measurementFolder = new Folder
                {
                    Name = measurement.AdcpMeasurementDisplayName,
                    Description = new Description(){ Text = description },
                };
                for (int i = 0; i < 3; i++)
                {
                    TrackReference trackReference = trackReferences[i];
                    // Composite tracks are requested only for the reference configured as the
                    // system's track reference, and only when the calculation thresholds enable
                    // them. That placemark's name then gets the localized composite-tracks suffix.
                    bool useCompositeTracks = measurement.TransectSetup.CalculationThresholds.UseCompositeTracks && trackReference == measurement.TransectSetup.SystemConfiguration.TrackReference;
                    LineString trackAndVelocityLine = GetTrackAndVelocityVectorLine(measurement, trackReference, useCompositeTracks);
                    // A reference whose line has no coordinates adds no placemark.
                    if (trackAndVelocityLine.Coordinates.Any())
                    {
                        measurementFolder.AddFeature(new Placemark
                        {
                            StyleUrl = new Uri($"#{getStyleId(trackReference)}", UriKind.Relative),
                            Name = $"{trackReference.Translate()}{(useCompositeTracks ? $" ({Lang.Common_UseCompositeTracks})" : "")}", 
                            Geometry = trackAndVelocityLine,
                        });
                    }
                }
                // A folder is added only when at least one reference produced a placemark.
                if (measurementFolder.Features.Any())
                {
                    kmlDocument.AddFeature(measurementFolder);
                }
            }

            Kml kml = new Kml();
            kml.Feature = kmlDocument;
            return kml;
        }

        /// <summary>
        /// Receives the out results of the UTM conversion. Because every field is filled by an out
        /// argument, the struct counts as assigned without initialization.
        /// </summary>
        struct UtmCoordinates 
        {
            public double UtmNorthing;

            public double UtmEasting;
            public string UtmDesignator;
            public int ZoneNumber;
        }

        /// <summary>
        /// Returns the line for one measurement and track reference, possibly with no coordinates;
        /// Export skips the placemark in that case.
        /// </summary>
        private LineString GetTrackAndVelocityVectorLine(MovingBoatAdcpMeasurementModel adcpMeasurement, TrackReference trackReference, bool useCompositeTracks)
        {
            // Transect measurements use only their transect-section samples; other types are not
            // filtered by sample type.
            MovingBoatSampleType? sampleTypeFilter = adcpMeasurement.AdcpMeasurementType != AdcpMeasurementType.Transect ? null : (MovingBoatSampleType?)MovingBoatSampleType.TransectSection;
            // Of the outputs, only the ship track points, velocity vectors, range offset and track
            // reference speed are read below.
            MovingBoatShipTrackLayer.GlobalExtractRangeAndData(
                adcpMeasurement,
                trackReference,
                true,
                useCompositeTracks,
                sampleTypeFilter,
                out XyRange extractedRange,
                out List<XyData> shipTrackData,
                out List<XyData> velocityVectorData,
                out int extractedShownLength,
                out XyData rangeOffset,
                true, 
                false, 
                false, 
                out double trackReferenceSpeed);
            // A nonzero track reference speed aborts the whole export with an IOException.
            if (trackReferenceSpeed != 0)
            {
                throw new IOException("Invalid track data received from MovingBoatShipTrackLayer.GlobalExtractRangeAndData");
            }

            LineString trackAndVelocityLine = new LineString
            {
                Coordinates = new CoordinateCollection(),
            };
            // When the offset is undefined, no conversion happens and the line comes back with no
            // coordinates.
            if (!rangeOffset.IsUndefined)
            {
                UtmCoordinates startingCoordinates;

                // The offset's Y is passed as latitude and X as longitude. Of the results, only
                // the zone number and designator are read below, so every track point is converted
                // back in the offset's zone.
                UtmConverter.LatLonToUtm(11, rangeOffset.Y, rangeOffset.X, out startingCoordinates.UtmEasting, out startingCoordinates.UtmNorthing, out startingCoordinates.ZoneNumber, out startingCoordinates.UtmDesignator);

                for (int i = 0; i < shipTrackData.Count; i++)
                {
                    XyData eachTrackPoint = shipTrackData[i];
                    // Point i is paired with vector i minus one; the first point adds zero, so its
                    // spike has no length.
                    XyData shipTrackPositionPlusVelocityVectorEndingPosition = eachTrackPoint + (i > 0 ? velocityVectorData[i - 1] : XyData.Zero);

                    double shipTrackX = shipTrackData[i].X;
                    double shipTrackY = shipTrackData[i].Y;
                    double shipTrackPositionPlusVelocityVectorEndingPositionX = shipTrackPositionPlusVelocityVectorEndingPosition.X;
                    double shipTrackPositionPlusVelocityVectorEndingPositionY = shipTrackPositionPlusVelocityVectorEndingPosition.Y;

                    // A point with a NaN coordinate emits nothing, not even its own track
                    // position.
                    if (!(Double.IsNaN(shipTrackX) || Double.IsNaN(shipTrackY)))
                    {
                        // Track X and Y are passed as easting and northing in the starting zone.
                        UtmConverter.UtmToLatLon(11, shipTrackX, shipTrackY, startingCoordinates.ZoneNumber, startingCoordinates.UtmDesignator, out double latitude, out double longitude);
                        UtmConverter.UtmToLatLon(11, shipTrackPositionPlusVelocityVectorEndingPositionX, shipTrackPositionPlusVelocityVectorEndingPositionY, startingCoordinates.ZoneNumber, startingCoordinates.UtmDesignator, out double latitudeHack, out double longitudeHack);

                        // Each point writes start, vector tip, then start again, so one continuous
                        // line draws the vector as a spike and returns to the track. With points
                        // P1 and P2 the sequence is P1, tip1, P1, P2, tip2, P2.
                        trackAndVelocityLine.Coordinates.Add(new Vector(latitude, longitude));
                        trackAndVelocityLine.Coordinates.Add(new Vector(latitudeHack, longitudeHack));
                        trackAndVelocityLine.Coordinates.Add(new Vector(latitude, longitude));
                    }
                }
            }
            return trackAndVelocityLine;
        }


        /// <summary>
        /// Adds one style and one placemark per measurement index, all at the top level of the
        /// document. Each placemark is named by measurement id and configured track reference.
        /// </summary>
        public Kml ExportOld(ReadOnlyObservableCollection<MovingBoatAdcpMeasurementModel> adcpMeasurements)
        {
            Document kmlDocument = new Document();

            Color32 Red = new Color32(255, 0, 0, 255);
            Color32 Green = new Color32(255, 0, 255, 0);
            Color32 Blue = new Color32(255, 255, 0, 0);
            Color32 violet = new Color32(255, 0, 255, 255);
            Color32 orange = new Color32(255, 0, 165, 255);
            Color32 yellow = new Color32(255, 255, 0, 255);

            // Colors cycle by index modulo six, so the seventh measurement (i = 6) reuses the
            // first color.
            ReadOnlyCollection<Color32> trackAndVelocityStyleColor = new ReadOnlyCollection<Color32>(new[] { Red, Green, Blue, violet, orange, yellow });

            for (int i = 0; i < adcpMeasurements.Count; i++)
            {
                // The id here and the URL below come from the same concatenation, so placemark i
                // points to style i, for example trackAndVelocityVectorLine0StyleUrl.
                kmlDocument.AddStyle(new Style
                {
                    Id = ("trackAndVelocityVectorLine" + i.ToString()) + "StyleUrl",
                    Line = new LineStyle { Color = trackAndVelocityStyleColor[i % 6] },
                });



                kmlDocument.AddFeature(new Placemark
                {
                    StyleUrl = new Uri(("#trackAndVelocityVectorLine" + i.ToString()) + "StyleUrl", UriKind.Relative),
                    Name = adcpMeasurements[i].AdcpMeasurementId + " - " + adcpMeasurements[i].TransectSetup.SystemConfiguration.TrackReference.ToString(),
                    Geometry = GetTrackAndVelocityVectorLineOld(adcpMeasurements[i])
                });
            }

            Kml kml = new Kml();
            kml.Feature = kmlDocument;
            return kml;
        }

        /// <summary>
        /// Walks every sample and reads latitude and longitude from the display parameters. The
        /// velocity is the extrapolated mean velocity for the measurement's configured
        /// extrapolation, track reference and coordinate system.
        /// </summary>
        private LineString GetTrackAndVelocityVectorLineOld(MovingBoatAdcpMeasurementModel adcpMeasurement)
        {
            ObservableAppendOnlyThreadSafeCollection<MovingBoatSampleModel> samples = adcpMeasurement.Samples;
            MovingBoatParameter latitude = adcpMeasurement.DisplayData.Parameters.Latitude;
            MovingBoatParameter longitude = adcpMeasurement.DisplayData.Parameters.Longitude;
            int latitudeCount = latitude.ElementCount;
            RiverExtrapolationSetup extrapolation = MovingBoatCalculationsHelper.GetExtrapolationSetupFromExtrapolationConfiguration(adcpMeasurement.TransectSetup.ExtrapolationConfiguration);
            TrackReference trackReference = adcpMeasurement.TransectSetup.SystemConfiguration.TrackReference;
            CoordinateSystem coordinateSystem = adcpMeasurement.TransectSetup.SystemConfiguration.CoordinateSystem;
            LineString trackAndVelocityLine = new LineString
            {
                Coordinates = new CoordinateCollection(),
            };
            foreach (var s in samples)
            {
                double latitudeValue = latitude.GetTimeSeriesData(s, latitudeCount);
                double longitudeValue = longitude.GetTimeSeriesData(s, latitudeCount);
                // Samples with a zero or NaN latitude or longitude are skipped and add no
                // coordinates.
                if (Math.Abs(latitudeValue) > 0 && Math.Abs(longitudeValue) > 0 && !Double.IsNaN(latitudeValue) && !Double.IsNaN(longitudeValue))
                {
                    double latitudeValue_first = latitudeValue;
                    double longitudeValue_first = longitudeValue;
                    XyData velocity = ExtrapolatedMeanVelocity.GetExtrapolatedMeanVelocity(s, extrapolation, trackReference, coordinateSystem);
                    UtmCoordinates currentUtm;
                    // The position goes to UTM so the velocity components can be added to easting
                    // and northing. The shifted point then returns to latitude and longitude using
                    // the same zone and designator.
                    UtmConverter.LatLonToUtm(11, latitudeValue_first, longitudeValue_first, out currentUtm.UtmEasting, out currentUtm.UtmNorthing, out currentUtm.ZoneNumber, out currentUtm.UtmDesignator);
                    UtmCoordinates endUtm;
                    endUtm.UtmEasting = currentUtm.UtmEasting + velocity.X;
                    endUtm.UtmNorthing = currentUtm.UtmNorthing + velocity.Y;
                    endUtm.ZoneNumber = currentUtm.ZoneNumber;
                    endUtm.UtmDesignator = currentUtm.UtmDesignator;
                    UtmConverter.UtmToLatLon(11, endUtm.UtmEasting, endUtm.UtmNorthing, endUtm.ZoneNumber, endUtm.UtmDesignator, out double latitudeValueHack, out double longitudeValueHack);
                    double latitudeValue_second = latitudeValueHack;
                    double longitudeValue_second = longitudeValueHack;

                    // Same start, tip, start triple as the newer method, written once per kept
                    // sample.
                    trackAndVelocityLine.Coordinates.Add(new Vector(latitudeValue_first, longitudeValue_first));
                    trackAndVelocityLine.Coordinates.Add(new Vector(latitudeValue_second, longitudeValue_second));
                    trackAndVelocityLine.Coordinates.Add(new Vector(latitudeValue_first, longitudeValue_first));
                }
            }
            return trackAndVelocityLine;
        }
    }
}
