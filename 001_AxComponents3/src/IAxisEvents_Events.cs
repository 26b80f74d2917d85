/*
 * Holds the values of two axis events, a mouse event and a request for custom labels, in public
 * fields that each constructor copies one for one from its parameters.
 */
namespace AxComponents3
{
    using Components3;

    /// <summary>
    /// The argument object for IAxisEvents.OnMouseEvent, named by IAxisEvents_OnMouseEventEventHandler.
    /// </summary>
    public class IAxisEvents_OnMouseEventEvent
    {
      public eMouseEvent nEvent;
      public int nButton;
      public int screenX;
      public int screenY;
      /// <summary>
      /// Stores the values unchanged; nButton is not checked against any range.
      /// </summary>
      public IAxisEvents_OnMouseEventEvent(eMouseEvent nEvent, int nButton, int screenX, int screenY)
      {
        this.nEvent = nEvent;
        this.nButton = nButton;
        this.screenX = screenX;
        this.screenY = screenY;
      }
    }

    /// <summary>
    /// The argument object for IAxisEvents.OnLoadCustomLabels, named by
    /// IAxisEvents_OnLoadCustomLabelsEventHandler.
    /// </summary>
    public class IAxisEvents_OnLoadCustomLabelsEvent
    {
      public object pAxis;
      public double nStart;
      public double nStep;
      public double nEndValue;
      /// <summary>
      /// The three doubles are kept as given, with no check of their order or of a zero step.
      /// </summary>
      public IAxisEvents_OnLoadCustomLabelsEvent(object pAxis, double nStart, double nStep, double nEndValue)
      {
        this.pAxis = pAxis;
        this.nStart = nStart;
        this.nStep = nStep;
        this.nEndValue = nEndValue;
      }
    }
}
