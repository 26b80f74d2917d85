/*
 * Hosts an ActiveX graphics control in Windows Forms and exposes its COM interface as ordinary
 * .NET properties, methods and events. AxHost calls AttachInterfaces to fill the ocx field from
 * the live control. Every member checks ocx and forwards the call, or throws
 * InvalidActiveXStateException while no control is attached. CreateSink connects a multicaster
 * object to the control's IGraphicsEvents connection point, and DetachSink releases that
 * connection. The internal Raise methods fire the four public events. The small classes at the end
 * carry each event's values.
 */
using System;
using System.Drawing;
using System.Runtime.InteropServices;
using System.Windows.Forms;
using System.Windows.Forms.VisualStyles;
using System.ComponentModel;
using Components3;

namespace AxComponents3
{
	/// <summary>
	/// The class id here and the string passed to the base constructor must name the same COM
	/// class, or AxHost will create a different control than the one this wrapper casts to.
	/// </summary>
	[AxHost.ClsidAttribute("{839ab50c-9aa4-40d6-be98-28a43d2041f7}")]
	[DefaultEvent( "OnMouseEvent" ), DesignTimeVisible( true )]
	public class AxGraphicsContainer : AxHost
	{
        /// <summary>
        /// Stays null until AttachInterfaces succeeds; each forwarding member tests it before
        /// touching the control.
        /// </summary>
        private IGraphicsContainer ocx = null;
        /// <summary>
        /// Created in CreateSink with a reference to this host.
        /// </summary>
        private AxGraphicsContainerEventMulticaster eventMulticaster;
        /// <summary>
        /// Holds the event connection made in CreateSink; DetachSink disconnects through it.
        /// </summary>
        private ConnectionPointCookie cookie;
        public AxGraphicsContainer() : base("839ab50c-9aa4-40d6-be98-28a43d2041f7") {}

        /// <summary>
        /// The DispId matches the control's dispatch id; Browsable(false) hides the property from
        /// the property grid, and Hidden stops the designer from writing it into generated code.
        /// </summary>
        [DispId(1)]
        [Browsable(false)]
        [DesignerSerializationVisibility( DesignerSerializationVisibility.Hidden )]
        public virtual GraphicsLayers Layers {
          get {
            if (ocx != null) return ocx.Layers;
            throw new AxHost.InvalidActiveXStateException("Layers", AxHost.ActiveXInvokeKind.PropertyGet);
          }
        }
        [DispId(2)]
        [Browsable(false)]
        [DesignerSerializationVisibility( DesignerSerializationVisibility.Hidden )]
        public virtual GraphicsView View {
          get {
            if (ocx != null) return ocx.View;
            throw new AxHost.InvalidActiveXStateException("View", AxHost.ActiveXInvokeKind.PropertyGet);
          }
        }
        /// <summary>
        /// Read-only window handle reported by the control itself as an unsigned 32-bit value, not
        /// the Handle of the hosting Control.
        /// </summary>
        [DispId(5)]
        [Browsable(false)]
        [System.Runtime.InteropServices.ComAliasName("System.UInt32")]
        [DesignerSerializationVisibility( DesignerSerializationVisibility.Hidden )]
        public virtual uint hwnd {
          get {
            if (ocx != null) return ocx.hwnd;
            throw new AxHost.InvalidActiveXStateException("hwnd", AxHost.ActiveXInvokeKind.PropertyGet);
          }
        }
        /// <summary>
        /// Both accessors forward to the control; the setter reports PropertySet rather than
        /// PropertyGet in its exception so the failing direction is visible.
        /// </summary>
        [DispId(6)]
        [DesignerSerializationVisibility( DesignerSerializationVisibility.Hidden )]
        public virtual bool AutoZoom {
          get {
            if (ocx != null) return ocx.AutoZoom;
            throw new AxHost.InvalidActiveXStateException("AutoZoom", AxHost.ActiveXInvokeKind.PropertyGet);
          }
          set {
            if (ocx != null) ocx.AutoZoom = value;
            else throw new AxHost.InvalidActiveXStateException("AutoZoom", AxHost.ActiveXInvokeKind.PropertySet);
          }
        }
        /// <summary>
        /// Passed through unchanged; any limits on the value are applied by the control, not here.
        /// </summary>
        [DispId(7)]
        [DesignerSerializationVisibility( DesignerSerializationVisibility.Hidden )]
        public virtual double MinZoomX {
          get {
            if (ocx != null) return ocx.MinZoomX;
            throw new AxHost.InvalidActiveXStateException("MinZoomX", AxHost.ActiveXInvokeKind.PropertyGet);
          }
          set {
            if (ocx != null) ocx.MinZoomX = value;
            else throw new AxHost.InvalidActiveXStateException("MinZoomX", AxHost.ActiveXInvokeKind.PropertySet);
          }
        }
        [DispId(8)]
        [DesignerSerializationVisibility( DesignerSerializationVisibility.Hidden )]
        public virtual double MinZoomY {
          get {
            if (ocx != null) return ocx.MinZoomY;
            throw new AxHost.InvalidActiveXStateException("MinZoomY", AxHost.ActiveXInvokeKind.PropertyGet);
          }
          set {
            if (ocx != null) ocx.MinZoomY = value;
            else throw new AxHost.InvalidActiveXStateException("MinZoomY", AxHost.ActiveXInvokeKind.PropertySet);
          }
        }
        [DispId(9)]
        [DesignerSerializationVisibility( DesignerSerializationVisibility.Hidden )]
        public virtual bool AllowYZoom {
          get {
            if (ocx != null) return ocx.AllowYZoom;
            throw new AxHost.InvalidActiveXStateException("AllowYZoom", AxHost.ActiveXInvokeKind.PropertyGet);
          }
          set {
            if (ocx != null) ocx.AllowYZoom = value;
            else throw new AxHost.InvalidActiveXStateException("AllowYZoom", AxHost.ActiveXInvokeKind.PropertySet);
          }
        }
        [DispId(11)]
        [Browsable(false)]
        [DesignerSerializationVisibility( DesignerSerializationVisibility.Hidden )]
        public virtual MouseInputManager MouseInput {
          get {
            if (ocx != null) return ocx.MouseInput;
            throw new AxHost.InvalidActiveXStateException("MouseInput", AxHost.ActiveXInvokeKind.PropertyGet);
          }
        }
        [DispId(12)]
        [DesignerSerializationVisibility( DesignerSerializationVisibility.Hidden )]
        public virtual bool ShowScrollBar {
          get {
            if (ocx != null) return ocx.ShowScrollBar;
            throw new AxHost.InvalidActiveXStateException("ShowScrollBar", AxHost.ActiveXInvokeKind.PropertyGet);
          }
          set {
            if (ocx != null) ocx.ShowScrollBar = value;
            else throw new AxHost.InvalidActiveXStateException("ShowScrollBar", AxHost.ActiveXInvokeKind.PropertySet);
          }
        }
        /// <summary>
        /// Unlike most read-only members here, this one stays visible in the property grid but is
        /// still not serialized.
        /// </summary>
        [DispId(13)]
        [DesignerSerializationVisibility( DesignerSerializationVisibility.Hidden )]
        public virtual uint ScrollBarHeight {
          get {
            if (ocx != null) return ocx.ScrollBarHeight;
            throw new AxHost.InvalidActiveXStateException("ScrollBarHeight", AxHost.ActiveXInvokeKind.PropertyGet);
          }
        }
        /// <summary>
        /// Reads and writes the control's own BackColor, not the BackColor inherited from Control,
        /// which this property leaves untouched.
        /// </summary>
        [DispId(14)]
        [DesignerSerializationVisibility( DesignerSerializationVisibility.Hidden )]
        [System.Runtime.InteropServices.ComAliasName("System.UInt32")]
        public virtual Color CtlBackColor {
          get {
            // The control stores an OLE color value; the AxHost helper converts it to a
            // System.Drawing.Color, and the setter converts back the other way.
            if (ocx != null) return GetColorFromOleColor(ocx.BackColor);
            throw new AxHost.InvalidActiveXStateException("CtlBackColor", AxHost.ActiveXInvokeKind.PropertyGet);
          }
          set {
            if (ocx != null) ocx.BackColor = GetOleColorFromColor(value);
            else throw new AxHost.InvalidActiveXStateException("CtlBackColor", AxHost.ActiveXInvokeKind.PropertySet);
          }
        }
        [DispId(15)]
        [Browsable(false)]
        [DesignerSerializationVisibility( DesignerSerializationVisibility.Hidden )]
        public virtual GraphicsGrid Grid {
          get {
            if (ocx != null) return ocx.Grid;
            throw new AxHost.InvalidActiveXStateException("Grid", AxHost.ActiveXInvokeKind.PropertyGet);
          }
        }
        [DispId(16)]
        [Browsable(false)]
        [DesignerSerializationVisibility( DesignerSerializationVisibility.Hidden )]
        public virtual GraphicsLegend Legend {
          get {
            if (ocx != null) return ocx.Legend;
            throw new AxHost.InvalidActiveXStateException("Legend", AxHost.ActiveXInvokeKind.PropertyGet);
          }
        }
        [DispId(17)]
        [Browsable(false)]
        [DesignerSerializationVisibility( DesignerSerializationVisibility.Hidden )]
        public virtual GraphicsLegend RightLegend {
          get {
            if (ocx != null) return ocx.RightLegend;
            throw new AxHost.InvalidActiveXStateException("RightLegend", AxHost.ActiveXInvokeKind.PropertyGet);
          }
        }
        public virtual void Redraw() {
          if (ocx != null) ocx.Redraw();
          else throw new AxHost.InvalidActiveXStateException("Redraw", AxHost.ActiveXInvokeKind.MethodInvoke);
        }
        /// <summary>
        /// The index is passed through as a plain object, so the control decides which types of
        /// index it accepts.
        /// </summary>
        public virtual void RedrawLayer(object vIndex) {
          if (ocx != null) ocx.RedrawLayer(vIndex);
          else throw new AxHost.InvalidActiveXStateException("RedrawLayer", AxHost.ActiveXInvokeKind.MethodInvoke);
        }
        /// <summary>
        /// Only an x range is given; the y range is left to the control.
        /// </summary>
        public virtual void RenderArea(double xMin, double xMax) {
          if (ocx != null) ocx.RenderArea(xMin, xMax);
          else throw new AxHost.InvalidActiveXStateException("RenderArea", AxHost.ActiveXInvokeKind.MethodInvoke);
        }
        public virtual void Render(bool bRegenerate) {
          if (ocx != null) ocx.Render(bRegenerate);
          else throw new AxHost.InvalidActiveXStateException("Render", AxHost.ActiveXInvokeKind.MethodInvoke);
        }
        public virtual void MoveAndRender(double xMove, double xExtraUpdateWidth) {
          if (ocx != null) ocx.MoveAndRender(xMove, xExtraUpdateWidth);
          else throw new AxHost.InvalidActiveXStateException("MoveAndRender", AxHost.ActiveXInvokeKind.MethodInvoke);
        }
        public virtual void RenderLayerNow(object vIndex) {
          if (ocx != null) ocx.RenderLayerNow(vIndex);
          else throw new AxHost.InvalidActiveXStateException("RenderLayerNow", AxHost.ActiveXInvokeKind.MethodInvoke);
        }
        public virtual void SetExtents(double xMin, double xMax, double yMin, double yMax) {
          if (ocx != null) ocx.SetExtents(xMin, xMax, yMin, yMax);
          else throw new AxHost.InvalidActiveXStateException("SetExtents", AxHost.ActiveXInvokeKind.MethodInvoke);
        }
        /// <summary>
        /// When ocx is null the method throws before assigning the out values, which C# permits
        /// because no normal return happens.
        /// </summary>
        public virtual void GetExtents(out double xMin, out double xMax, out double yMin, out double yMax)
        {
          if (ocx != null) ocx.GetExtents(out xMin, out xMax, out yMin, out yMax);
          else throw new AxHost.InvalidActiveXStateException("GetExtents", AxHost.ActiveXInvokeKind.MethodInvoke);
        }
        /// <summary>
        /// Converts integer screen coordinates into double logical coordinates; LogicalToScreen
        /// below does the reverse.
        /// </summary>
        public virtual void ScreenToLogical(int lx, int ly, out double px, out double py)
        {
          if (ocx != null) ocx.ScreenToLogical(lx, ly, out px, out py);
          else throw new AxHost.InvalidActiveXStateException("ScreenToLogical", AxHost.ActiveXInvokeKind.MethodInvoke);
        }
        public virtual void LogicalToScreen(double x, double y, out int px, out int py)
        {
          if (ocx != null) ocx.LogicalToScreen(x, y, out px, out py);
          else throw new AxHost.InvalidActiveXStateException("LogicalToScreen", AxHost.ActiveXInvokeKind.MethodInvoke);
        }
        public virtual void RedrawTopmostAndLegend() {
          if (ocx != null) ocx.RedrawTopmostAndLegend();
          else throw new AxHost.InvalidActiveXStateException("RedrawTopmostAndLegend", AxHost.ActiveXInvokeKind.MethodInvoke);
        }
        /// <summary>
        /// Raised only through the internal Raise methods further down; nothing else in this class
        /// invokes these events.
        /// </summary>
        public event IGraphicsEvents_OnMouseEventEventHandler OnMouseEvent;
        public event IGraphicsEvents_OnUserZoomEventHandler OnUserZoom;
        public event IGraphicsEvents_OnUserScrollEventHandler OnUserScroll;
        public event IGraphicsEvents_OnLimitsChangedEventHandler OnLimitsChanged;
        /// <summary>
        /// Relies on ocx already being set. If the connection fails, the exception is swallowed,
        /// cookie stays null and none of the events will fire.
        /// </summary>
        protected override void CreateSink()
        {
          try {
            eventMulticaster = new AxGraphicsContainerEventMulticaster(this);
            cookie = new AxHost.ConnectionPointCookie(this.ocx, eventMulticaster, typeof(Components3.IGraphicsEvents));
          } catch (Exception ex) { }
        }
        /// <summary>
        /// If CreateSink never set cookie, the resulting exception is caught here as well, so
        /// detaching never throws.
        /// </summary>
        protected override void DetachSink()
        {
          try {
            cookie.Disconnect();
          } catch (Exception ex ) { }
        }
        /// <summary>
        /// Any failure, including a control that does not implement IGraphicsContainer, is
        /// swallowed and leaves ocx null, so later member calls throw InvalidActiveXStateException
        /// instead.
        /// </summary>
        protected override void AttachInterfaces()
        {
          try {
            this.ocx = (Components3.IGraphicsContainer) this.GetOcx();
          } catch (Exception ex ) { }
        }
        /// <summary>
        /// The null check skips the call when no handler is subscribed; the doubled "On" in these
        /// names follows from prefixing the event names.
        /// </summary>
        internal void RaiseOnOnMouseEvent(object sender, IGraphicsEvents_OnMouseEventEvent e)
        {
          if (OnMouseEvent != null) OnMouseEvent(sender, e);
        }
        internal void RaiseOnOnUserZoom(object sender, IGraphicsEvents_OnUserZoomEvent e)
        {
          if (OnUserZoom != null) OnUserZoom(sender, e);
        }
        internal void RaiseOnOnUserScroll(object sender, IGraphicsEvents_OnUserScrollEvent e)
        {
          if (OnUserScroll != null) OnUserScroll(sender, e);
        }
        internal void RaiseOnOnLimitsChanged(object sender, IGraphicsEvents_OnLimitsChangedEvent e)
        {
          if (OnLimitsChanged != null) OnLimitsChanged(sender, e);
        }
    }
    /// <summary>
    /// Exposes public fields rather than properties, so handlers read and may overwrite them
    /// directly; sender is the COM control object, not this wrapper.
    /// </summary>
    public class IGraphicsEvents_OnMouseEventEvent
    {
      public GraphicsContainer sender;
      /// <summary>
      /// The button and screen coordinates are copied as the control supplied them; their meaning
      /// for each kind of mouse event is defined by the control.
      /// </summary>
      public eMouseEvent nEvent;
      public int nButton;
      public int screenX;
      public int screenY;
      public IGraphicsEvents_OnMouseEventEvent(GraphicsContainer sender, eMouseEvent nEvent, int nButton, int screenX, int screenY)
      {
        this.sender = sender;
        this.nEvent = nEvent;
        this.nButton = nButton;
        this.screenX = screenX;
        this.screenY = screenY;
      }
    }
    /// <summary>
    /// Carries nothing beyond the control that was zoomed.
    /// </summary>
    public class IGraphicsEvents_OnUserZoomEvent
    {
      public GraphicsContainer sender;
      public IGraphicsEvents_OnUserZoomEvent(GraphicsContainer sender)
      {
        this.sender = sender;
      }
    }
    /// <summary>
    /// The two flags report separately whether the x limits and the y limits changed, so a handler
    /// can update only the affected axis.
    /// </summary>
    public class IGraphicsEvents_OnLimitsChangedEvent
    {
      public GraphicsContainer sender;
      public bool bXChanged;
      public bool bYChanged;
      public IGraphicsEvents_OnLimitsChangedEvent(GraphicsContainer sender, bool bXChanged, bool bYChanged)
      {
        this.sender = sender;
        this.bXChanged = bXChanged;
        this.bYChanged = bYChanged;
      }
    }
}
