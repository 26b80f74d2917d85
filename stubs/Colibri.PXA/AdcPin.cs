// Stand-in for the Colibri PXA board library's AdcPin and AdcChannel: an analog input of the
// board (only created by the board code).
namespace Colibri.PXA
{
    public enum AdcChannel
    {
        Channel3 = 3,
    }

    public class AdcPin
    {
        public AdcPin(AdcChannel channel, SodimmPins sodimmPin)
        {
        }
    }
}
