using System;
using System.Drawing;
using System.Linq;
using TalteVan.Framework.Utilities;

namespace TalteVan.UI.FormsX
{
    /// <summary>
    /// Base class for UI controls.
    /// </summary>
    public abstract class Control
    {
        private bool _isVisible = true;
        private Rectangle _frame;

        /// <summary>
        /// Initializes a new instance of the <see cref="Control"/> class.
        /// </summary>
        protected Control()
        {
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="Control"/> class with the specified frame.
        /// </summary>
        /// <param name="frame">Rectangle defining the position and size of the control.</param>
        protected Control(Rectangle frame)
        {
            // The frame is stored without raising Changed, since no handler can be attached yet
            // during construction.
            _frame = frame;
        }

        /// <summary>
        /// Bounds of the control.
        /// </summary>
        public Rectangle Frame
        {
            get
            {
                return _frame;
            }

            set
            {
                // Assigning an equal rectangle raises no Changed event, so redundant layout
                // updates do not trigger redraws.
                if (_frame == value)
                {
                    return;
                }
                _frame = value;
                NotifyChanged();
            }
        }

        /// <summary>
        /// Visibility of the control.
        /// </summary>
        public virtual bool IsVisible
        {
            get
            {
                return _isVisible;
            }

            set
            {
                // Setting the same visibility again raises no Changed event.
                if (_isVisible == value)
                {
                    return;
                }
                _isVisible = value;
                NotifyChanged();
            }
        }

        /// <summary>
        /// Notify control of the change.
        /// </summary>
        protected void NotifyChanged()
        {
            // The handler is read twice; a handler removed on another thread between the check and
            // the call could leave it null.
            if (Changed != null)
            {
                Changed(this, new ControlChangedEventArgs(this));
            }
        }

        /// <summary>
        /// Event fires when the control state changes.
        /// </summary>
        public event EventHandler<ControlChangedEventArgs> Changed;

        /// <summary>
        /// Renders the control on to the GDI.
        /// </summary>
        /// <param name="graphics">Graphics on which this control is rendered.</param>
        /// <param name="offset">Offset of the control, relative to parent(?)</param>
        public abstract void RenderToGraphics(GraphicsX graphics, Point offset);
    }

    /// <summary>
    /// A <see cref="Control"/> that contains other controls.
    /// </summary>
    public class ContainerControl : Control, IContainsEditable
    {
        /// <summary>
        /// List of child controls.
        /// </summary>
        protected readonly System.Collections.Generic.List<Control> Children = new System.Collections.Generic.List<Control>();

        /// <summary>
        /// Initializes a new instance of the <see cref="ContainerControl"/> class.
        /// </summary>
        public ContainerControl()
        {
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="ContainerControl"/> class with the specified frame.
        /// </summary>
        /// <param name="frame">Rectangle defining the position and size of the control.</param>
        public ContainerControl(Rectangle frame)
            : base(frame)
        {
        }

        /// <summary>
        /// Adds a child control.
        /// </summary>
        /// <typeparam name="T">Type of the child to (be) added.</typeparam>
        /// <param name="child">Child to add.</param>
        /// <returns>Child added.</returns>
        public virtual T AddChild<T>(T child) where T : Control
        {
            // The container subscribes to the child so that any change in the child bubbles up as
            // a change of this container.
            Children.Add(child);
            child.Changed += ChildOnChanged;
            NotifyChanged();
            return child;
        }

        /// <summary>
        /// Removes a child control.
        /// </summary>
        /// <typeparam name="T">Type of the child to (be) removed.</typeparam>
        /// <param name="child">Child to remove.</param>
        public virtual void RemoveChild<T>(T child) where T : Control
        {
            Children.Remove(child);
            // Unsubscribing keeps a removed child from still raising changes on this container;
            // the event is raised even if the child was not present.
            child.Changed -= ChildOnChanged;
            NotifyChanged();
        }

        private void ChildOnChanged(object sender, ControlChangedEventArgs e)
        {
            NotifyChanged();
        }

        /// <summary>
        /// Renders the control on to the GDI.
        /// </summary>
        /// <param name="graphics">Graphics on which this control is rendered.</param>
        /// <param name="offset">Offset of the control, relative to parent.</param>
        public override void RenderToGraphics(GraphicsX graphics, Point offset)
        {
            if (!IsVisible)
            {
                return;
            }
            foreach (Control child in Children)
            {
                // Children are positioned relative to this container, so its own frame origin is
                // added to the parent offset. For example, a frame at (10, 40) under offset (0, 5)
                // draws children from (10, 45).
                child.RenderToGraphics(
                    graphics, new Point(Frame.Left + offset.X, Frame.Top + offset.Y));
            }
        }
        /// <summary>
        /// Returns the list of the child controls.
        /// </summary>
        public System.Collections.Generic.IEnumerable<Control> GetListOfChildren()
        {
            // A copy is returned so that callers iterating it are not affected by later AddChild
            // or RemoveChild calls.
            return Children.ToArray();
        }

        /// <summary>
        /// Provides a flattened list of all child controls, including child containers.
        /// </summary>
        public System.Collections.Generic.IEnumerable<Control> AllChildControls
        {
            get
            {
                // Only goes two levels deep: direct children plus the children of direct child
                // containers; containers nested further are not expanded.
                return Children.Concat(Children.OfType<ContainerControl>().SelectMany(cc => cc.Children));
            }
        }

        /// <inheritdoc/>
        public void RememberOriginalValues()
        {
            // Only children that implement IContainsEditable take part; other controls are
            // skipped.
            foreach (var editableChild in Children.OfType<IContainsEditable>())
            {
                editableChild.RememberOriginalValues();
            }
        }

        /// <inheritdoc/>
        public bool CheckOriginalValuesChanged()
        {
            // Stops at the first child reporting a change; with no editable children the result is
            // false.
            return Children.OfType<IContainsEditable>().Any(editableChild => editableChild.CheckOriginalValuesChanged());
        }
    }
}
