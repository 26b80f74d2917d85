/*
 * Holds one beam check: an identifier, handheld and probe info, a non-empty read-only list of
 * diagnostics samples and the automatic quality control warnings. It is built either directly from
 * those parts or from a PropertyBag. Serialize writes the same keys that the PropertyBag
 * constructor reads, with a format record first so that reading can reject data it cannot handle.
 * Both construction paths refuse an empty sample list, which BeamCheckSummary relies on when it
 * takes the first sample's time.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.IO;
using System.Linq;
using TalteVan.Framework.Data.Calculations;
using TalteVan.Framework.Data.Probe;
using TalteVan.Framework.Data.Probe.Diagnostics;
using TalteVan.Framework.Handheld;
using TalteVan.Globals;
using TalteVan.Globals.Persistence;
using TalteVan.Localization;

namespace TalteVan.Framework.Data
{
    public class BeamCheck : IPropertyBagSerializable
    {
        public static readonly SerializationFormat SerializationFormat = new SerializationFormat("FT2.BeamCheck", 1, 2);

        public BeamCheck(Guid id, HandheldInfo handheldInfo, ProbeInfo probeInfo, IEnumerable<DiagnosticsSample> samples, QualityControlWarnings autoQualityControlWarnings)
        {
            Id = id;
            HandheldInfo = handheldInfo;
            ProbeInfo = probeInfo;
            // ToArray takes a snapshot of the sequence, so later changes to the caller's
            // collection do not show through Samples; a null samples argument fails here, before
            // the emptiness check.
            Samples = new ReadOnlyCollection<DiagnosticsSample>(samples.ToArray());

            // Rejects a beam check with no samples, using the localized message as the exception
            // text.
            if (!Samples.Any())
                throw new ArgumentException(Lang.SS_ErrorMessage_BeamCheckSamplesListIsEmpty);

            AutoQualityControlWarnings = autoQualityControlWarnings;
        }

        public BeamCheck(PropertyBag propertyBag)
        {
            var serializationFormat = propertyBag.GetSerializable("SerializationFormat", pb => SerializationFormat.Deserialize(pb));
            // Accepts only data whose format name matches exactly and whose version is no newer
            // than the one this class writes, so older versions still load.
            if (serializationFormat.Name != SerializationFormat.Name || serializationFormat.Version > SerializationFormat.Version)
                throw new IOException(Lang.SS_ErrorMessage_BeamCheckUnsupportedFormat);

            Id = propertyBag.GetGuid("Id");
            HandheldInfo = propertyBag.GetSerializable("HandheldInfo", pb => HandheldInfo.Deserialize(pb));
            ProbeInfo = propertyBag.GetSerializable("ProbeInfo", pb => ProbeInfo.Deserialize(pb));
            Samples = new ReadOnlyCollection<DiagnosticsSample>(propertyBag.GetSerializableList("Samples", pb => DiagnosticsSample.Deserialize(pb)));

            // The same empty-sample rule as the direct constructor, but reported as a persistence
            // error because the data came from storage.
            if (!Samples.Any())
                throw new PersistenceException(Lang.SS_ErrorMessage_BeamCheckSamplesListIsEmpty);

            AutoQualityControlWarnings = propertyBag.GetEnumArray<QualityControlWarnings>("AutoQualityControlWarnings").ToQualityControlWarnings();
        }

        public Guid Id { get; private set; }
        public HandheldInfo HandheldInfo { get; private set; }
        public ProbeInfo ProbeInfo { get; private set; }
        public ReadOnlyCollection<DiagnosticsSample> Samples { get; private set; }
        public QualityControlWarnings AutoQualityControlWarnings { get; private set; }

        public PropertyBag Serialize()
        {
            PropertyBag propertyBag = new PropertyBag();
            // The format record goes under the key that the PropertyBag constructor checks before
            // reading anything else.
            propertyBag.SetSerializable("SerializationFormat", SerializationFormat);
            propertyBag.SetGuid("Id", Id);
            propertyBag.SetSerializable("HandheldInfo", HandheldInfo);
            propertyBag.SetSerializable("ProbeInfo", ProbeInfo);
            propertyBag.SetSerializableList("Samples", Samples);
            propertyBag.SetEnumArray("AutoQualityControlWarnings", AutoQualityControlWarnings.ToEnumArrayCompatible());
            return propertyBag;
        }

        public static BeamCheck Deserialize(PropertyBag propertyBag)
        {
            return new BeamCheck(propertyBag);
        }
    }
}
