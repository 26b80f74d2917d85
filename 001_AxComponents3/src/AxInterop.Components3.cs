/*
 * Wraps a COM line-graph control for Windows Forms: AxLineGraph hosts it through AxHost, and each
 * wrapped property and method forwards to the ILineGraph interface held in the ocx field. AxHost
 * calls AttachInterfaces to fill ocx from GetOcx, and CreateSink to connect an
 * AxLineGraphEventMulticaster to the control's ILineGraphEvents connection point; DetachSink later
 * disconnects through the stored cookie. Until ocx is set, or if the cast failed, each wrapped
 * member throws InvalidActiveXStateException naming itself and whether it was a get, a set or a
 * call. Color and font members convert between OLE and .NET types, and the rest pass values
 * through unchanged. Incoming COM events travel from the multicaster to RaiseOnOnDummyEvent and on
 * to the handlers stored in field i.
 */
namespace AxComponents3
{
    using System;
    using System.ComponentModel;
    using System.Drawing;
    using System.Runtime.InteropServices;
    using System.Runtime.CompilerServices;
    using System.Windows.Forms;
    using Components3;
    
    
    /// <summary>
    /// The CLSID in ClsidAttribute and the string passed to the base constructor are the same
    /// value; AxHost creates the ActiveX instance from the constructor string, so the two must be
    /// kept identical when either changes.
    /// </summary>
    [DesignTimeVisible(true)]
    [AxHost.ClsidAttribute("{526437d2-1ca3-4aa2-8825-f74368e25f07}")]
    public class AxLineGraph : AxHost
    {
        /// <summary>
        /// COM interface of the hosted control; null until AttachInterfaces succeeds, and every
        /// wrapped member checks it before touching the control.
        /// </summary>
        private ILineGraph ocx;
        /// <summary>
        /// Receives ILineGraphEvents calls from COM; created in CreateSink, and this field keeps it
        /// referenced while the connection is open.
        /// </summary>
        private AxLineGraphEventMulticaster eventMulticaster;
        /// <summary>
        /// Connection handle from advising the multicaster; DetachSink disconnects through it. It
        /// stays null if CreateSink failed before the cookie was made.
        /// </summary>
        private ConnectionPointCookie cookie;
        /// <summary>
        /// Combined delegate list behind OnDummyEvent; null whenever no handler is attached.
        /// </summary>
        private System.EventHandler i;
        /// <summary>
        /// The CLSID is given here without braces; AxHost creates the COM object from it, and
        /// AttachInterfaces then fills ocx.
        /// </summary>
        public AxLineGraph() : 
                base("526437d2-1ca3-4aa2-8825-f74368e25f07")
        {
        }

        /// <summary>
        /// The COM side stores colors as a uint OLE color, as ComAliasName records. The getter
        /// converts with GetColorFromOleColor and the setter with GetOleColorFromColor, so callers
        /// work only with System.Drawing.Color. Hidden serialization means the designer writes no
        /// code for this property.
        /// </summary>
        [DispId(1)]
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
        [ComAliasName("System.UInt32")]
        public virtual System.Drawing.Color GridColor
        {
            get
            {
                // Guard shared by every wrapped member: with no interface, throw the AxHost
                // exception carrying the member name and the access kind (here PropertyGet) rather
                // than failing later with a NullReferenceException.
                if ((this.ocx == null))
                {
                    throw new AxHost.InvalidActiveXStateException("GridColor", AxHost.ActiveXInvokeKind.PropertyGet);
                }
                return GetColorFromOleColor(this.ocx.GridColor);
            }
            set
            {
                if ((this.ocx == null))
                {
                    throw new AxHost.InvalidActiveXStateException("GridColor", AxHost.ActiveXInvokeKind.PropertySet);
                }
                this.ocx.GridColor = GetOleColorFromColor(value);
            }
        }

        /// <summary>
        /// Enum value from the control's type library, passed through in both directions without
        /// conversion.
        /// </summary>
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
        [DispId(2)]
        public virtual Components3.eLineStyle GridStyle
        {
            get
            {
                if ((this.ocx == null))
                {
                    throw new AxHost.InvalidActiveXStateException("GridStyle", AxHost.ActiveXInvokeKind.PropertyGet);
                }
                return this.ocx.GridStyle;
            }
            set
            {
                if ((this.ocx == null))
                {
                    throw new AxHost.InvalidActiveXStateException("GridStyle", AxHost.ActiveXInvokeKind.PropertySet);
                }
                this.ocx.GridStyle = value;
            }
        }

        [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
        [DispId(3)]
        public virtual bool GridLines
        {
            get
            {
                if ((this.ocx == null))
                {
                    throw new AxHost.InvalidActiveXStateException("GridLines", AxHost.ActiveXInvokeKind.PropertyGet);
                }
                return this.ocx.GridLines;
            }
            set
            {
                if ((this.ocx == null))
                {
                    throw new AxHost.InvalidActiveXStateException("GridLines", AxHost.ActiveXInvokeKind.PropertySet);
                }
                this.ocx.GridLines = value;
            }
        }

        /// <summary>
        /// Browsable(false) keeps this out of the property grid. It is read-only, and the wrapper
        /// returns the grid object exactly as ocx hands it back.
        /// </summary>
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
        [Browsable(false)]
        [DispId(4)]
        public virtual Components3.GraphicsGrid Grid
        {
            get
            {
                if ((this.ocx == null))
                {
                    throw new AxHost.InvalidActiveXStateException("Grid", AxHost.ActiveXInvokeKind.PropertyGet);
                }
                return this.ocx.Grid;
            }
        }

        /// <summary>
        /// Maps to the COM control's BackColor, not to the inherited Control.BackColor of the host
        /// window; it uses the same OLE color conversion pair as GridColor.
        /// </summary>
        [ComAliasName("System.UInt32")]
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
        [DispId(5)]
        public virtual System.Drawing.Color CtlBackColor
        {
            get
            {
                if ((this.ocx == null))
                {
                    throw new AxHost.InvalidActiveXStateException("CtlBackColor", AxHost.ActiveXInvokeKind.PropertyGet);
                }
                return GetColorFromOleColor(this.ocx.BackColor);
            }
            set
            {
                if ((this.ocx == null))
                {
                    throw new AxHost.InvalidActiveXStateException("CtlBackColor", AxHost.ActiveXInvokeKind.PropertySet);
                }
                this.ocx.BackColor = GetOleColorFromColor(value);
            }
        }

        /// <summary>
        /// Same conversion as GridColor: the setter turns a Color into its OLE form, and the getter
        /// turns the stored OLE value back into a Color.
        /// </summary>
        [ComAliasName("System.UInt32")]
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
        [DispId(6)]
        public virtual System.Drawing.Color TextColor
        {
            get
            {
                if ((this.ocx == null))
                {
                    throw new AxHost.InvalidActiveXStateException("TextColor", AxHost.ActiveXInvokeKind.PropertyGet);
                }
                return GetColorFromOleColor(this.ocx.TextColor);
            }
            set
            {
                if ((this.ocx == null))
                {
                    throw new AxHost.InvalidActiveXStateException("TextColor", AxHost.ActiveXInvokeKind.PropertySet);
                }
                this.ocx.TextColor = GetOleColorFromColor(value);
            }
        }

        /// <summary>
        /// The string is marshalled to and from COM by the interop layer; the wrapper adds only the
        /// null-interface guard.
        /// </summary>
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
        [DispId(7)]
        public virtual string Title
        {
            get
            {
                if ((this.ocx == null))
                {
                    throw new AxHost.InvalidActiveXStateException("Title", AxHost.ActiveXInvokeKind.PropertyGet);
                }
                return this.ocx.Title;
            }
            set
            {
                if ((this.ocx == null))
                {
                    throw new AxHost.InvalidActiveXStateException("Title", AxHost.ActiveXInvokeKind.PropertySet);
                }
                this.ocx.Title = value;
            }
        }

        [DispId(8)]
        [ComAliasName("System.UInt32")]
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
        public virtual System.Drawing.Color TickColor
        {
            get
            {
                if ((this.ocx == null))
                {
                    throw new AxHost.InvalidActiveXStateException("TickColor", AxHost.ActiveXInvokeKind.PropertyGet);
                }
                return GetColorFromOleColor(this.ocx.TickColor);
            }
            set
            {
                if ((this.ocx == null))
                {
                    throw new AxHost.InvalidActiveXStateException("TickColor", AxHost.ActiveXInvokeKind.PropertySet);
                }
                this.ocx.TickColor = GetOleColorFromColor(value);
            }
        }

        /// <summary>
        /// Unsigned value, so a negative length cannot be expressed. A C# caller that casts -1
        /// unchecked to uint sends 4294967295 instead.
        /// </summary>
        [DispId(9)]
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
        public virtual uint TickLength
        {
            get
            {
                if ((this.ocx == null))
                {
                    throw new AxHost.InvalidActiveXStateException("TickLength", AxHost.ActiveXInvokeKind.PropertyGet);
                }
                return this.ocx.TickLength;
            }
            set
            {
                if ((this.ocx == null))
                {
                    throw new AxHost.InvalidActiveXStateException("TickLength", AxHost.ActiveXInvokeKind.PropertySet);
                }
                this.ocx.TickLength = value;
            }
        }

        /// <summary>
        /// Double passed through unchanged; no range check is made here, so a zero or negative step
        /// reaches the control as given. GridStepY below behaves the same way.
        /// </summary>
        [DispId(10)]
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
        public virtual double GridStepX
        {
            get
            {
                if ((this.ocx == null))
                {
                    throw new AxHost.InvalidActiveXStateException("GridStepX", AxHost.ActiveXInvokeKind.PropertyGet);
                }
                return this.ocx.GridStepX;
            }
            set
            {
                if ((this.ocx == null))
                {
                    throw new AxHost.InvalidActiveXStateException("GridStepX", AxHost.ActiveXInvokeKind.PropertySet);
                }
                this.ocx.GridStepX = value;
            }
        }

        [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
        [DispId(11)]
        public virtual double GridStepY
        {
            get
            {
                if ((this.ocx == null))
                {
                    throw new AxHost.InvalidActiveXStateException("GridStepY", AxHost.ActiveXInvokeKind.PropertyGet);
                }
                return this.ocx.GridStepY;
            }
            set
            {
                if ((this.ocx == null))
                {
                    throw new AxHost.InvalidActiveXStateException("GridStepY", AxHost.ActiveXInvokeKind.PropertySet);
                }
                this.ocx.GridStepY = value;
            }
        }

        /// <summary>
        /// This flag and the ShowXAxis, ShowYAxis, ShowRightYAxis, ShowBorder and ShowScrollBar
        /// flags below are plain pass-throughs; bool conversion to the COM form happens in the
        /// interop layer.
        /// </summary>
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
        [DispId(12)]
        public virtual bool ShowTitle
        {
            get
            {
                if ((this.ocx == null))
                {
                    throw new AxHost.InvalidActiveXStateException("ShowTitle", AxHost.ActiveXInvokeKind.PropertyGet);
                }
                return this.ocx.ShowTitle;
            }
            set
            {
                if ((this.ocx == null))
                {
                    throw new AxHost.InvalidActiveXStateException("ShowTitle", AxHost.ActiveXInvokeKind.PropertySet);
                }
                this.ocx.ShowTitle = value;
            }
        }

        [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
        [DispId(13)]
        public virtual bool ShowXAxis
        {
            get
            {
                if ((this.ocx == null))
                {
                    throw new AxHost.InvalidActiveXStateException("ShowXAxis", AxHost.ActiveXInvokeKind.PropertyGet);
                }
                return this.ocx.ShowXAxis;
            }
            set
            {
                if ((this.ocx == null))
                {
                    throw new AxHost.InvalidActiveXStateException("ShowXAxis", AxHost.ActiveXInvokeKind.PropertySet);
                }
                this.ocx.ShowXAxis = value;
            }
        }

        [DispId(14)]
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
        public virtual bool ShowYAxis
        {
            get
            {
                if ((this.ocx == null))
                {
                    throw new AxHost.InvalidActiveXStateException("ShowYAxis", AxHost.ActiveXInvokeKind.PropertyGet);
                }
                return this.ocx.ShowYAxis;
            }
            set
            {
                if ((this.ocx == null))
                {
                    throw new AxHost.InvalidActiveXStateException("ShowYAxis", AxHost.ActiveXInvokeKind.PropertySet);
                }
                this.ocx.ShowYAxis = value;
            }
        }

        [DispId(15)]
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
        public virtual bool ShowRightYAxis
        {
            get
            {
                if ((this.ocx == null))
                {
                    throw new AxHost.InvalidActiveXStateException("ShowRightYAxis", AxHost.ActiveXInvokeKind.PropertyGet);
                }
                return this.ocx.ShowRightYAxis;
            }
            set
            {
                if ((this.ocx == null))
                {
                    throw new AxHost.InvalidActiveXStateException("ShowRightYAxis", AxHost.ActiveXInvokeKind.PropertySet);
                }
                this.ocx.ShowRightYAxis = value;
            }
        }

        [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
        [DispId(16)]
        public virtual bool ShowBorder
        {
            get
            {
                if ((this.ocx == null))
                {
                    throw new AxHost.InvalidActiveXStateException("ShowBorder", AxHost.ActiveXInvokeKind.PropertyGet);
                }
                return this.ocx.ShowBorder;
            }
            set
            {
                if ((this.ocx == null))
                {
                    throw new AxHost.InvalidActiveXStateException("ShowBorder", AxHost.ActiveXInvokeKind.PropertySet);
                }
                this.ocx.ShowBorder = value;
            }
        }

        [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
        [DispId(17)]
        public virtual bool ShowScrollBar
        {
            get
            {
                if ((this.ocx == null))
                {
                    throw new AxHost.InvalidActiveXStateException("ShowScrollBar", AxHost.ActiveXInvokeKind.PropertyGet);
                }
                return this.ocx.ShowScrollBar;
            }
            set
            {
                if ((this.ocx == null))
                {
                    throw new AxHost.InvalidActiveXStateException("ShowScrollBar", AxHost.ActiveXInvokeKind.PropertySet);
                }
                this.ocx.ShowScrollBar = value;
            }
        }

        /// <summary>
        /// Unsigned size passed straight to COM, like YAxisSize below; negative int values must be
        /// cast by the caller and then arrive as large numbers.
        /// </summary>
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
        [DispId(18)]
        public virtual uint XAxisSize
        {
            get
            {
                if ((this.ocx == null))
                {
                    throw new AxHost.InvalidActiveXStateException("XAxisSize", AxHost.ActiveXInvokeKind.PropertyGet);
                }
                return this.ocx.XAxisSize;
            }
            set
            {
                if ((this.ocx == null))
                {
                    throw new AxHost.InvalidActiveXStateException("XAxisSize", AxHost.ActiveXInvokeKind.PropertySet);
                }
                this.ocx.XAxisSize = value;
            }
        }

        [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
        [DispId(19)]
        public virtual uint YAxisSize
        {
            get
            {
                if ((this.ocx == null))
                {
                    throw new AxHost.InvalidActiveXStateException("YAxisSize", AxHost.ActiveXInvokeKind.PropertyGet);
                }
                return this.ocx.YAxisSize;
            }
            set
            {
                if ((this.ocx == null))
                {
                    throw new AxHost.InvalidActiveXStateException("YAxisSize", AxHost.ActiveXInvokeKind.PropertySet);
                }
                this.ocx.YAxisSize = value;
            }
        }

        /// <summary>
        /// COM exposes the font as stdole.IFontDisp. The getter builds a Font with
        /// GetFontFromIFont, and the setter builds an IFont with GetIFontFromFont and casts it to
        /// IFontDisp; that cast throws InvalidCastException if the object lacks the interface. The
        /// property is separate from the inherited Control.Font.
        /// </summary>
        [ComAliasName("stdole.IFontDisp")]
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
        [DispId(20)]
        public virtual System.Drawing.Font CtlFont
        {
            get
            {
                if ((this.ocx == null))
                {
                    throw new AxHost.InvalidActiveXStateException("CtlFont", AxHost.ActiveXInvokeKind.PropertyGet);
                }
                return GetFontFromIFont(this.ocx.Font);
            }
            set
            {
                if ((this.ocx == null))
                {
                    throw new AxHost.InvalidActiveXStateException("CtlFont", AxHost.ActiveXInvokeKind.PropertySet);
                }
                this.ocx.Font = ((stdole.IFontDisp)(GetIFontFromFont(value)));
            }
        }

        /// <summary>
        /// Read-only window handle value reported by the COM control as a 32-bit uint. It is a
        /// distinct member from the host's own Handle property and is hidden from the property
        /// grid.
        /// </summary>
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
        [Browsable(false)]
        [ComAliasName("System.UInt32")]
        [DispId(21)]
        public virtual uint hwnd
        {
            get
            {
                if ((this.ocx == null))
                {
                    throw new AxHost.InvalidActiveXStateException("hwnd", AxHost.ActiveXInvokeKind.PropertyGet);
                }
                return this.ocx.hwnd;
            }
        }

        /// <summary>
        /// Read-only Axis object as returned by ocx. YAxis and RightYAxis below follow the same
        /// pattern, and none of the three can be replaced through the wrapper.
        /// </summary>
        [Browsable(false)]
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
        [DispId(22)]
        public virtual Components3.Axis XAxis
        {
            get
            {
                if ((this.ocx == null))
                {
                    throw new AxHost.InvalidActiveXStateException("XAxis", AxHost.ActiveXInvokeKind.PropertyGet);
                }
                return this.ocx.XAxis;
            }
        }

        [Browsable(false)]
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
        [DispId(23)]
        public virtual Components3.Axis YAxis
        {
            get
            {
                if ((this.ocx == null))
                {
                    throw new AxHost.InvalidActiveXStateException("YAxis", AxHost.ActiveXInvokeKind.PropertyGet);
                }
                return this.ocx.YAxis;
            }
        }

        [Browsable(false)]
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
        [DispId(24)]
        public virtual Components3.Axis RightYAxis
        {
            get
            {
                if ((this.ocx == null))
                {
                    throw new AxHost.InvalidActiveXStateException("RightYAxis", AxHost.ActiveXInvokeKind.PropertyGet);
                }
                return this.ocx.RightYAxis;
            }
        }

        /// <summary>
        /// Read-only container object from the control, returned as-is and hidden from the property
        /// grid.
        /// </summary>
        [Browsable(false)]
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
        [DispId(25)]
        public virtual Components3.GraphicsContainer GraphicsContainer
        {
            get
            {
                if ((this.ocx == null))
                {
                    throw new AxHost.InvalidActiveXStateException("GraphicsContainer", AxHost.ActiveXInvokeKind.PropertyGet);
                }
                return this.ocx.GraphicsContainer;
            }
        }

        /// <summary>
        /// DispId values need not be consecutive (25 is followed by 32 here); each one must match
        /// the dispatch id in the control's type library, or late-bound calls reach the wrong
        /// member.
        /// </summary>
        [Browsable(false)]
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
        [DispId(32)]
        public virtual Components3.LineLayer LineLayer
        {
            get
            {
                if ((this.ocx == null))
                {
                    throw new AxHost.InvalidActiveXStateException("LineLayer", AxHost.ActiveXInvokeKind.PropertyGet);
                }
                return this.ocx.LineLayer;
            }
        }

        [Browsable(false)]
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
        [DispId(33)]
        public virtual Components3.LineLayer RightLineLayer
        {
            get
            {
                if ((this.ocx == null))
                {
                    throw new AxHost.InvalidActiveXStateException("RightLineLayer", AxHost.ActiveXInvokeKind.PropertyGet);
                }
                return this.ocx.RightLineLayer;
            }
        }

        /// <summary>
        /// Settable count forwarded to the control unchanged; whatever happens to existing lines
        /// when the count changes is decided on the COM side.
        /// </summary>
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
        [DispId(34)]
        public virtual uint LineCount
        {
            get
            {
                if ((this.ocx == null))
                {
                    throw new AxHost.InvalidActiveXStateException("LineCount", AxHost.ActiveXInvokeKind.PropertyGet);
                }
                return this.ocx.LineCount;
            }
            set
            {
                if ((this.ocx == null))
                {
                    throw new AxHost.InvalidActiveXStateException("LineCount", AxHost.ActiveXInvokeKind.PropertySet);
                }
                this.ocx.LineCount = value;
            }
        }

        /// <summary>
        /// Read-only string produced by the control and returned without conversion.
        /// </summary>
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
        [DispId(51)]
        public virtual string RenderTimeText
        {
            get
            {
                if ((this.ocx == null))
                {
                    throw new AxHost.InvalidActiveXStateException("RenderTimeText", AxHost.ActiveXInvokeKind.PropertyGet);
                }
                return this.ocx.RenderTimeText;
            }
        }

        /// <summary>
        /// Custom accessors keep handlers in field i through Delegate.Combine and Delegate.Remove.
        /// Synchronized locks on this instance, so concurrent subscribe and unsubscribe calls
        /// cannot overwrite each other. Removing a handler that was never added leaves i unchanged,
        /// and removing the last one sets i to null.
        /// </summary>
        public event System.EventHandler OnDummyEvent
        {
            [System.Runtime.CompilerServices.MethodImplAttribute(System.Runtime.CompilerServices.MethodImplOptions.Synchronized)]
            add
            {
                i = ((System.EventHandler)(System.Delegate.Combine(i, value)));
            }
            [System.Runtime.CompilerServices.MethodImplAttribute(System.Runtime.CompilerServices.MethodImplOptions.Synchronized)]
            remove
            {
                i = ((System.EventHandler)(System.Delegate.Remove(i, value)));
            }
        }

        /// <summary>
        /// Method calls use the same guard as properties, but report MethodInvoke as the access
        /// kind.
        /// </summary>
        public virtual void Redraw()
        {
            if ((this.ocx == null))
            {
                throw new AxHost.InvalidActiveXStateException("Redraw", AxHost.ActiveXInvokeKind.MethodInvoke);
            }
            this.ocx.Redraw();
        }

        /// <summary>
        /// The four bounds are forwarded in the order xMin, xMax, yMin, yMax; no check that each
        /// minimum is below its maximum is made here.
        /// </summary>
        public virtual void SetLimits(double xMin, double xMax, double yMin, double yMax)
        {
            if ((this.ocx == null))
            {
                throw new AxHost.InvalidActiveXStateException("SetLimits", AxHost.ActiveXInvokeKind.MethodInvoke);
            }
            this.ocx.SetLimits(xMin, xMax, yMin, yMax);
        }

        /// <summary>
        /// The out parameters are filled by the COM call itself. If the guard throws first, the
        /// caller's variables are never assigned.
        /// </summary>
        public virtual void GetLimits(out double xMin, out double xMax, out double yMin, out double yMax)
        {
            if ((this.ocx == null))
            {
                throw new AxHost.InvalidActiveXStateException("GetLimits", AxHost.ActiveXInvokeKind.MethodInvoke);
            }
            this.ocx.GetLimits(out xMin, out xMax, out yMin, out yMax);
        }

        /// <summary>
        /// Same argument order as SetLimits, with the values passed straight to the control's
        /// SetExtents.
        /// </summary>
        public virtual void SetExtents(double xMin, double xMax, double yMin, double yMax)
        {
            if ((this.ocx == null))
            {
                throw new AxHost.InvalidActiveXStateException("SetExtents", AxHost.ActiveXInvokeKind.MethodInvoke);
            }
            this.ocx.SetExtents(xMin, xMax, yMin, yMax);
        }

        /// <summary>
        /// Mirrors GetLimits: the four outs come directly from the COM method in the order xMin,
        /// xMax, yMin, yMax.
        /// </summary>
        public virtual void GetExtents(out double xMin, out double xMax, out double yMin, out double yMax)
        {
            if ((this.ocx == null))
            {
                throw new AxHost.InvalidActiveXStateException("GetExtents", AxHost.ActiveXInvokeKind.MethodInvoke);
            }
            this.ocx.GetExtents(out xMin, out xMax, out yMin, out yMax);
        }

        /// <summary>
        /// The regenerate flag goes to the control unchanged; its effect is decided by the control.
        /// </summary>
        public virtual void Render(bool regenerate)
        {
            if ((this.ocx == null))
            {
                throw new AxHost.InvalidActiveXStateException("Render", AxHost.ActiveXInvokeKind.MethodInvoke);
            }
            this.ocx.Render(regenerate);
        }

        /// <summary>
        /// An indexed COM property exposed as a get_/set_ method pair. The index is typed object,
        /// so any value the interop layer can turn into a VARIANT is accepted, and the control
        /// decides how to interpret it.
        /// </summary>
        public virtual Components3.Line get_Lines(object index)
        {
            if ((this.ocx == null))
            {
                throw new AxHost.InvalidActiveXStateException("get_Lines", AxHost.ActiveXInvokeKind.MethodInvoke);
            }
            return this.ocx.get_Lines(index);
        }

        /// <summary>
        /// Setter half of the indexed pair, with the same object-typed index as get_Lines.
        /// </summary>
        public virtual void set_Lines(object index, Components3.Line pVal)
        {
            if ((this.ocx == null))
            {
                throw new AxHost.InvalidActiveXStateException("set_Lines", AxHost.ActiveXInvokeKind.MethodInvoke);
            }
            this.ocx.set_Lines(index, pVal);
        }

        /// <summary>
        /// Unlike the Color properties, the color argument is a raw uint and is not converted, so
        /// callers must supply the OLE color value themselves. The new Line object comes back from
        /// COM.
        /// </summary>
        public virtual Components3.Line AddLine(string szName, uint cColor, Components3.eLineStyle nLineStyle)
        {
            if ((this.ocx == null))
            {
                throw new AxHost.InvalidActiveXStateException("AddLine", AxHost.ActiveXInvokeKind.MethodInvoke);
            }
            return this.ocx.AddLine(szName, cColor, nLineStyle);
        }

        /// <summary>
        /// Takes the same kind of object index as get_Lines; the control interprets it.
        /// </summary>
        public virtual void RemoveLine(object vIndex)
        {
            if ((this.ocx == null))
            {
                throw new AxHost.InvalidActiveXStateException("RemoveLine", AxHost.ActiveXInvokeKind.MethodInvoke);
            }
            this.ocx.RemoveLine(vIndex);
        }

        /// <summary>
        /// Forwarded as-is; the guard is the only logic on the .NET side.
        /// </summary>
        public virtual void RemoveAllLines()
        {
            if ((this.ocx == null))
            {
                throw new AxHost.InvalidActiveXStateException("RemoveAllLines", AxHost.ActiveXInvokeKind.MethodInvoke);
            }
            this.ocx.RemoveAllLines();
        }

        /// <summary>
        /// Creates the multicaster and advises it on ocx's ILineGraphEvents connection point, so it
        /// depends on AttachInterfaces having set ocx first. Any exception, including a control
        /// without that connection point, is swallowed. That leaves cookie null, and OnDummyEvent
        /// is then never raised.
        /// </summary>
        protected override void CreateSink()
        {
            try
            {
                this.eventMulticaster = new AxLineGraphEventMulticaster(this);
                this.cookie = new ConnectionPointCookie(this.ocx, this.eventMulticaster, typeof(ILineGraphEvents));
            }
            catch (Exception )
            {
            }
        }

        /// <summary>
        /// Unadvises through the cookie. If CreateSink never produced one, the resulting exception
        /// is caught, and detaching simply returns.
        /// </summary>
        protected override void DetachSink()
        {
            try
            {
                this.cookie.Disconnect();
            }
            catch (Exception )
            {
            }
        }

        /// <summary>
        /// Casts the object from GetOcx to ILineGraph. If the cast fails, the exception is
        /// swallowed and ocx stays null, so every later wrapped member throws
        /// InvalidActiveXStateException instead.
        /// </summary>
        protected override void AttachInterfaces()
        {
            try
            {
                this.ocx = ((ILineGraph)(this.GetOcx()));
            }
            catch (Exception )
            {
            }
        }

        /// <summary>
        /// Called by the multicaster when COM fires the event; the null check skips the call when
        /// no handler is attached.
        /// </summary>
        internal void RaiseOnOnDummyEvent(object sender, System.EventArgs e)
        {
            if ((this.i != null))
            {
                this.i(sender, e);
            }
        }
    }

    /// <summary>
    /// ClassInterfaceType.None means COM sees no generated class interface, only the implemented
    /// ILineGraphEvents interface, which the connection point requires.
    /// </summary>
    [ClassInterfaceAttribute(ClassInterfaceType.None)]
    public class AxLineGraphEventMulticaster : ILineGraphEvents
    {
        /// <summary>
        /// Wrapper whose handlers receive the events; set once in the constructor.
        /// </summary>
        private AxLineGraph parent;
        public AxLineGraphEventMulticaster(AxLineGraph parent)
        {
            this.parent = parent;
        }

        /// <summary>
        /// Invoked by COM through the connection point. It creates a fresh EventArgs for each call
        /// and passes the wrapper, not the multicaster, as sender.
        /// </summary>
        public virtual void OnDummyEvent()
        {
            System.EventArgs e = new System.EventArgs();
            this.parent.RaiseOnOnDummyEvent(this.parent, e);
        }
    }

    /// <summary>
    /// Each of these handler types takes the sender and an argument object of the matching event
    /// class named in its signature.
    /// </summary>
    public delegate void IAxisEvents_OnLoadCustomLabelsEventHandler(object sender, IAxisEvents_OnLoadCustomLabelsEvent e);

    public delegate void IAxisEvents_OnMouseEventEventHandler(object sender, IAxisEvents_OnMouseEventEvent e);

    public delegate void IGraphicsEvents_OnLimitsChangedEventHandler(object sender, IGraphicsEvents_OnLimitsChangedEvent e);

    public delegate void IGraphicsEvents_OnMouseEventEventHandler(object sender, IGraphicsEvents_OnMouseEventEvent e);

    public delegate void IGraphicsEvents_OnUserScrollEventHandler(object sender, IGraphicsEvents_OnUserScrollEvent e);

    public delegate void IGraphicsEvents_OnUserZoomEventHandler(object sender, IGraphicsEvents_OnUserZoomEvent e);

}
