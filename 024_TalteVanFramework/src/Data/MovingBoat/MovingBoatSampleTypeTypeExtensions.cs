/*
 * Extension helpers for MovingBoatSampleType. They give its localized name, the display text for
 * the current and next data-collection step, and its mapping to the calculation step type.
 * FromRivFile decodes the numeric sample type stored in riv files. The two display methods fall
 * back to Translate for cases they do not handle, and Translate in turn falls back to
 * GlobalUtilities.DefaultTranslate.
 */
using System;
using TalteVan.Framework.Calculations;
using static TalteVan.Framework.Calculations.ProcessRiverState;
using TalteVan.Globals;
using TalteVan.Localization;
namespace TalteVan.Framework.Data.MovingBoat
{
    public static class MovingBoatSampleTypeTypeExtensions
    {
        /// <summary>
        /// Finish uses the shared Common_Finish text instead of a sample-type string; values
        /// outside the listed cases use the default translation.
        /// </summary>
        public static string Translate(this MovingBoatSampleType enumValue)
        {
            switch (enumValue)
            {
                case MovingBoatSampleType.Idle:
                    return Lang.Enums_SampleType_Idle;
                case MovingBoatSampleType.Preview:
                    return Lang.Enums_SampleType_Preview;
                case MovingBoatSampleType.StartEdge:
                    return Lang.Enums_SampleType_StartEdge;
                case MovingBoatSampleType.TransectSection:
                    return Lang.Enums_SampleType_TransectSection;
                case MovingBoatSampleType.EndEdge:
                    return Lang.Enums_SampleType_EndEdge;
                case MovingBoatSampleType.Loop:
                    return Lang.Enums_SampleType_Loop;
                case MovingBoatSampleType.Smba:
                    return Lang.Enums_SampleType_Smba;
                case MovingBoatSampleType.Finish:
                    return Lang.Common_Finish;
                default:
                    return GlobalUtilities.DefaultTranslate(enumValue);
            }
        }

        /// <summary>
        /// Idle shows the configuration label. StartEdge shows the configured start edge, and
        /// EndEdge shows the opposite edge from GetOtherEdge, so the end edge is never read from
        /// its own setting. Every other step uses Translate.
        /// </summary>
        public static string DataCollectionCurrentStepToDisplayText(this MovingBoatSampleType currentStep,
            TransectSetup transect)
        {
            switch (currentStep)
            {
                case MovingBoatSampleType.Idle:
                    return Lang.Common_Configuration;
                case MovingBoatSampleType.StartEdge:
                    return Lang.Enums_SampleType_StartEdge + " (" + transect.EdgeConfiguration.StartEdge.Translate() +
                           ")";
                case MovingBoatSampleType.EndEdge:
                    return Lang.Enums_SampleType_EndEdge + " (" +
                           transect.EdgeConfiguration.StartEdge.GetOtherEdge().Translate() + ")";
                default:
                    return currentStep.Translate();
            }
        }

        /// <summary>
        /// Preview means the next action is to start sampling. For the edges, includeEdgeType
        /// controls whether the edge name is added in parentheses. Loop and SMBA read as starting
        /// that measurement, and any other value uses Translate.
        /// </summary>
        public static string DataCollectionNextStepToDisplayText(this MovingBoatSampleType nextStep,
            TransectSetup transect, bool includeEdgeType)
        {
            switch (nextStep)
            {
                case MovingBoatSampleType.Preview:
                    return Lang.Common_StartSampling;
                case MovingBoatSampleType.StartEdge:
                    return Lang.Common_Next + ": " + Lang.Enums_SampleType_StartEdge +
                           (includeEdgeType
                               ? " (" + transect.EdgeConfiguration.StartEdge.Translate() + ")"
                               : "");
                case MovingBoatSampleType.TransectSection:
                    return Lang.Common_Next + ": " + Lang.Enums_SampleType_TransectSection;
                case MovingBoatSampleType.EndEdge:
                    return Lang.Common_Next + ": " + Lang.Enums_SampleType_EndEdge +
                           (includeEdgeType
                               ? " (" + transect.EdgeConfiguration.StartEdge.GetOtherEdge().Translate() +
                                 ")"
                               : "");
                case MovingBoatSampleType.Loop:
                    return Lang.Common_Start + " " + Lang.Enums_SampleType_Loop;
                case MovingBoatSampleType.Smba:
                    return Lang.Common_Start + " " + Lang.Enums_SampleType_Smba;
                default:
                    return nextStep.Translate();
            }
        }

        /// <summary>
        /// Loop and Smba are processed like TransectSection, as MovingBoatTransect, and Preview
        /// maps to MovingBoatRunning. Idle, Finish and any other value throw
        /// NotImplementedException, so every sample passed to the calculations must carry one of
        /// the six mapped types.
        /// </summary>
        public static MovingBoatStepType ToMovingBoatStepType(this MovingBoatSampleType enumValue)
        {
            switch (enumValue)
            {
                case MovingBoatSampleType.Preview:
                    return MovingBoatStepType.MovingBoatRunning;
                case MovingBoatSampleType.StartEdge:
                    return MovingBoatStepType.MovingBoatStartEdge;
                case MovingBoatSampleType.TransectSection:
                    return MovingBoatStepType.MovingBoatTransect;
                case MovingBoatSampleType.EndEdge:
                    return MovingBoatStepType.MovingBoatEndEdge;
                case MovingBoatSampleType.Loop:
                    return MovingBoatStepType.MovingBoatTransect;
                case MovingBoatSampleType.Smba:
                    return MovingBoatStepType.MovingBoatTransect;
                default:
                    throw new NotImplementedException();
            }
        }

        /// <summary>
        /// Only codes 0 to 4 are decoded, from Idle through EndEdge; any other code throws
        /// NotImplementedException. Loop, Smba and Finish can never come out of this method.
        /// </summary>
        public static MovingBoatSampleType FromRivFile(ushort value)
        {
            switch (value)
            {
                case 0:
                    return MovingBoatSampleType.Idle;
                case 1:
                    return MovingBoatSampleType.Preview;
                case 2:
                    return MovingBoatSampleType.StartEdge;
                case 3:
                    return MovingBoatSampleType.TransectSection;
                case 4:
                    return MovingBoatSampleType.EndEdge;
                default:
                    throw new NotImplementedException();
            }
        }
    }
}
