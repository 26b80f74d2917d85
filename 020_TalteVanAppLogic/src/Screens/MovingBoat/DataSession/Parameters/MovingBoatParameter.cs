/*
 * Describes one moving-boat parameter that can appear in the samples table, charts, export or side
 * bar, and reads its values through a getter delegate chosen by its type. The constructor checks
 * that only the getter matching the parameter type is supplied and fixes the Y inversion. It also
 * derives element names, full names, colors and usage flags, all read-only afterwards.
 * GetTimeSeriesData, GetProfileData and GetTextData each refuse any other parameter type, then
 * forward to the stored delegate. MovingBoatParameterGroup holds the names and priority that
 * parameters are grouped under.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using TalteVan.Framework.Calculations;
using TalteVan.Framework.UI.Charting.Drawing;
using TalteVan.Units;

namespace TalteVan.AppLogic.Screens.MovingBoat.DataSession.Parameters
{
    public class MovingBoatParameter
    {
        //Getter Funcs
        private readonly Func<MovingBoatSampleModel, int, double> _getDisplayValueFunc;
        /// <summary>
        /// Of the three getters, only the one that matches ParameterType is non-null. The profile
        /// getter also receives the parameter itself.
        /// </summary>
        private readonly Func<MovingBoatParameter, MovingBoatAdcpMeasurementModel, MovingBoatSampleModel, int, ProfileParameterData> _getProfileFunc;
        private readonly Func<MovingBoatSampleModel, bool, string> _getTextParameterDisplayValueFunc;

        /// <summary>
        /// Throws NullReferenceException for a null invariantName and InvalidOperationException for
        /// one containing an underscore. A getter or textParameterType that does not fit
        /// parameterType throws ArgumentException, and an unknown type throws
        /// NotImplementedException.
        /// </summary>
        public MovingBoatParameter(
            String invariantName,
            string name,
            MovingBoatParameterGroup group,
            MovingBoatParameterType parameterType,
            Measurement measurement = null,
            bool? invertY = null,
            IList<String> elementNames = null,
            IList<UInt32> elementColors = null,
            bool cellScreeningAppliesToProfileParameter = false,
            bool useParameterInSamplesTable = true,
            bool useParameterInCharts = true,
            bool useParameterInMatlabExport = true,
            bool useParameterInSideBar = true,
            bool isDiagnosticParameter = false,
            Func<MovingBoatSampleModel, int, double> getDisplayValueFunc = null,
            Func<MovingBoatParameter, MovingBoatAdcpMeasurementModel, MovingBoatSampleModel, int, ProfileParameterData> getProfileFunc = null,
            MovingBoatTextParameterType? textParameterType = null,
            Func<MovingBoatSampleModel, bool, string> getTextParameterDisplayValueFunc = null)
        {
            #region Property setup
            if (invariantName.Contains("_"))
            {
                throw new InvalidOperationException("'_' should not be used in MovingBoatParameter.InvairantName");
            }

            // invertY defaults to true only for profiles, and a profile given false is rejected;
            // time series and text default to false and accept either value.
            bool _invertY;
            switch (parameterType)
            {
                case MovingBoatParameterType.TimeSeries:
                    _invertY = invertY ?? false;
                    if (getDisplayValueFunc == null || getProfileFunc != null || getTextParameterDisplayValueFunc != null)
                    {
                        throw new ArgumentException("Invalid getter functions for parameter type");
                    }
                    if (textParameterType != null)
                    {
                        throw new ArgumentException("textParameterType should be null for non-text parameters");
                    }
                    break;
                case MovingBoatParameterType.Profile:
                    _invertY = invertY ?? true;
                    if (getDisplayValueFunc != null || getProfileFunc == null || getTextParameterDisplayValueFunc != null)
                    {
                        throw new ArgumentException("Invalid getter functions for parameter type");
                    }
                    if (_invertY != true)
                    {
                        throw new ArgumentException("Profile Y not inverted");
                    }
                    if (textParameterType != null)
                    {
                        throw new ArgumentException("textParameterType should be null for non-text parameters");
                    }
                    break;
                case MovingBoatParameterType.Text:
                    _invertY = invertY ?? false;
                    if (getDisplayValueFunc != null || getProfileFunc != null || getTextParameterDisplayValueFunc == null)
                    {
                        throw new ArgumentException("Invalid getter functions for parameter type");
                    }
                    if (textParameterType == null)
                    {
                        throw new ArgumentException("textParameterType should not be null for text parameters");
                    }
                    break;
                default:
                    throw new NotImplementedException();
            }

            InvariantName = invariantName;
            Name = name;
            Group = group;
            ParameterType = parameterType;
            Measurement = measurement;
            InvertY = _invertY;

            String defaultName = Name;
            // A null list yields a single element named after the parameter.
            if (elementNames == null)
            {
                elementNames = new[] { defaultName };
            }

            ElementNames = new ReadOnlyCollection<String>(elementNames);
            // A single element carrying the parameter's own name keeps that name as its full name.
            // Otherwise each becomes Name, a dot and the element name, so Velocity with East and
            // North gives Velocity.East and Velocity.North.
            if (ElementNames.Count == 1 && ElementNames[0] == defaultName)
            {
                FullElementNames = new ReadOnlyCollection<String>(new[] { defaultName });
            }
            else
            {
                FullElementNames = new ReadOnlyCollection<String>(elementNames.Select(en => Name + "." + en).ToArray());
            }

            ElementCount = ElementNames.Count;
            // Supplied colors come first and default multi-line colors fill the rest. Take trims
            // the list to ElementCount, so extra supplied colors are dropped.
            ElementColors = new ReadOnlyCollection<UInt32>((elementColors ?? new UInt32[0]).Concat(Colors.DefaultMultiLineColors).Take(ElementCount).ToArray());

            _getDisplayValueFunc = getDisplayValueFunc;
            _getProfileFunc = getProfileFunc;

            TextParameterType = textParameterType;
            _getTextParameterDisplayValueFunc = getTextParameterDisplayValueFunc;

            CellScreeningAppliesToProfileParameter = cellScreeningAppliesToProfileParameter;
            // Profile parameters never appear in the samples table and text parameters never
            // appear in charts, whatever flags the caller passes.
            UseParameterInSamplesTable = useParameterInSamplesTable && (ParameterType == MovingBoatParameterType.TimeSeries || ParameterType == MovingBoatParameterType.Text);
            UseParameterInCharts = useParameterInCharts && (ParameterType != MovingBoatParameterType.Text);
            UseParameterInMatlabExport = useParameterInMatlabExport;
            UseParameterInSideBar = useParameterInSideBar;
            IsDiagnosticParameter = isDiagnosticParameter;
            #endregion
        }

        public String InvariantName { get; }
        public String Name { get; }
        public MovingBoatParameterGroup Group { get; }
        public MovingBoatParameterType ParameterType { get; }
        public Measurement Measurement { get; }
        public bool InvertY { get; }
        public int ElementCount { get; }
        public ReadOnlyCollection<String> ElementNames { get; }
        public ReadOnlyCollection<String> FullElementNames { get; }
        public ReadOnlyCollection<UInt32> ElementColors { get; }
        public MovingBoatTextParameterType? TextParameterType { get; }
        public bool CellScreeningAppliesToProfileParameter { get; }
        public bool UseParameterInSamplesTable { get; }
        public bool UseParameterInCharts { get; }
        public bool UseParameterInMatlabExport { get; }
        public bool UseParameterInSideBar { get; }
        public bool IsDiagnosticParameter { get; }

        /// <summary>
        /// Throws InvalidOperationException unless this is a time-series parameter, then returns
        /// the getter's value for the sample and element index.
        /// </summary>
        public double GetTimeSeriesData(MovingBoatSampleModel sampleModel, int elementIndex)
        {
            if (ParameterType != MovingBoatParameterType.TimeSeries)
            {
                throw new InvalidOperationException();
            }

            if (elementIndex > ElementCount)
            {
                throw new ArgumentException("element index");
            }
            return _getDisplayValueFunc(sampleModel, elementIndex);
        }

        /// <summary>
        /// The same guard applies to profile parameters; the getter receives this parameter, the
        /// measurement, the sample and the element index.
        /// </summary>
        public ProfileParameterData GetProfileData(MovingBoatAdcpMeasurementModel measurement, MovingBoatSampleModel sample, int elementIndex)
        {
            if (ParameterType != MovingBoatParameterType.Profile)
            {
                throw new InvalidOperationException();
            }

            if (elementIndex > ElementCount)
            {
                throw new ArgumentException("element index");
            }
            return _getProfileFunc(this, measurement, sample, elementIndex);
        }

        /// <summary>
        /// Text values take no element index, and returnInvariantText is passed to the getter
        /// unchanged.
        /// </summary>
        public String GetTextData(MovingBoatSampleModel sample, Boolean returnInvariantText)
        {
            if (ParameterType != MovingBoatParameterType.Text)
            {
                throw new InvalidOperationException();
            }

            return _getTextParameterDisplayValueFunc(sample, returnInvariantText);
        }
    }

    /// <summary>
    /// Plain holder for a group's invariant name, display name and DisplayPriority, which defaults
    /// to 0; nothing shown here sorts by it.
    /// </summary>
    public class MovingBoatParameterGroup
    {
        public MovingBoatParameterGroup(String invariantName, String name, Int32 displayPriority = 0)
        {
            InvariantName = invariantName;
            Name = name;
            DisplayPriority = displayPriority;
        }

        public String InvariantName { get; }
        public String Name { get; }
        public int DisplayPriority { get; }
    }
}
