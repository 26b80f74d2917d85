/*
 * Parses the results file written next to a FlowTracker 1 XML file (same path, ".dis" extension)
 * into discharge totals, uncertainty figures and per-station values, all converted to base units.
 * The constructor reads the file line by line and drives a small state machine over the private
 * InputSection enum. Whole-line headers, the ST column header and the station units row move the
 * state forward, and each state decides which line shapes are read and which are skipped. Totals
 * and Stations are filled as the lines stream past. At the end of the file, the station count
 * declared in the general section must match the stations read, or an IOException is thrown.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;

using TalteVan.Framework.Data;
using TalteVan.Framework.Data.Calculations;
using TalteVan.Units.MeasurementTypeImplementations;

namespace TalteVan.Framework.FlowTracker1
{
    /// <summary>
    /// Calculation results from FlowTracker 1
    /// </summary>
    public class FlowTracker1Results
    {
        /// <summary>
        /// Create a calculation results for a FlowTracker 1 XML file
        /// </summary>
        /// <param name="flowTracker1FilePath">Full path of FlowTracker 1 XML file</param>
        public FlowTracker1Results( string flowTracker1FilePath )
        {
            // Both result holders are created before parsing so the loop can fill them in place;
            // any field the file never mentions keeps whatever default these types give it.
            Totals = new DataFileCalculations();
            Stations = new List<StationCalculations>();

            // Only the extension of the given path is swapped, so the results file must sit in the
            // same folder under the same base name; File.ReadLines streams it lazily and throws if
            // it does not exist.
            string resultFilePath = Path.ChangeExtension( flowTracker1FilePath, ".dis" );

            // Stays 0 when no #_STATIONS line is read, in which case the final check only passes
            // if no station rows were kept either.
            int numberOfStations = 0;
            // Set from the station units row and applied to every later station row; the totals
            // carry their own unit on each line instead.
            bool imperialStationUnits = false;
            // Parsing starts in the general section; the state only changes when a section header,
            // the ST column header or the station units row is seen, and nothing sets it back to
            // General.
            InputSection parsingInput = InputSection.General;
            foreach ( string _line in File.ReadLines( resultFilePath ) )
            {
                if ( string.IsNullOrWhiteSpace( _line ) )
                {
                    //This should not happen.
                    continue;
                }

                // Upper-casing once lets every later comparison use upper-case literals, and
                // RemoveEmptyEntries collapses the runs of spaces used for column alignment into
                // single separators.
                string line = _line.Trim().ToUpperInvariant();
                string[] lineArray = line.Split( new[] { ' ' }, StringSplitOptions.RemoveEmptyEntries );

                // A section header must fill the whole trimmed line; it only switches state and
                // carries no data.
                switch ( line )
                {
                    case "DISCHARGE_UNCERTAINTY_(ISO)":
                        parsingInput = InputSection.UncertaintyIso;
                        continue;
                    case "DISCHARGE_UNCERTAINTY_(STATISTICAL)":
                        parsingInput = InputSection.UncertaintyStatistical;
                        continue;
                    case "SUPPLEMENTAL_DATA":
                        parsingInput = InputSection.SupplementalData;
                        continue;
                    default:
                        break;
                }

                if ( line.StartsWith( "ST " ) )
                {
                    //The format is:
                    //ST  Dist  #MEASUREMENTS  %DEPTH  VELOCITY  %VERTS  WIDTH  %DISTANCE  MEANVAREAFLOW%Q
                    string header = string.Concat( lineArray.Skip( lineArray.Length - 4 ) );
                    // The last four tokens are joined with no separator, so the check ignores how
                    // the final column titles are spaced or split.
                    if ( header != "MEANVAREAFLOW%Q" )
                    {
                        //Invalid format
                        throw new System.IO.IOException( "Invalid format" );
                    }

                    // PreStations waits for the units row that follows the column header; a "() "
                    // line seen in any other state is not treated as a units row.
                    parsingInput = InputSection.PreStations;
                    continue;
                }

                //Two pass to skip empty lines
                if ( line.StartsWith( "() " )
                    && parsingInput == InputSection.PreStations )
                {
                    //The format is:
                    //()  (M)  (#)  (%)  (M/S) (M/S) (%) (M) (%) (M/S)(M^2)(M^3/S)(%)
                    string unit = string.Concat( lineArray.Skip( lineArray.Length - 4 ) );

                    // The last four unit tokens must match exactly one of two sets, metric or
                    // imperial; any mix or other unit aborts the whole parse.
                    if ( unit != "(M/S)(M^2)(M^3/S)(%)"
                        && unit != "(FT/S)(FT^2)(CFS)(%)" )
                    {
                        //Invalid units
                        throw new System.IO.IOException( "Invalid units" );
                    }

                    imperialStationUnits = unit == "(FT/S)(FT^2)(CFS)(%)";
                    parsingInput = InputSection.Stations;
                    continue;
                }

                //Only general section has this format.
                if ( lineArray.Length == 2
                    && parsingInput == InputSection.General )
                {
                    // In the general section a two-token line is a name and value pair; only
                    // #_STATIONS is kept, and every other pair is skipped so it never reaches the
                    // three-token handling below.
                    switch ( lineArray[ 0 ] )
                    {
                        case "#_STATIONS":
                            if ( !int.TryParse( lineArray[ 1 ],
                                NumberStyles.Integer,
                                NumberFormatInfo.InvariantInfo,
                                out numberOfStations ) )
                            {
                                //Data is corrupted or has been modified externally
                                throw new System.IO.IOException( "Invalid format" );
                            }
                            continue;
                        default:
                            continue;
                    }
                }

                //Supplemental,Total,and Uncertainty sections have this format.
                if ( lineArray.Length == 3 )
                {
                    // Three-token lines are read as name, number and unit; the name is already
                    // upper case from the earlier conversion.
                    string name = lineArray[ 0 ].ToUpperInvariant();

                    double value;
                    //Second Pass to skip empty spot
                    if ( !double.TryParse( lineArray[ 1 ],
                           NumberStyles.Float,
                           NumberFormatInfo.InvariantInfo,
                           out value ) )
                    {
                        // A line whose middle token is not a number is skipped without error,
                        // whatever section it is in.
                        continue;
                    }

                    string unit = lineArray[ 2 ];

                    if ( parsingInput == InputSection.General )
                    {
                        switch ( name )
                        {
                            case "TOTAL_WIDTH":
                                if ( unit != "M"
                                    && unit != "FT" )
                                {
                                    //Invalid units
                                    throw new System.IO.IOException( "Invalid units" );
                                }

                                // Each total is stored in the base unit of its measurement type,
                                // so callers see the same scale whether the file was metric or
                                // imperial; a unit outside the two accepted spellings aborts the
                                // parse.
                                Totals.Width = unit == "M"
                                    ? LengthMeasurementType.MeterUnit.ConvertToBaseUnit( value )
                                    : LengthMeasurementType.FootUnit.ConvertToBaseUnit( value );
                                continue;
                            case "TOTAL_AREA":
                                if ( unit != "M^2"
                                    && unit != "FT^2" )
                                {
                                    //Invalid units
                                    throw new System.IO.IOException( "Invalid units" );
                                }

                                Totals.Area = unit == "M^2"
                                    ? AreaMeasurementType.SquareMeterUnit.ConvertToBaseUnit( value )
                                    : AreaMeasurementType.SquareFootUnit.ConvertToBaseUnit( value );
                                continue;
                            case "TOTAL_DISCHARGE":
                                if ( unit != "M^3/S"
                                    && unit != "CFS" )
                                {
                                    //Invalid units
                                    throw new System.IO.IOException( "Invalid units" );
                                }

                                Totals.Discharge = unit == "M^3/S"
                                    ? FlowMeasurementType.CubicMetersPerSecondUnit.ConvertToBaseUnit( value )
                                    : FlowMeasurementType.CubicFeetPerSecondUnit.ConvertToBaseUnit( value );
                                continue;
                            default:
                                continue;
                        }
                    }

                    // Both uncertainty sections share the same names and the percent unit; only
                    // the target set differs.
                    if ( parsingInput == InputSection.UncertaintyIso
                        || parsingInput == InputSection.UncertaintyStatistical )
                    {
                        if ( unit != "%" )
                        {
                            //Invalid units
                            throw new System.IO.IOException( "Invalid units" );
                        }

                        // The statistical section fills UncertaintyIve.
                        DischargeUncertaintyCalculations discharge = parsingInput == InputSection.UncertaintyIso
                            ? Totals.UncertaintyIso
                            : Totals.UncertaintyIve;

                        // The percent value is converted to the fraction type's base unit once,
                        // before the name picks which field of the chosen set receives it; unknown
                        // names are ignored.
                        value = FractionMeasurementType.PercentUnit.ConvertToBaseUnit( value );
                        switch ( name )
                        {
                            case "OVERALL":
                                discharge.Overall = value;
                                continue;
                            case "ACCURACY":
                                discharge.Accuracy = value;
                                continue;
                            case "DEPTH":
                                discharge.Depth = value;
                                continue;
                            case "VELOCITY":
                                discharge.Velocity = value;
                                continue;
                            case "WIDTH":
                                discharge.Width = value;
                                continue;
                            case "METHOD":
                                discharge.Method = value;
                                continue;
                            case "#_STATIONS":
                                discharge.NumberOfStations = value;
                                continue;
                            default:
                                continue;
                        }
                    }

                    // Three-token lines in any other section, including supplemental data and the
                    // station table, are skipped, so they never reach the station parsing below.
                    continue;
                }

                // Lines of any other token count are only read as station rows once the units row
                // has been accepted; in every other state they are ignored.
                if ( parsingInput == InputSection.Stations )
                {
                    //() (M) (#) (%) (M/S) (M/S) (%) (M) (%) (M/S)(M^2)(M^3/S)(%)
                    //2 5.8 40 85.0 0.19 0.18 0.18 .1 4 0.07 2.92 0.18 *AGH

                    string[] values = line.Split( new[] { ' ' }, StringSplitOptions.RemoveEmptyEntries );

                    // A station row needs at least five tokens: the station number plus the four
                    // trailing columns read below.
                    if ( values.Length < 5 )
                    {
                        //Invalid fohmat
                        throw new System.IO.IOException( "Invalid format" );
                    }

                    // The first token must be an integer or the parse aborts; a row whose number
                    // is not the next expected index (Stations.Count, so 0 for the first kept row)
                    // is skipped, which makes the final count check fail unless #_STATIONS matches
                    // the shorter list.
                    int stationIndex;
                    if ( !int.TryParse( values[ 0 ],
                        NumberStyles.Integer,
                        NumberFormatInfo.InvariantInfo,
                        out stationIndex ) )
                    {
                        //Data is corrupted or has been modified externally.
                        throw new System.IO.IOException( "Invalid data" );
                    }

                    //If one of the station numbers are corrupted then throw the whole file away
                    if ( stationIndex != Stations.Count )
                    {
                        //Data is corrupted or has been modified externally.
                        continue;
                    }

                    //Hacky-Sacky to skip issues with special characters and spaces in value[0]
                    StationCalculations station = new StationCalculations();
                    // Only the last four tokens are read, counted from the end so leading columns
                    // cannot shift them: index 0 is mean velocity, 1 is area, 2 is discharge, and
                    // 3 is parsed but not stored. In the sample row above the four tokens are
                    // 0.07, 2.92, 0.18 and *AGH, so velocity 0.07, area 2.92 and discharge 0.18
                    // are stored and *AGH fails to parse and is passed over.
                    for ( int index = 0; index < 4; index++ )
                    {
                        double value;
                        // A token that does not parse leaves that property as the new
                        // StationCalculations had it, instead of failing the row.
                        if ( double.TryParse( values[ values.Length - 4 + index ],
                            NumberStyles.Float,
                            NumberFormatInfo.InvariantInfo,
                            out value ) )
                        {
                            switch ( index )
                            {
                                case 0:
                                    // The velocity goes in the X component; Y and Z are NaN
                                    // because the row gives only one value.
                                    station.MeanVelocityInVertical =
                                        new XyzData( imperialStationUnits
                                                ? SpeedMeasurementType.FeetPerSecondUnit.ConvertToBaseUnit( value )
                                                : SpeedMeasurementType.MetersPerSecondUnit.ConvertToBaseUnit( value ),
                                            double.NaN,
                                            double.NaN );
                                    continue;
                                case 1:
                                    station.Area = imperialStationUnits
                                        ? AreaMeasurementType.SquareFootUnit.ConvertToBaseUnit( value )
                                        : AreaMeasurementType.SquareMeterUnit.ConvertToBaseUnit( value );
                                    continue;
                                case 2:
                                    station.Discharge = imperialStationUnits
                                        ? FlowMeasurementType.CubicFeetPerSecondUnit.ConvertToBaseUnit( value )
                                        : FlowMeasurementType.CubicMetersPerSecondUnit.ConvertToBaseUnit( value );
                                    continue;
                                default:
                                    continue;
                            }
                        }
                    }

                    // Rows are appended in file order, and only a row numbered Stations.Count is
                    // kept, so a station's position in Stations equals its number in the file.
                    Stations.Add( station );
                }
            }

            // The declared count is compared with the rows actually kept. A missing, duplicated or
            // out-of-order row therefore rejects the whole file: rows numbered 0, 2, 1 keep only 0
            // and 1, so a declared count of 3 fails.
            if ( numberOfStations != Stations.Count )
            {
                //Data is corrupted or has been modified externally.
                throw new System.IO.IOException( "Invalid data" );
            }
        }

        /// <summary>
        /// Totals and uncertainty figures in base units, set only by the constructor.
        /// </summary>
        public DataFileCalculations Totals { get; private set; }

        /// <summary>
        /// Station rows in file order, each at the index given by its station number.
        /// </summary>
        public IList<StationCalculations> Stations { get; private set; }

        /// <summary>
        /// States of the constructor's line parser; the current state decides which line shapes are
        /// read.
        /// </summary>
        private enum InputSection
        {
            /// <summary>
            /// The state before any section header, and the only one that reads #_STATIONS and the
            /// TOTAL_ figures.
            /// </summary>
            General = 0,
            UncertaintyIso,
            UncertaintyStatistical,
            SupplementalData,
            PreStations,
            Stations
        }
    }
}
