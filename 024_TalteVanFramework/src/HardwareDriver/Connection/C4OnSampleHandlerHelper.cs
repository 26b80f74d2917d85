/*
 * Subscribes to a sampler's batches of raw samples, keeps the sample number and smart-pulse depth
 * from the newest RiverSample record, and forwards only AdpSample records to a callback. The
 * sampling driver polls the two properties to detect a stalled sampler and to confirm a depth
 * change. It disposes the helper before swapping samplers, so the old sampler stops feeding the
 * callback.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using CALDAREX.SessionModel;
using CALDAREX.Ydf;
using TalteVan.Framework.HardwareDriver.C4Lib;

namespace TalteVan.Framework.HardwareDriver.Connection
{
    public class C4OnSampleHandlerHelper : IDisposable
    {
        private readonly CALDAREX.SessionModel.YssDataSampler _sampler;
        private readonly Action<IList<YdfSample>> _onNewSamplesAction;
        public C4OnSampleHandlerHelper(CALDAREX.SessionModel.YssDataSampler sampler, Action<IList<YdfSample>> onNewSamplesAction)
        {
            _sampler = sampler;
            _onNewSamplesAction = onNewSamplesAction;
            // Constructing the helper changes this sampler setting, and Dispose does not restore
            // it.
            _sampler.DiscardDataOnArrival = true;
            _sampler.OnSamples += MultiSamplesHandler;
        }

        public int LastSampleNumber { get; private set; }
        public double LastSampleSmartPulseDepth { get; private set; }

        private bool _isDisposed = false;
        private void MultiSamplesHandler(IEnumerable<CALDAREX.Ydf.YdfSample> samples)
        {
            // Batches still queued to the handler after Dispose are ignored.
            if (_isDisposed){return;}

            var list = samples.ToList();
            // Only the last RiverSample in a batch counts; a failed field read from the instrument
            // library keeps the previous values.
            var riverSample = list.LastOrDefault(s => s.Structure.Name.Equals("RiverSample", StringComparison.OrdinalIgnoreCase));
            if (riverSample != null)
            {
                try
                {
                    LastSampleSmartPulseDepth = riverSample.ReadField("smartPulse.depth").ToDouble();
                    LastSampleNumber = riverSample.ReadField("sampleNumber").ToInt();
                }
                catch (Exception e) when (C4Helper.IsC4Exception(e))
                {

                }
            }

            var adpSamples = list
                .Where(s => s.Structure.Name.Equals("AdpSample", StringComparison.OrdinalIgnoreCase))
                .ToArray();
            // A batch with no AdpSample records does not call the callback.
            if (!adpSamples.Any()) { return; }
            _onNewSamplesAction.Invoke(adpSamples);
        }

        public void Dispose()
        {
            if(_isDisposed){ return; }
            _isDisposed = true;
            _sampler.OnSamples -= MultiSamplesHandler;
        }
    }
}
