/*
 * Bundles one diagnostics reading: timestamp, velocity and SNR data, sensor values, boundary data,
 * profile range values and one profile per beam. It converts the whole reading to and from a
 * PropertyBag. The direct constructor requires every beam profile to hold one value per
 * ProfileRange entry. DiagnosticsSummary later keeps only the boundary and per-beam statistics
 * from such a sample.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using TalteVan.Globals.Persistence;

namespace TalteVan.Framework.Data.Probe.Diagnostics
{
    public class DiagnosticsSample : ISampleBase, IPropertyBagSerializable
    {
        public DiagnosticsSample(DateTime time, AdvData adv, SensorData sensors, BoundaryData boundary, double[] profileRange, IEnumerable<DiagnosticsBeamData> beams)
        {
            Time = time;
            Adv = adv;
            Sensors = sensors;
            Boundary = boundary;
            ProfileRange = new ReadOnlyCollection<double>(profileRange);
            // ToArray takes a snapshot of the beams sequence, so the sequence is enumerated only
            // once and later changes to its source do not reach Beams.
            Beams = new ReadOnlyCollection<DiagnosticsBeamData>(beams.ToArray());
            // Three beams of 64 values with 64 ranges pass, while any beam of 63 values throws. An
            // empty beam list always passes.
            if (Beams.Any(b => b.Profile.Count != ProfileRange.Count))
                throw new ArgumentException("Invalid data");
        }

        /// <summary>
        /// Each nested object is rebuilt by its own type's Deserialize factory from the child bag
        /// that Serialize stored under the matching key.
        /// </summary>
        public DiagnosticsSample(PropertyBag propertyBag)
        {
            Time = propertyBag.GetDateTime("Time");
            Adv = propertyBag.GetSerializable("Adv", AdvData.Deserialize);
            Sensors = propertyBag.GetSerializable("Sensors", SensorData.Deserialize);
            Boundary = propertyBag.GetSerializable("Boundary", BoundaryData.Deserialize);
            ProfileRange = new ReadOnlyCollection<double>(propertyBag.GetDoubleArray("ProfileRange"));
            Beams = new ReadOnlyCollection<DiagnosticsBeamData>(propertyBag.GetSerializableList("Beams", DiagnosticsBeamData.Deserialize));
        }

        public DateTime Time { get; private set; }
        public AdvData Adv { get; private set; }
        public SensorData Sensors { get; private set; }
        public BoundaryData Boundary { get; private set; }
        public ReadOnlyCollection<double> ProfileRange { get; private set; }
        public ReadOnlyCollection<DiagnosticsBeamData> Beams { get; private set; }

        /// <summary>
        /// Adv, Sensors and Boundary are written as child bags and Beams as a list of bags. These
        /// are the same keys the PropertyBag constructor reads.
        /// </summary>
        public PropertyBag Serialize()
        {
            PropertyBag propertyBag = new PropertyBag();
            propertyBag.SetDateTime("Time", Time);
            propertyBag.SetSerializable("Adv", Adv);
            propertyBag.SetSerializable("Sensors", Sensors);
            propertyBag.SetSerializable("Boundary", Boundary);
            propertyBag.SetDoubleArray("ProfileRange", ProfileRange.ToArray());
            propertyBag.SetSerializableList("Beams", Beams);
            return propertyBag;
        }

        public static DiagnosticsSample Deserialize(PropertyBag propertyBag)
        {
            return new DiagnosticsSample(propertyBag);
        }
    }
}
