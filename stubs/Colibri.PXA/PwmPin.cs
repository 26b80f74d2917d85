// Stand-in for the Colibri PXA board library's PwmPin and PwmChannel: a PWM output whose
// frequency and duty cycle are kept in memory.
namespace Colibri.PXA
{
    public enum PwmChannel
    {
        Channel0 = 0,
        Channel3 = 3,
    }

    public class PwmPin
    {
        uint dutyCyclePercentage;

        public PwmPin(PwmChannel channel, uint frequency, uint dutyCyclePercentage, SodimmPins sodimmPin, int altFn)
        {
            Frequency = frequency;
            DutyCyclePercentage = dutyCyclePercentage;
            Enabled = true;
        }

        public uint Frequency { get; set; }

        public uint DutyCyclePercentage
        {
            get { return dutyCyclePercentage; }
            set { dutyCyclePercentage = value > 100 ? 100 : value; }
        }

        public bool Enabled { get; set; }

        public void DeInit()
        {
            Enabled = false;
        }

        public void ReInit()
        {
            Enabled = true;
        }
    }
}
