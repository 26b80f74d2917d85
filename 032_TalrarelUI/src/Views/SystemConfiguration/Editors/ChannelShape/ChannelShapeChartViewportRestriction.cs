using System;
using Microsoft.Research.DynamicDataDisplay;
using Microsoft.Research.DynamicDataDisplay.ViewportRestrictions;

namespace Talrarel.UI.Views.SystemConfiguration.Editors.ChannelShape
{
    /// <summary>
    /// The viewport rule of the channel shape chart. It puts itself on the chart it is placed in.
    /// A proposed area that is empty or not a number falls back to the suggested area (the shape
    /// with a margin); with a fixed ratio, one metre spans as many pixels across as up, so the
    /// cross-section is not distorted: the area is widened around its centre along the shorter
    /// side.
    /// </summary>
    public sealed class ChannelShapeChartViewportRestriction : ViewportRestriction, IPlotterElement
    {
        private Plotter _plotter;
        private bool _fixedRatio;
        private DataRect _suggestedVisible = new DataRect(0, 0, 1, 1);

        public bool FixedRatio
        {
            get { return _fixedRatio; }
            set
            {
                _fixedRatio = value;
                RaiseChanged();
            }
        }

        public DataRect SuggestedVisible
        {
            get { return _suggestedVisible; }
            set
            {
                _suggestedVisible = value;
                RaiseChanged();
            }
        }

        public Plotter Plotter
        {
            get { return _plotter; }
        }

        public override DataRect Apply(DataRect previousDataRect, DataRect proposedDataRect, Viewport2D viewport)
        {
            if (proposedDataRect.IsEmpty || double.IsNaN(proposedDataRect.Width) || double.IsNaN(proposedDataRect.Height))
            {
                proposedDataRect = _suggestedVisible;
            }

            var output = viewport.Output;
            if (!_fixedRatio || output.Width <= 0 || output.Height <= 0 || proposedDataRect.Width <= 0 || proposedDataRect.Height <= 0)
            {
                return proposedDataRect;
            }

            double unitsPerPixel = Math.Max(proposedDataRect.Width / output.Width, proposedDataRect.Height / output.Height);
            double width = unitsPerPixel * output.Width;
            double height = unitsPerPixel * output.Height;
            var center = proposedDataRect.Center;
            return new DataRect(center.X - width / 2, center.Y - height / 2, width, height);
        }

        void IPlotterElement.OnPlotterAttached(Plotter plotter)
        {
            _plotter = plotter;
            var plotter2D = plotter as Plotter2D;
            if (plotter2D != null)
            {
                plotter2D.Viewport.Restrictions.Add(this);
            }
        }

        void IPlotterElement.OnPlotterDetaching(Plotter plotter)
        {
            var plotter2D = plotter as Plotter2D;
            if (plotter2D != null)
            {
                plotter2D.Viewport.Restrictions.Remove(this);
            }
            _plotter = null;
        }
    }
}
