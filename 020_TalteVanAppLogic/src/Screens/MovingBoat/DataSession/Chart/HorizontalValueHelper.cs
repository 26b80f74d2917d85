/*
 * Maps a sample index to the horizontal chart position of that sample, using either the sample's
 * ordinal number or its track distance. The choice is fixed when the helper is constructed and
 * applies to every lookup.
 */
using System;
using TalteVan.AppLogic;
using TalteVan.AppLogic.Screens.MovingBoat.DataSession.CommandProcessor;
using TalteVan.Framework.Data.MovingBoat;
using TalteVan.Framework.Tools;

namespace TalteVan.AppLogic.Screens.MovingBoat.DataSession.Chart
{
    internal class HorizontalValueHelper
    {
        public HorizontalValueHelper(bool useTrackDistance, ObservableAppendOnlyThreadSafeCollection<MovingBoatSampleModel> samples)
        {
            this.UseTrackDistance = useTrackDistance;
            this.Samples = samples;
        }
        
        public bool UseTrackDistance { get; }
        public ObservableAppendOnlyThreadSafeCollection<MovingBoatSampleModel> Samples { get; }

        /// <summary>
        /// Returns Double.NaN instead of throwing when no collection was supplied. The index itself
        /// is not range-checked here; it goes straight to the collection's indexer.
        /// </summary>
        public double this[int sampleIndex]
        {
            get
            {
                if (Samples != null)
                {
                    if (!this.UseTrackDistance)
                    {
                        return this.Samples[sampleIndex].SampleNumber;
                    }
                    else
                    {
                        return this.Samples[sampleIndex].TrackDistance;
                    }
                }
                else
                {
                    return Double.NaN;
                }
            }
        }
    }
}
