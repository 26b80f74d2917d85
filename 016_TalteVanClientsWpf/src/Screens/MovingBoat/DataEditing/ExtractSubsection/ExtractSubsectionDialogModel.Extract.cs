using System;
using System.IO;
using System.Linq;
using System.Threading.Tasks;
using TalteVan.Framework.Data;
using TalteVan.Framework.Data.MovingBoat;

namespace TalteVan.Clients.Wpf.Screens.MovingBoat.DataEditing.ExtractSubsection
{
    public partial class ExtractSubsectionDialogModel
    {
        /// <summary>
        /// Adds the subsection as a new measurement of the session (the original stays): a copy of
        /// the measurement whose samples before the start edge become preview samples, the start
        /// and end edge ranges edge samples, those between them the transect, and those after the
        /// end edge finish samples, with the edge distances entered. False when a field or the
        /// ranges are invalid (the errors show on the fields and in LastContextValidationErrorMessage).
        /// </summary>
        public async Task<bool> Extract()
        {
            if (!ValidateAndSave())
                return false;

            var startLeft = Measurement.TransectSetup.EdgeConfiguration.StartEdge == EdgeType.LeftBank;
            var startFirst = startLeft ? LeftBankFirstSampleNumber.LastValidation.Value : RightBankFirstSampleNumber.LastValidation.Value;
            var startLast = startLeft ? LeftBankLastSampleNumber.LastValidation.Value : RightBankLastSampleNumber.LastValidation.Value;
            var endFirst = startLeft ? RightBankFirstSampleNumber.LastValidation.Value : LeftBankFirstSampleNumber.LastValidation.Value;
            var endLast = startLeft ? RightBankLastSampleNumber.LastValidation.Value : LeftBankLastSampleNumber.LastValidation.Value;
            var leftBankDistance = LeftBankDistance.LastValidation.Value;
            var rightBankDistance = RightBankDistance.LastValidation.Value;

            MovingBoatSampleType GetSampleType(int sampleNumber) =>
                sampleNumber < startFirst ? MovingBoatSampleType.Preview
                : sampleNumber <= startLast ? MovingBoatSampleType.StartEdge
                : sampleNumber < endFirst ? MovingBoatSampleType.TransectSection
                : sampleNumber <= endLast ? MovingBoatSampleType.EndEdge
                : MovingBoatSampleType.Finish;

            // The measurement is exported alone to a temporary session file, changed there, and
            // copied back into this session as a new measurement. Its setup is the measurement's
            // current one, with edits not yet saved to the file.
            var rawSession = Measurement.DataSession.RawSession;
            var transectSetup = Measurement.TransectSetup;
            var temporaryPath = Path.Combine(Path.GetTempPath(), Guid.NewGuid().ToString("N") + DataCollectionProcess.MovingBoat.GetPackedFileExtension());
            var subsectionSession = await Task.Run(() =>
            {
                rawSession.ExportToNewSessionFile(temporaryPath, new[] { Measurement.AdcpMeasurementId });
                var session = MovingBoatDataSession.OpenPostProcessingSession(temporaryPath);
                var id = session.ListAdcpMeasurements().Single().MeasurementId;
                var configuration = session.GetAdcpMeasurementConfiguration(id);
                var edges = transectSetup.EdgeConfiguration;
                var setup = transectSetup.CloneWithChanges(
                    edgeConfiguration: edges.CloneWithChanges(
                        leftBank: edges.LeftBank.CloneWithChanges(distanceToBank: leftBankDistance),
                        rightBank: edges.RightBank.CloneWithChanges(distanceToBank: rightBankDistance)),
                    isSubsection: IsSubsectionStatus.Yes);
                session.SaveAdcpMeasurementConfiguration(id, new MovingBoatAdcpMeasurementConfiguration(id, setup, configuration.IsEnabledInSessionSummary, configuration.Summary,
                    configuration.SampleConfigurations.Select(c => new MovingBoatSampleConfiguration(c.SampleNumber, GetSampleType(c.SampleNumber), c.UseBottomTrack, c.DisabledBeamIndexes)).ToList(),
                    configuration.IsInternalBleConnectionUsed));
                return session;
            });

            try
            {
                Measurement.DataSession.CopyAdcpMeasurementsFromAnotherSession(subsectionSession, null);
            }
            finally
            {
                subsectionSession.Dispose();
                File.Delete(temporaryPath);
            }
            return true;
        }
    }
}
