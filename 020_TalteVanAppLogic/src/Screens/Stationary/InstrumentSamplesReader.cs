using System;
using System.Threading;
using CALDAREX.SessionModel;
using CALDAREX.Systems.Rs2;
using CALDAREX.Yss;
using TalteVan.Framework.HardwareDriver.C4Lib;
using TalteVan.Framework.HardwareDriver.Connection;
using TalteVan.Globals;

namespace TalteVan.AppLogic.Screens.Stationary
{
    /// <summary>
    /// Samples the connected instrument on a background thread, as the system test does, and hands
    /// each parsed sample to the UI thread until the owner is finished. Used by the tagline azimuth
    /// and GPS projection line screens.
    /// </summary>
    internal static class InstrumentSamplesReader
    {
        public static void Start(C4ConnectionHolder c4ConnectionHolder, Func<bool> isFinished, Action<AdpSample> onSample)
        {
            new Thread(() =>
            {
                try
                {
                    var yssMaster = new YssMaster(c4ConnectionHolder.C4Connection.Ycp);
                    if (yssMaster.SensorStatus.SamplingStatus == YssStatus.Sampling)
                        yssMaster.StopSampling(null);

                    var yssDataSampler = new YssDataSampler(yssMaster);
                    yssDataSampler.Start();
                    try
                    {
                        var sampleParser = new AdpSampleParser(yssDataSampler.DataSession.Tables[0].Structure);
                        using (new C4OnSampleHandlerHelper(yssDataSampler, newSamples =>
                        {
                            foreach (var sample in newSamples)
                            {
                                var adpSample = sampleParser.ParseSample(sample);
                                PlatformUtilities.DispatcherBeginInvoke(() =>
                                {
                                    if (!isFinished())
                                        onSample(adpSample);
                                });
                            }
                        }))
                        {
                            while (!isFinished())
                                Thread.Sleep(200);
                        }
                    }
                    finally
                    {
                        if (yssDataSampler.IsRunning)
                            yssDataSampler.Stop(null);
                    }
                }
                catch (Exception e) when (C4Helper.IsCommonOrC4Exception(e))
                {
                    // The instrument stopped answering; the screen keeps its last values.
                }
            }) { IsBackground = true }.Start();
        }
    }
}
