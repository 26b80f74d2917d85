/*
 * Holds the flow computation settings and moves them between three forms: a PropertyBag for
 * saving, and a Components3 setup structure read from or written to the device. The device read
 * and write are gated by firmware version. Every version gets the base fields. 79–192 adds stage
 * threshold, with reverse flow and velocity filter in spare1 slots. 193 and up uses named fields
 * plus a flow reset sample. 2205 adds ice detection, and 2224 adds the correlation filter and
 * smart pulse. Serialize and the PropertyBag constructor must keep the same key names.
 */
using Talrarel.Globals.Persistence;
using Talrarel.Framework.Units;

namespace Talrarel.BusinessLogic.Devices
{
    public class FlowSettingsConfiguration: IPropertyBagSerializable
    {
        public MeanVelocityEquationType MeanVelocityEquationType { get; set; }

        public double MeanVelocityEquationOffset { get; set; }

        public double MeanVelocityEquationCoefficient { get; set; }

        public double MeanVelocityEquationStageCoefficient { get; set; }

        public IndexVelocityType IndexVelocityType { get; set; }

        public FlowInitializeVolume FlowInitializeVolume { get; set; }

        public double InitialVolumeValue { get; set; }

        public bool UseFlowThreshold { get; set; }

        public double FlowThreshold { get; set; }

        public bool UseVelocityThreshold { get; set; }

        public double VelocityThreshold { get; set; }

        public bool UseStageThreshold { get; set; }

        public double StageThreshold { get; set; }

        public bool UseReverseFlow { get; set; }

        public bool UseVelocityFilter { get; set; }

        public bool UseFlowResetSample { get; set; }

        public int FlowResetSample { get; set; }

        public bool ShowFlowResetSample { get; set; }

        public bool UseSnrFilter { get; set; }

        public bool UseSmartPulse { get; set; }

        public bool UseIceDetection { get; set; }

        public int CorrelationFilterThreshold { get; set; }

        public FlowSettingsConfiguration(PropertyBag serializationInfo)
        {
            // Each read passes a fallback value. Velocity filter and smart pulse fall back to true
            // and the correlation threshold to 40; the other fields fall back to zero, false or a
            // fixed enum member.
            MeanVelocityEquationType = serializationInfo.GetEnum<MeanVelocityEquationType>("MeanVelocityEquationType", MeanVelocityEquationType.Index);
            MeanVelocityEquationOffset = serializationInfo.GetDouble("MeanVelocityEquationOffset", 0);
            MeanVelocityEquationCoefficient = serializationInfo.GetDouble("MeanVelocityEquationCoefficient", 1);
            MeanVelocityEquationStageCoefficient = serializationInfo.GetDouble("MeanVelocityEquationStageCoefficient", 1);
            IndexVelocityType = serializationInfo.GetEnum<IndexVelocityType>("IndexVelocityType", IndexVelocityType.VxMain);
            FlowInitializeVolume = serializationInfo.GetEnum<FlowInitializeVolume>("FlowInitializeVolume", FlowInitializeVolume.Continuous);
            InitialVolumeValue = serializationInfo.GetDouble("InitialVolumeValue", 0);
            UseFlowThreshold = serializationInfo.GetBoolean("UseFlowThreshold", false);
            FlowThreshold = serializationInfo.GetDouble("FlowThreshold", 0);
            UseVelocityThreshold = serializationInfo.GetBoolean("UseVelocityThreshold", false);
            VelocityThreshold = serializationInfo.GetDouble("VelocityThreshold", 0);
            UseStageThreshold = serializationInfo.GetBoolean("UseStageThreshold", false);
            StageThreshold = serializationInfo.GetDouble("StageThreshold", 0);
            UseReverseFlow = serializationInfo.GetBoolean("UseReverseFlow", false);
            UseVelocityFilter = serializationInfo.GetBoolean("UseVelocityFilter", true);
            UseFlowResetSample = serializationInfo.GetBoolean("UseFlowResetSample", false);
            FlowResetSample = serializationInfo.GetInt32("FlowResetSample", 0);
            ShowFlowResetSample = serializationInfo.GetBoolean("ShowFlowResetSample", false);
            UseIceDetection = serializationInfo.GetBoolean("UseIceDetection", false);
            CorrelationFilterThreshold = serializationInfo.GetInt32("CorrelationFilterThreshold", 40);
            UseSmartPulse = serializationInfo.GetBoolean("UseSmartPulse", true);
        }

        public FlowSettingsConfiguration(Components3.PeldetroFixedValue iqSetup, ushort uFirmwareVersion)
        {
            // The trailing number on each Get is passed through unchanged and is the same for
            // every field of one kind.
            var equationType = (int)iqSetup.Get("flowSetup.equationType", "", 7);
            // A raw 0 is stored as 1, and any other value is cast directly: 0 becomes 1 and 3
            // stays 3. SaveToStructure does not reverse this.
            MeanVelocityEquationType = (MeanVelocityEquationType) (equationType == 0 ? 1 : equationType);
            MeanVelocityEquationOffset = (double)iqSetup.Get("flowSetup.velocityOffset", BaseUnits.Velocity.IqUnitName, 12);
            MeanVelocityEquationCoefficient = (double)iqSetup.Get("flowSetup.velocityCoeff", "", 12);
            MeanVelocityEquationStageCoefficient = (double)iqSetup.Get("flowSetup.stageCoeff", "1/m", 12);
            IndexVelocityType = (IndexVelocityType)(int)iqSetup.Get("flowSetup.velocityType", "", 7);
            FlowInitializeVolume = (FlowInitializeVolume)(int)iqSetup.Get("flowSetup.initializeVolume", "", 7);
            InitialVolumeValue = (double)iqSetup.Get("flowSetup.initialVolumeValue", BaseUnits.Volume.IqUnitName, 12);
            // Flags are bytes on the device, and any nonzero value counts as true: 2 reads as
            // true.
            UseFlowThreshold = 0 != (byte)iqSetup.Get("flowSetup.useFlowThreshold", "", 4);
            FlowThreshold = (double)iqSetup.Get("flowSetup.flowThreshold", BaseUnits.Flow.IqUnitName, 12);
            UseVelocityThreshold = 0 != (byte)iqSetup.Get("flowSetup.useVelocityThreshold", "", 4);
            VelocityThreshold = (double)iqSetup.Get("flowSetup.velocityThreshold", BaseUnits.Velocity.IqUnitName, 12);
            // Below firmware 79, stage threshold, reverse flow, velocity filter and flow reset
            // stay at C# defaults. So UseVelocityFilter is false here, although the PropertyBag
            // fallback is true.
            if (uFirmwareVersion >= 79 && uFirmwareVersion < 193)
            {
                UseStageThreshold = 0 != (byte)iqSetup.Get("flowSetup.useStageThreshold", "", 4);
                StageThreshold = (double)iqSetup.Get("flowSetup.stageThreshold", BaseUnits.Length.IqUnitName, 12);
                // In this firmware range, reverse flow and velocity filter are read from spare1
                // slots 0 and 1, and no flow reset sample is read.
                UseReverseFlow = 0 != (byte)iqSetup.Get("flowSetup.spare1[0]", "", 4);
                UseVelocityFilter = 0 != (byte)iqSetup.Get("flowSetup.spare1[1]", "", 4);
                ShowFlowResetSample = false;
            }
            // From 193 on, the same settings come from named fields. The flow reset sample is read
            // too and marked as shown.
            if (uFirmwareVersion >= 193)
            {
                UseStageThreshold = 0 != (byte)iqSetup.Get("flowSetup.useStageThreshold", "", 4);
                StageThreshold = (double)iqSetup.Get("flowSetup.stageThreshold", BaseUnits.Length.IqUnitName, 12);

                UseFlowResetSample = 0 != (byte)iqSetup.Get("flowSetup.useFlowResetSample", "", 4);
                FlowResetSample = (int)iqSetup.Get("flowSetup.flowResetSample", "", 7);
                UseReverseFlow = 0 != (byte)iqSetup.Get("flowSetup.useReverseFlow", "", 4);
                UseVelocityFilter = 0 != (byte)iqSetup.Get("flowSetup.useVelocityFilter", "", 4);
                ShowFlowResetSample = true;
            }

            // Below 2205, UseIceDetection stays false.
            if (uFirmwareVersion >= 2205)
            {
                UseIceDetection = 0 != (byte)iqSetup.Get("flowSetup.useIceDetection", "", 4);
            }
            if (uFirmwareVersion >= 2224)
            {
                var threshold = iqSetup.Get("flowSetup.pcCorrelationFilter", "", 4);
                // Only the low byte is kept, so the threshold ranges from 0 to 255.
                CorrelationFilterThreshold = (byte)threshold;
                UseSmartPulse = 0 != (byte)iqSetup.Get("flowSetup.useSmartPulse", "", 4);
            }
            else
            {
                // Older firmware has no such fields. The fixed values match the PropertyBag
                // fallbacks, so both ways of building the object agree.
                CorrelationFilterThreshold = 40;
                UseSmartPulse = true;
            }

        }

        /// <summary>
        /// Writes every property whatever the firmware, so a saved bag can hold fields the device
        /// never had.
        /// </summary>
        public PropertyBag Serialize()
        {
            PropertyBag serializationInfo = new PropertyBag();
            serializationInfo.AddValue("MeanVelocityEquationType", MeanVelocityEquationType);
            serializationInfo.AddValue("MeanVelocityEquationOffset", MeanVelocityEquationOffset);
            serializationInfo.AddValue("MeanVelocityEquationCoefficient", MeanVelocityEquationCoefficient);
            serializationInfo.AddValue("MeanVelocityEquationStageCoefficient", MeanVelocityEquationStageCoefficient);
            serializationInfo.AddValue("IndexVelocityType", IndexVelocityType);
            serializationInfo.AddValue("FlowInitializeVolume", FlowInitializeVolume);
            serializationInfo.AddValue("InitialVolumeValue", InitialVolumeValue);
            serializationInfo.AddValue("UseFlowThreshold", UseFlowThreshold);
            serializationInfo.AddValue("FlowThreshold", FlowThreshold);
            serializationInfo.AddValue("UseVelocityThreshold", UseVelocityThreshold);
            serializationInfo.AddValue("VelocityThreshold", VelocityThreshold);
            serializationInfo.AddValue("UseStageThreshold", UseStageThreshold);
            serializationInfo.AddValue("StageThreshold", StageThreshold);
            serializationInfo.AddValue("UseReverseFlow", UseReverseFlow);
            serializationInfo.AddValue("UseVelocityFilter", UseVelocityFilter);
            serializationInfo.AddValue("UseFlowResetSample", UseFlowResetSample);
            serializationInfo.AddValue("FlowResetSample", FlowResetSample);
            serializationInfo.AddValue("ShowFlowResetSample", ShowFlowResetSample);
            serializationInfo.AddValue("UseIceDetection", UseIceDetection);
            serializationInfo.AddValue("CorrelationFilterThreshold", CorrelationFilterThreshold);
            serializationInfo.AddValue("UseSmartPulse", UseSmartPulse);
            return serializationInfo;
        }

        /// <summary>
        /// Mirrors the reading constructor's firmware gates. Fields outside the device's range are
        /// not written, so the structure keeps its previous contents for them.
        /// </summary>
        public void SaveToStructure(Components3.PeldetroFixedValue iqSetup, ushort uFirmwareVersion)
        {
            iqSetup.Set("flowSetup.equationType", "", (int)MeanVelocityEquationType);
            iqSetup.Set("flowSetup.velocityOffset", BaseUnits.Velocity.IqUnitName, MeanVelocityEquationOffset);
            iqSetup.Set("flowSetup.velocityCoeff", "", MeanVelocityEquationCoefficient);
            iqSetup.Set("flowSetup.stageCoeff", "1/m", MeanVelocityEquationStageCoefficient);
            iqSetup.Set("flowSetup.velocityType", "", (int)IndexVelocityType);
            iqSetup.Set("flowSetup.initializeVolume", "", (int)FlowInitializeVolume);
            iqSetup.Set("flowSetup.initialVolumeValue", BaseUnits.Volume.IqUnitName, InitialVolumeValue);
            // Booleans are written as 1 or 0 bytes, the form the reading constructor treats as
            // nonzero for true.
            iqSetup.Set("flowSetup.useFlowThreshold", "", (byte)(UseFlowThreshold ? 1 : 0));
            iqSetup.Set("flowSetup.flowThreshold", BaseUnits.Flow.IqUnitName, FlowThreshold);
            iqSetup.Set("flowSetup.useVelocityThreshold", "", (byte)(UseVelocityThreshold ? 1 : 0));
            iqSetup.Set("flowSetup.velocityThreshold", BaseUnits.Velocity.IqUnitName, VelocityThreshold);
            // The 79–192 range writes reverse flow and velocity filter into spare1 slots 0 and 1,
            // matching where the constructor reads them.
            if (uFirmwareVersion >= 79 && uFirmwareVersion < 193)
            {
                iqSetup.Set("flowSetup.useStageThreshold", "", (byte)(UseStageThreshold ? 1 : 0));
                iqSetup.Set("flowSetup.stageThreshold", BaseUnits.Length.IqUnitName, StageThreshold);
                iqSetup.Set("flowSetup.spare1[0]", "", (byte)(UseReverseFlow ? 1 : 0));
                iqSetup.Set("flowSetup.spare1[1]", "", (byte)(UseVelocityFilter ? 1 : 0));
            }
            if (uFirmwareVersion >= 193)
            {
                iqSetup.Set("flowSetup.useStageThreshold", "", (byte)(UseStageThreshold ? 1 : 0));
                iqSetup.Set("flowSetup.stageThreshold", BaseUnits.Length.IqUnitName, StageThreshold);
                iqSetup.Set("flowSetup.useFlowResetSample", "", (byte)(UseFlowResetSample ? 1 : 0));
                iqSetup.Set("flowSetup.flowResetSample", "", FlowResetSample);
                iqSetup.Set("flowSetup.useReverseFlow", "", (byte)(UseReverseFlow ? 1 : 0));
                iqSetup.Set("flowSetup.useVelocityFilter", "", (byte)(UseVelocityFilter ? 1 : 0));
            }

            if (uFirmwareVersion >= 2205)
            {
                iqSetup.Set("flowSetup.useIceDetection", "", (byte)(UseIceDetection ? 1 : 0));
            }
            // Unlike the read path, firmware below 2224 gets no write here; the fixed 40 and true
            // are not sent.
            if (uFirmwareVersion >= 2224)
            {
                // In an unchecked context the byte cast drops high bits: 300 becomes 300 − 256 =
                // 44.
                var threshold = (byte)CorrelationFilterThreshold;
                iqSetup.Set("flowSetup.pcCorrelationFilter", "", threshold);
                iqSetup.Set("flowSetup.useSmartPulse", "", (byte)(UseSmartPulse ? 1 : 0));
            }

        }
    }
}
