/*
 * Extension methods on the data session that drive a real-time ADCP measurement through its steps
 * and move the selected-sample cursor of a stored measurement. The step command changes
 * RealTimeCurrentStep from Idle to Preview. From there a Transect goes through StartEdge,
 * TransectSection and EndEdge, while Smba and Loop go to their single step. The last step commits
 * the measurement. Each call returns a GoToNextStepPostCommandOperation that tells the caller
 * which dialog or error to show. The four navigation commands act only when no real-time
 * measurement exists and return true only when the selected index actually changed.
 */
using System;
using TalteVan.Framework.Data;
using TalteVan.Framework.Data.MovingBoat;
using TalteVan.Framework.Data.SessionStorage;


namespace TalteVan.AppLogic.Screens.MovingBoat.DataSession.CommandProcessor
{
    public static class MovingBoatAdcpMeasurementCommandProcessor
    {
        /// <summary>
        /// The branches are tested in order, and each branch that changes the step also returns. So
        /// one call makes at most one transition, and a step just set is not matched again by a
        /// later branch in the same call.
        /// </summary>
        public static GoToNextStepPostCommandOperation ProcessGoToNextRealtimeStepCommand(this MovingBoatDataSessionModel session)
        {
            MovingBoatAdcpMeasurementModel rtAdcpMeas = session.RealTimeAdcpMeasurement;

            if (rtAdcpMeas == null)
            {
                return GoToNextStepPostCommandOperation.None;
            }

            // Idle moves to Preview with no sample-count check.
            if (rtAdcpMeas.RealTimeCurrentStep == MovingBoatSampleType.Idle)
            {
                rtAdcpMeas.RealTimeCurrentStep = MovingBoatSampleType.Preview;
                return GoToNextStepPostCommandOperation.None;
            }

            // This guard sits before every type-specific Preview branch, so no measurement type
            // can leave Preview until the instrument has delivered at least one sample.
            if (rtAdcpMeas.RealTimeCurrentStep == MovingBoatSampleType.Preview && rtAdcpMeas.RealTimeCurrentStepSampleCount == 0)
            {
                return GoToNextStepPostCommandOperation.ShowPleaseWaitForInstrumentToStartSampling;
            }
            if (rtAdcpMeas.AdcpMeasurementType == AdcpMeasurementType.Transect && rtAdcpMeas.RealTimeCurrentStep == MovingBoatSampleType.Preview)
            {
                rtAdcpMeas.RealTimeCurrentStep = MovingBoatSampleType.StartEdge;
                // Whether a dialog appears depends on the edge configuration entry for the
                // configured start edge.
                if (rtAdcpMeas.TransectSetup.EdgeConfiguration[rtAdcpMeas.TransectSetup.EdgeConfiguration.StartEdge].ShowEdgeDialog)
                    return GoToNextStepPostCommandOperation.ShowStartEdgeDialog;
                else
                    return GoToNextStepPostCommandOperation.None;
            }

            if (rtAdcpMeas.AdcpMeasurementType == AdcpMeasurementType.Transect && rtAdcpMeas.RealTimeCurrentStep == MovingBoatSampleType.StartEdge)
            {
                // Leaving StartEdge needs samples counted in this step; otherwise the step stays
                // unchanged and an error is reported.
                if (rtAdcpMeas.RealTimeCurrentStepSampleCount == 0)
                {
                    return GoToNextStepPostCommandOperation.ShowNoSamplesCollectedError;
                }

                rtAdcpMeas.RealTimeCurrentStep = MovingBoatSampleType.TransectSection;
                return GoToNextStepPostCommandOperation.None;
            }

            if (rtAdcpMeas.AdcpMeasurementType == AdcpMeasurementType.Transect && rtAdcpMeas.RealTimeCurrentStep == MovingBoatSampleType.TransectSection)
            {
                if (rtAdcpMeas.RealTimeCurrentStepSampleCount == 0)
                {
                    return GoToNextStepPostCommandOperation.ShowNoSamplesCollectedError;
                }

                rtAdcpMeas.RealTimeCurrentStep = MovingBoatSampleType.EndEdge;
                // The end edge is the opposite of the configured start edge, found with
                // GetOtherEdge, so its own ShowEdgeDialog setting decides here.
                if (rtAdcpMeas.TransectSetup.EdgeConfiguration[rtAdcpMeas.TransectSetup.EdgeConfiguration.StartEdge.GetOtherEdge()].ShowEdgeDialog)
                    return GoToNextStepPostCommandOperation.ShowEndEdgeDialog;
                else
                    return GoToNextStepPostCommandOperation.None;
            }

            if (rtAdcpMeas.AdcpMeasurementType == AdcpMeasurementType.Smba && rtAdcpMeas.RealTimeCurrentStep == MovingBoatSampleType.Preview)
            {
                rtAdcpMeas.RealTimeCurrentStep = MovingBoatSampleType.Smba;
                return GoToNextStepPostCommandOperation.None;
            }

            if (rtAdcpMeas.AdcpMeasurementType == AdcpMeasurementType.Loop && rtAdcpMeas.RealTimeCurrentStep == MovingBoatSampleType.Preview)
            {
                rtAdcpMeas.RealTimeCurrentStep = MovingBoatSampleType.Loop;
                return GoToNextStepPostCommandOperation.None;
            }


            // can happen from multiple steps.

            if (rtAdcpMeas.RealTimeCurrentStep == MovingBoatSampleType.EndEdge || rtAdcpMeas.RealTimeCurrentStep == MovingBoatSampleType.Loop || rtAdcpMeas.RealTimeCurrentStep == MovingBoatSampleType.Smba)
            {
                // commit the real-time measurement once sampling has finished
                if (MovingBoatSampleType.EndEdge == rtAdcpMeas.RealTimeCurrentStep || rtAdcpMeas.RealTimeCurrentStepSampleCount != 0)
                {
                    // EndEdge is committed even if no samples were counted in that step. Loop and
                    // Smba need at least one, otherwise the else branch reports the error. The
                    // step is read before the commit so the decision below uses the step in effect
                    // when the command arrived.
                    MovingBoatSampleType savedStep = rtAdcpMeas.RealTimeCurrentStep;
                    session.CommitRealTimeAdcpMeasurement();

                    // After a commit from EndEdge, nothing more is shown. After Loop or Smba, the
                    // caller is asked to show the matching apply dialog.
                    if (savedStep != MovingBoatSampleType.EndEdge)
                    {
                        switch (rtAdcpMeas.AdcpMeasurementType)
                        {
                            case AdcpMeasurementType.Loop:
                                return GoToNextStepPostCommandOperation.ShowApplyLoopDialog;

                            case AdcpMeasurementType.Smba:
                                return GoToNextStepPostCommandOperation.ShowApplySmbaDialog;
                        }
                    }
                }
                else
                {
                    return GoToNextStepPostCommandOperation.ShowNoSamplesCollectedError;
                }
            }

            // Reached by any combination not matched above, and after a commit from EndEdge.
            return GoToNextStepPostCommandOperation.None;
        }

        /// <summary>
        /// Steps the selection back by one sample, and only when no real-time measurement is
        /// active. Returns false without changing anything at index 0 or below.
        /// </summary>
        public static bool ProcessPreviousSampleCommand(this MovingBoatDataSessionModel session)
        {
            if (session.RealTimeAdcpMeasurement != null)
            {
                return false;
            }

            MovingBoatAdcpMeasurementModel adcpMeas = session.SelectedAdcpMeasurement;

            if (adcpMeas?.Samples == null)
            {
                return false;
            }

            if (adcpMeas.SelectedSampleIndex <= 0)
            {
                return false;
            }

            adcpMeas.SelectedSampleIndex--;

            return true;
        }

        public static bool ProcessNextSampleCommand(this MovingBoatDataSessionModel session)
        {
            if (session.RealTimeAdcpMeasurement != null)
            {
                return false;
            }

            MovingBoatAdcpMeasurementModel adcpMeas = session.SelectedAdcpMeasurement;

            if (adcpMeas?.Samples == null)
            {
                return false;
            }

            // The bound is Count - 1, so with an empty collection it is -1 and any index blocks
            // the move. With 10 samples, index 9 is the last one that can be selected.
            if (adcpMeas.SelectedSampleIndex >= adcpMeas.Samples.Count - 1)
            {
                return false;
            }

            adcpMeas.SelectedSampleIndex++;

            return true;
        }

        public static bool ProcessFastPreviousSampleCommand(this MovingBoatDataSessionModel session)
        {
            if (session.RealTimeAdcpMeasurement != null)
            {
                return false;
            }

            MovingBoatAdcpMeasurementModel adcpMeas = session.SelectedAdcpMeasurement;

            if (adcpMeas?.Samples == null)
            {
                return false;
            }

            if (adcpMeas.SelectedSampleIndex <= 0)
            {
                return false;
            }

            // Jumps back 20 samples, clamped at zero. For example, 13 becomes 0 and 45 becomes 25.
            adcpMeas.SelectedSampleIndex = Math.Max(0, adcpMeas.SelectedSampleIndex - 20);

            return true;
        }

        public static bool ProcessFastNextSampleCommand(this MovingBoatDataSessionModel session)
        {
            if (session.RealTimeAdcpMeasurement != null)
            {
                return false;
            }

            MovingBoatAdcpMeasurementModel adcpMeas = session.SelectedAdcpMeasurement;

            if (adcpMeas?.Samples == null)
            {
                return false;
            }

            if (adcpMeas.SelectedSampleIndex >= adcpMeas.Samples.Count - 1)
            {
                return false;
            }

            // Jumps forward 20 samples, clamped at the last index. With 30 samples, index 15
            // becomes 29 and index 5 becomes 25.
            adcpMeas.SelectedSampleIndex = Math.Min(adcpMeas.Samples.Count - 1, adcpMeas.SelectedSampleIndex + 20);

            return true;
        }
    }
}
