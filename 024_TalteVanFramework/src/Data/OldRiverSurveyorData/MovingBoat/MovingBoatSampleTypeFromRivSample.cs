/*
 * Maps a legacy river sample to its moving boat sample type, using only the sample's step field.
 */
using TalteVan.Framework.Data.MovingBoat;
using TalteVan.Framework.Data.OldRiverSurveyorData;

namespace TalteVan.Framework.Data.OldRiverSurveyorData.MovingBoat 
{
    public class MovingBoatSampleTypeFromRivSample 
    {
        public static MovingBoatSampleType GenerateMovingBoatSampleType(RivSample rivSample) {
            return MovingBoatSampleTypeTypeExtensions.FromRivFile(rivSample.step);
        }
    }
}
