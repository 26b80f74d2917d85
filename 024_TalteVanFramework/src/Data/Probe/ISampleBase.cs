/*
 * Read-only sample with a timestamp, Adv data and sensor data.
 */
using System;

namespace TalteVan.Framework.Data.Probe
{
    public interface ISampleBase
    {
        DateTime Time { get; }
        AdvData Adv { get; }
        SensorData Sensors { get; }
    }
}
