namespace Talrarel.Ctd.CtdFiles
{
    /// <summary>
    /// One sample of a cast: time in seconds, pressure in decibar, temperature in degrees Celsius,
    /// conductivity in microsiemens per centimeter and depth in meters (NaN where not known).
    /// </summary>
    public sealed class CtdSample
    {
        public CtdSample(int sampleNumber, double time, double pressure, double temperature, double conductivity, double depth, bool isDiscardedByUser)
        {
            SampleNumber = sampleNumber;
            Time = time;
            Pressure = pressure;
            Temperature = temperature;
            Conductivity = conductivity;
            Depth = depth;
            IsDiscardedByUser = isDiscardedByUser;
        }

        public int SampleNumber { get; private set; }
        public double Time { get; private set; }
        public double Pressure { get; private set; }
        public double Temperature { get; private set; }
        public double Conductivity { get; private set; }
        public double Depth { get; private set; }
        public bool IsDiscardedByUser { get; private set; }
    }

    /// <summary>
    /// Cast-wide values the sample calculations need: the position used for depth.
    /// </summary>
    public sealed class CastProperties
    {
        public CastProperties(double latitude, double altitude)
        {
            Latitude = latitude;
            Altitude = altitude;
        }

        public double Latitude { get; private set; }
        public double Altitude { get; private set; }
    }
}
