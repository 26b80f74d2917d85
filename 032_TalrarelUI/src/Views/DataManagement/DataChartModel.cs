/*
 * Holds the state of one chart on a data-management screen: a left and a right graph
 * configuration, visibility, the x-axis mode, and y-axis limits for each side. The owning
 * DataManagementViewModel supplies the resolver and the starting x-axis mode, and is called back
 * when visibility changes. Every setter returns early when the value is unchanged. The visibility,
 * axis-mode, scaling-mode and manual-limit setters then raise a change notification, while the
 * automatic-limit setters only store the value.
 */
using Talrarel.BusinessLogic.Devices;
using Talrarel.Framework.UI;
using Talrarel.Globals.Localization;

namespace Talrarel.UI.Views.DataManagement
{
    public sealed class DataChartModel : ControlModelBase
    {
        #region Fields

        private bool _isVisible;
        private bool _isSampleNumberXAxis;
        private bool _useAutomaticLeftScaling;
        private bool _useAutomaticRightScaling;
        /// <summary>
        /// Manual axis limits start as null, and the scaling flags below start true, so a new chart
        /// begins with automatic scaling on both sides.
        /// </summary>
        private double? _leftYMin;
        private double? _leftYMax;
        private double? _rightYMin;
        private double? _rightYMax;
        /// <summary>
        /// Automatic limits default to 0 until a caller assigns them.
        /// </summary>
        private double _leftYAutoMin;
        private double _leftYAutoMax;
        private double _rightYAutoMin;
        private double _rightYAutoMax;

        #endregion

        #region Constructor

        /// <summary>
        /// The chart's own state is set before the two graph configurations are built, so each
        /// configuration receives a chart whose name, index and flags are already filled in.
        /// </summary>
        public DataChartModel(DataManagementViewModel dataManagementViewModel, int chartIndex, DisplayField displayFieldLeft, DisplayField displayFieldRight, bool isVisible)
            : base(dataManagementViewModel.Resolver)
        {
            DataManagementViewModel = dataManagementViewModel;

            ChartIndex = chartIndex;
            // The index is zero-based and the label is one-based with invariant digits, so index 0
            // yields the localized prefix followed by " 1".
            ChartName = Lang.DataManagement_Chart + " " + (chartIndex + 1).ToString(System.Globalization.NumberFormatInfo.InvariantInfo);

            // The parent's x-axis mode is copied once here. Later changes on the parent reach this
            // chart only through this chart's own setter.
            _isSampleNumberXAxis = DataManagementViewModel.IsSampleNumberXAxis;
            _isVisible = isVisible;

            _useAutomaticLeftScaling = true;
            _useAutomaticRightScaling = true;
            
            LeftGraphConfiguration = new GraphConfigurationControlModel(this, displayFieldLeft);
            RightGraphConfiguration = new GraphConfigurationControlModel(this, displayFieldRight);
        }

        #endregion

        #region Properties

        public DataManagementViewModel DataManagementViewModel { get; private set; }

        public int ChartIndex { get; private set; }

        public string ChartName { get; private set; }

        public GraphConfigurationControlModel LeftGraphConfiguration { get; private set; }

        public GraphConfigurationControlModel RightGraphConfiguration { get; private set; }

        public bool IsVisible
        {
            get
            {
                return _isVisible;
            }
            set
            {
                // This check also stops the caching update below from running when the value is
                // set to what it already is.
                if (_isVisible == value) return;

                _isVisible = value;

                NotifyPropertyChanged("IsVisible");

                // The parent is asked to update field caching only when at least one side shows a
                // field whose type is not System. If both sides show System fields, only the
                // notification is raised.
                if (LeftGraphConfiguration.DisplayField.FieldType != FieldType.System ||
                    RightGraphConfiguration.DisplayField.FieldType != FieldType.System)
                {
                    DataManagementViewModel.UpdateFieldCachingRequirements();
                }
            }
        }

        public bool IsSampleNumberXAxis
        {
            get
            {
                return _isSampleNumberXAxis;
            }
            set
            {
                if (_isSampleNumberXAxis == value) return;

                _isSampleNumberXAxis = value;

                NotifyPropertyChanged("IsSampleNumberXAxis");
            }
        }

        public bool UseAutomaticLeftScaling
        {
            get
            {
                return _useAutomaticLeftScaling;
            }
            set
            {
                if (_useAutomaticLeftScaling == value) return;

                _useAutomaticLeftScaling = value;

                NotifyPropertyChanged("UseAutomaticLeftScaling");
            }
        }

        public bool UseAutomaticRightScaling
        {
            get
            {
                return _useAutomaticRightScaling;
            }
            set
            {
                if (_useAutomaticRightScaling == value) return;

                _useAutomaticRightScaling = value;

                NotifyPropertyChanged("UseAutomaticRightScaling");
            }
        }
        public double? LeftYMin
        {
            get
            {
                return _leftYMin;
            }
            set
            {
                // Lifted equality on double? treats two nulls as equal and treats null against any
                // number as different. Setting NaN always counts as a change and notifies each
                // time, because NaN never equals itself.
                if (_leftYMin == value) return;

                _leftYMin = value;

                NotifyPropertyChanged("LeftYMin");
            }
        }

        public double? LeftYMax
        {
            get
            {
                return _leftYMax;
            }
            set
            {
                if (_leftYMax == value) return;

                _leftYMax = value;

                NotifyPropertyChanged("LeftYMax");
            }
        }

        public double? RightYMin
        {
            get
            {
                return _rightYMin;
            }
            set
            {
                if (_rightYMin == value) return;

                _rightYMin = value;

                NotifyPropertyChanged("RightYMin");
            }
        }

        public double? RightYMax
        {
            get
            {
                return _rightYMax;
            }
            set
            {
                if (_rightYMax == value) return;

                _rightYMax = value;

                NotifyPropertyChanged("RightYMax");
            }
        }

        public double LeftYAutoMin
        {
            get
            {
                return _leftYAutoMin;
            }
            set
            {
                // Unlike the manual limits, the four automatic limits store the new value without
                // raising any property-change notification.
                if (_leftYAutoMin == value) return;

                _leftYAutoMin = value;
            }
        }

        public double LeftYAutoMax
        {
            get
            {
                return _leftYAutoMax;
            }
            set
            {
                if (_leftYAutoMax == value) return;

                _leftYAutoMax = value;
            }
        }

        public double RightYAutoMin
        {
            get
            {
                return _rightYAutoMin;
            }
            set
            {
                if (_rightYAutoMin == value) return;

                _rightYAutoMin = value;
            }
        }

        public double RightYAutoMax
        {
            get
            {
                return _rightYAutoMax;
            }
            set
            {
                if (_rightYAutoMax == value) return;

                _rightYAutoMax = value;
            }
        }

        #endregion
    }
}
