/*
 * Turns Components3.IGraphicsEvents callbacks into events on an AxGraphicsContainer. Each callback
 * packs its arguments into a matching event object and passes it to the parent's raise method,
 * with the parent as sender. The scroll event object holds only the reporting container.
 */
namespace AxComponents3
{
using Components3;
using System.Runtime.InteropServices;
using System;
using System.Windows.Forms;

	public class IGraphicsEvents_OnUserScrollEvent
	{
		
		public Components3.GraphicsContainer @sender;
		
		public IGraphicsEvents_OnUserScrollEvent(Components3.GraphicsContainer sender)
		{
			this.@sender = @sender;
		}
	}

	/// <summary>
	/// None means COM sees no generated class interface, so callers reach this object only through
	/// the interfaces it implements.
	/// </summary>
	[ClassInterface(ClassInterfaceType.None)]
	public class AxGraphicsContainerEventMulticaster : Components3.IGraphicsEvents
	{
		
		private AxGraphicsContainer parent;
		
		public AxGraphicsContainerEventMulticaster(AxGraphicsContainer parent)
		{
			this.parent = parent;
		}
		
		public virtual void OnMouseEvent(Components3.GraphicsContainer sender, Components3.eMouseEvent nEvent, int nButton, int screenX, int screenY)
		{
			IGraphicsEvents_OnMouseEventEvent e = new IGraphicsEvents_OnMouseEventEvent(sender, nEvent, nButton, screenX, screenY);
			// The parent becomes the event source, while the container that fired stays inside the
			// event object.
			this.parent.RaiseOnOnMouseEvent(this.parent, e);
		}
		
		public virtual void OnUserZoom(Components3.GraphicsContainer sender)
		{
			IGraphicsEvents_OnUserZoomEvent e = new IGraphicsEvents_OnUserZoomEvent(sender);
			this.parent.RaiseOnOnUserZoom(this.parent, e);
		}
		
		public virtual void OnUserScroll(Components3.GraphicsContainer sender)
		{
			IGraphicsEvents_OnUserScrollEvent e = new IGraphicsEvents_OnUserScrollEvent(sender);
			this.parent.RaiseOnOnUserScroll(this.parent, e);
		}
		
		public virtual void OnLimitsChanged(Components3.GraphicsContainer sender, bool bXChanged, bool bYChanged)
		{
			IGraphicsEvents_OnLimitsChangedEvent e = new IGraphicsEvents_OnLimitsChangedEvent(sender, bXChanged, bYChanged);
			this.parent.RaiseOnOnLimitsChanged(this.parent, e);
		}
	}
}
