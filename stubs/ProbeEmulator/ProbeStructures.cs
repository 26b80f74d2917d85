// Stand-in for the ADV probe's configuration variables and sample tables: the "Info" and "Setup"
// structures the probe communicator reads and writes (024 ProbeCommunicator.cs), and the "Samples"
// and "Aux" tables with the fields AdvDataSession's parsers read (010 Systems/Adv), filled from
// the water the probe is in.
using System;
using CALDAREX.Peldetro;
using CALDAREX.Ydf;

namespace ProbeEmulator
{
    /// <summary>
    /// The water around the probe: set from the command line and changed while running.
    /// </summary>
    public class Water
    {
        public volatile float VelocityMps;
        public volatile float DepthM;
        public volatile float TemperatureC;
    }

    public static class ProbeStructures
    {
        public const int BeamCount = 3;
        const double BeamAngleDeg = 15;
        const float NoiseLevelCounts = 60;
        const float PeakPositionCm = 11.7f;
        const float PeakLevelDb = 30;
        const double AirPressureDbar = 10.1325;
        static readonly Random Turbulence = new Random();

        static PeldetroMemberDef M(string name, PeldetroDataType type, string unit = "")
        {
            return new PeldetroMemberDef(name, new PeldetroType(type, unit), 0);
        }

        static PeldetroMemberDef A(string name, PeldetroDataType type, ushort count, string unit = "")
        {
            return new PeldetroMemberDef(name, new PeldetroArrayType(new PeldetroType(type, unit), count), 0);
        }

        static PeldetroMemberDef S(string name, params PeldetroMemberDef[] members)
        {
            return new PeldetroMemberDef(name, new PeldetroStructureType(name, "", members), 0);
        }

        /// <summary>
        /// The probe's identity and calibration, with the nominal beam statistics of a good beam
        /// check and the beam-to-XYZ matrix of three beams 15 degrees off the probe axis.
        /// </summary>
        public static PeldetroValue CreateInfo()
        {
            var info = new PeldetroValue(new PeldetroStructureType("Info", "",
                S("advInfo",
                    M("BeamCount", PeldetroDataType.Long),
                    M("systemFrequency", PeldetroDataType.ShortReal, "Hz"),
                    A("NominalNoiseLevel", PeldetroDataType.ShortReal, BeamCount),
                    M("NominalPeakPosition", PeldetroDataType.ShortReal, "m"),
                    A("NominalPeakLevel", PeldetroDataType.ShortReal, BeamCount, "dB"),
                    A("xformMat", PeldetroDataType.ShortReal, 9))));
            info["advInfo.BeamCount"].Set(BeamCount);
            info["advInfo.systemFrequency"].Set(10000000f);
            info["advInfo.NominalPeakPosition"].Set("cm", PeakPositionCm);
            var sin = Math.Sin(BeamAngleDeg * Math.PI / 180);
            var cos = Math.Cos(BeamAngleDeg * Math.PI / 180);
            for (var beam = 0; beam < BeamCount; beam++)
            {
                info["advInfo.NominalNoiseLevel"][beam].Set(NoiseLevelCounts);
                info["advInfo.NominalPeakLevel"][beam].Set(PeakLevelDb);
                var azimuth = beam * 2 * Math.PI / BeamCount;
                info["advInfo.xformMat"][beam].Set((float)(2 * Math.Cos(azimuth) / (BeamCount * sin)));
                info["advInfo.xformMat"][3 + beam].Set((float)(2 * Math.Sin(azimuth) / (BeamCount * sin)));
                info["advInfo.xformMat"][6 + beam].Set((float)(1 / (BeamCount * cos)));
            }
            return info;
        }

        /// <summary>
        /// The user setup the handheld writes before sampling; it starts at the probe's defaults.
        /// </summary>
        public static PeldetroValue CreateSetup()
        {
            var setup = new PeldetroValue(new PeldetroStructureType("Setup", "",
                S("UserSetup",
                    M("UseMeasuredSalinity", PeldetroDataType.Long),
                    M("UserSalinity", PeldetroDataType.ShortReal, "ppt"),
                    M("UseMeasuredTemperature", PeldetroDataType.Long),
                    M("UserTemperature", PeldetroDataType.ShortReal, "C"),
                    M("FixedSoundSpeed", PeldetroDataType.ShortReal, "m/s"),
                    M("CoordinateSystem", PeldetroDataType.Long),
                    M("SamplingRate", PeldetroDataType.ShortReal, "Hz"),
                    M("PingsPerSample", PeldetroDataType.Long),
                    M("VelocityRangeIndex", PeldetroDataType.Long))));
            setup["UserSetup.UseMeasuredTemperature"].Set(1);
            setup["UserSetup.CoordinateSystem"].Set(1);
            setup["UserSetup.SamplingRate"].Set(1f);
            return setup;
        }

        static YdfFieldInfo F(string name, string unit = "", ushort count = 1, PeldetroDataType type = PeldetroDataType.ShortReal)
        {
            return new YdfFieldInfo(name, type, unit, count: count);
        }

        static YdfSampleStructure Sensors(ushort sin)
        {
            return new YdfSampleStructure("Sensors", "Sensors", sin, new[]
            {
                F("Voltage", "V"), F("Temp", "C"), F("SoundSpeed", "m/s"), F("Pressure", "dbar"), F("RawPressure", "count"),
                F("accelerometer", "", 3), F("Pitch", "deg"), F("Roll", "deg"),
            });
        }

        static YdfSampleStructure Adv(ushort sin)
        {
            return new YdfSampleStructure("ADV", "ADV", sin, new[]
            {
                F("Vel", "cm/s", BeamCount), F("VelStd", "cm/s", BeamCount), F("SNR", "dB", BeamCount), F("CorScore", "%", BeamCount),
            });
        }

        /// <summary>
        /// The ADV sample sent while sampling continuously.
        /// </summary>
        public static YdfSampleStructure CreateSamplesTable()
        {
            return new YdfSampleStructure("Samples", "AdvSample", 1,
                new[] { F("SampleNumber", "", 1, PeldetroDataType.DWord), F("Time", "ms", 1, PeldetroDataType.DWord) },
                new[] { Sensors(2), Adv(3) });
        }

        /// <summary>
        /// The auxiliary (diagnostics) sample sent for a single sample: beam statistics, boundary
        /// and the SNR profile of each beam along the range bins.
        /// </summary>
        public static YdfSampleStructure CreateAuxTable()
        {
            return new YdfSampleStructure("Aux", "AdvAux", 4,
                new[]
                {
                    F("SampleNumber", "", 1, PeldetroDataType.DWord), F("NoiseLevel", "", BeamCount), F("PeakPosition", "cm", BeamCount),
                    F("PeakLevel", "dB", BeamCount), F("BoundaryRange", "cm"), F("VelocityAmbiguity", "cm/s"), F("MaxPingPrecision", "cm/s"),
                },
                new[] { Sensors(5), Adv(6) },
                new[] { new YdfSampleStructure("AuxProfile", "AuxProfile", 7, new[] { F("Snr", "dB", BeamCount), F("Range", "cm") }) });
        }

        /// <summary>
        /// Sound speed (Medwin) from the temperature and salinity in use, unless the setup fixes it.
        /// </summary>
        public static float SoundSpeed(PeldetroValue setup, Water water)
        {
            var fixedSoundSpeed = setup["UserSetup.FixedSoundSpeed"].Get<float>("m/s");
            if (fixedSoundSpeed > 0) return fixedSoundSpeed;
            double t = setup["UserSetup.UseMeasuredTemperature"].Get<int>() != 0 ? water.TemperatureC : setup["UserSetup.UserTemperature"].Get<float>("C");
            double s = setup["UserSetup.UserSalinity"].Get<float>("ppt");
            return (float)(1449.2 + 4.6 * t - 0.055 * t * t + 0.00029 * t * t * t + (1.34 - 0.010 * t) * (s - 35) + 0.016 * water.DepthM);
        }

        /// <summary>
        /// Absolute pressure at the probe's pressure sensor: the air above plus the water column,
        /// with the density of water at the measured temperature and the set salinity. In the
        /// water the sensor sits 2 cm below the probe's depth (the offset the handheld uses for this
        /// probe version) and reads the flow's dynamic pressure less.
        /// </summary>
        public static float Pressure(PeldetroValue setup, Water water)
        {
            double t = water.TemperatureC;
            var density = 1000 * (1 - (t + 288.9414) * (t - 3.9863) * (t - 3.9863) / (508929.2 * (t + 68.12963)))
                          + 0.8 * setup["UserSetup.UserSalinity"].Get<float>("ppt");
            var sensorDepth = InWater(water) ? water.DepthM + 0.02 : 0;
            var velocity = InWater(water) ? water.VelocityMps : 0;
            return (float)(AirPressureDbar + (density * 9.80665 * sensorDepth - 0.5 * density * velocity * velocity) / 10000);
        }

        /// <summary>
        /// At depth 0 the probe is out of the water: no echo, so no velocity and no signal.
        /// </summary>
        static bool InWater(Water water)
        {
            return water.DepthM > 0;
        }

        static void WriteSensorsAndAdv(YdfSample sample, PeldetroValue setup, Water water)
        {
            var pressure = Pressure(setup, water);
            sample.WriteField("Sensors.Voltage", "V", 0, 12f);
            sample.WriteField("Sensors.Temp", "C", 0, water.TemperatureC);
            sample.WriteField("Sensors.SoundSpeed", "m/s", 0, SoundSpeed(setup, water));
            sample.WriteField("Sensors.Pressure", "dbar", 0, pressure);
            sample.WriteField("Sensors.RawPressure", "count", 0, pressure * 1000);
            sample.WriteField("Sensors.accelerometer", "", 0, 0f);
            sample.WriteField("Sensors.accelerometer", "", 1, 0f);
            sample.WriteField("Sensors.accelerometer", "", 2, 9.80665f);
            sample.WriteField("Sensors.Pitch", "deg", 0, 0f);
            sample.WriteField("Sensors.Roll", "deg", 0, 0f);
            for (var beam = 0; beam < BeamCount; beam++)
            {
                // XYZ coordinates: the flow runs along the probe's X axis, with turbulence of
                // +-1 cm/s on each axis (a standard deviation of 0.58 cm/s).
                var turbulenceCms = (float)(2 * Turbulence.NextDouble() - 1);
                sample.WriteField("ADV.Vel", "cm/s", beam, InWater(water) ? (beam == 0 ? water.VelocityMps * 100 : 0f) + turbulenceCms : float.NaN);
                sample.WriteField("ADV.VelStd", "cm/s", beam, 0.58f);
                sample.WriteField("ADV.SNR", "dB", beam, InWater(water) ? PeakLevelDb : 0f);
                sample.WriteField("ADV.CorScore", "%", beam, InWater(water) ? 98f : 0f);
            }
        }

        public static YdfSample CreateSample(YdfSampleStructure structure, uint sampleNumber, uint timeMs, PeldetroValue setup, Water water)
        {
            var sample = new YdfSample(structure);
            sample.WriteField("SampleNumber", "", 0, sampleNumber);
            sample.WriteField("Time", "ms", 0, timeMs);
            WriteSensorsAndAdv(sample, setup, water);
            return sample;
        }

        /// <summary>
        /// A diagnostics sample: each beam's SNR rises from the noise to its peak at the sampling
        /// volume and falls off behind it, over range bins from 2 to 25 cm.
        /// </summary>
        public static YdfSample CreateAuxSample(YdfSampleStructure structure, uint sampleNumber, PeldetroValue setup, Water water)
        {
            var sample = new YdfSample(structure);
            sample.WriteField("SampleNumber", "", 0, sampleNumber);
            for (var beam = 0; beam < BeamCount; beam++)
            {
                sample.WriteField("NoiseLevel", "", beam, NoiseLevelCounts);
                sample.WriteField("PeakPosition", "cm", beam, PeakPositionCm);
                sample.WriteField("PeakLevel", "dB", beam, InWater(water) ? PeakLevelDb : 0f);
            }
            sample.WriteField("BoundaryRange", "cm", 0, 20f);
            sample.WriteField("VelocityAmbiguity", "cm/s", 0, 100f);
            sample.WriteField("MaxPingPrecision", "cm/s", 0, 0.5f);
            WriteSensorsAndAdv(sample, setup, water);

            var profile = sample.Bursts[0];
            const int bins = 47;
            profile.AddSamples(bins);
            for (var bin = 0; bin < bins; bin++)
            {
                var rangeCm = 2 + 0.5f * bin;
                var peak = (rangeCm - PeakPositionCm) / 2;
                profile[bin].WriteField("Range", "cm", 0, rangeCm);
                for (var beam = 0; beam < BeamCount; beam++)
                {
                    profile[bin].WriteField("Snr", "dB", beam, InWater(water) ? (float)(PeakLevelDb * Math.Exp(-peak * peak)) : 0f);
                }
            }
            return sample;
        }
    }
}
