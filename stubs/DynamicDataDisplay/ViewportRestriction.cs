// Stand-in for DynamicDataDisplay's ViewportRestriction: a
// rule that may change each proposed visible rectangle of a viewport.
using System;

namespace Microsoft.Research.DynamicDataDisplay.ViewportRestrictions
{
    public abstract class ViewportRestriction
    {
        public abstract DataRect Apply(DataRect previousDataRect, DataRect proposedDataRect, Viewport2D viewport);

        public event EventHandler Changed;

        protected void RaiseChanged()
        {
            var handler = Changed;
            if (handler != null) handler(this, EventArgs.Empty);
        }
    }
}
