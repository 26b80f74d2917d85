using TalteVan.Framework.UI.Charting.Drawing;
using TalteVan.Framework.UI.Mvvm;

namespace TalteVan.Framework.UI.Charting.Control.FrameElements
{
    public abstract class FrameElementBase : ModelBase
    {
        #region Instance Data

        private bool _isVisible = true;

        #endregion Instance Data

        #region Constructor

        /// <summary>
        /// Derived elements pass limitDrawingToDataArea to choose whether drawing is clipped to the
        /// data area of the frame; it cannot change afterwards.
        /// </summary>
        protected FrameElementBase(ChartModel chart, bool limitDrawingToDataArea)
        {
            Chart = chart;
            LimitDrawingToDataArea = limitDrawingToDataArea;
        }

        #endregion Constructor

        #region Public Properties

        /// <summary>
        /// The chart that this frame element references.
        /// </summary>
        public ChartModel Chart { get; }

        /// <summary>
        /// Gets or sets whether this frame element is visible.
        /// </summary>
        public bool IsVisible
        {
            get => _isVisible;
            set => SetProperty(ref _isVisible, value);
        }

        /// <summary>
        /// Gets whether this frame element limits drawing to the data area of the frame.
        /// </summary>
        public bool LimitDrawingToDataArea { get; }

        #endregion Public Properties

        #region RenderingSupport

        /// <summary>
        /// When implemented, draws this frame element.
        /// </summary>
        public abstract void Draw(IGraphicRenderer renderer);

        #endregion RenderingSupport
    }
}
