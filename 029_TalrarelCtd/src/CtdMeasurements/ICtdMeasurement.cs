using Talrarel.Ctd.CtdFiles;
using Talrarel.Framework.Units;

namespace Talrarel.Ctd.CtdMeasurements
{
    /// <summary>
    /// A quantity that can be charted or exported for a CTD sample. Values are calculated in the
    /// base unit and shown in DisplayUnit.
    /// </summary>
    public interface ICtdMeasurement
    {
        /// <summary>Name stored in the settings; does not change with the language.</summary>
        string Id { get; }
        string Name { get; }
        IUnitOfMeasurement DisplayUnit { get; }
        double CalculateFromSample(CtdSample sample, CastProperties castProperties);
    }
}
