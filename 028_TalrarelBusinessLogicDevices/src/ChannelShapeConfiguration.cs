/*
 * Describes a channel's cross-section, the instrument's position and its cell settings, and moves
 * this data between a PropertyBag for saving and a device setup structure that one constructor
 * reads and SaveToStructure writes. On the device side, lengths pass through
 * DeviceConfiguration.InvalidMetersToNaN when read and NaNToInvalidMeters when written, so NaN in
 * memory pairs with the device's invalid-meters value. The firmware version passed in decides
 * whether orientation (from 130) and the cell and velocity settings (from 201) are read or
 * written. Below those versions, fixed values are used that match the PropertyBag fallbacks.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using Components3;
using Talrarel.Framework.Units;
using Talrarel.Globals.Localization;
using Talrarel.Globals.Persistence;
using Talrarel.Globals.Structures;

namespace Talrarel.BusinessLogic.Devices
{
    public class ChannelShapeConfiguration : IPropertyBagSerializable
    {
        public ChannelType ChannelType { get; set; }
        public SurveyOrigin SurveyOrigin { get; set; }
        public PositionYzz2 ChannelInstrumentPosition { get; set; }
        /// <summary>
        /// Each point has Y, Z and Z2; the device constructor fills Z2 only for IrregularPipe and
        /// sets it to 0 for other types.
        /// </summary>
        public PositionYzz2[] ChannelCustomShape { get; set; }
        public double ChannelTopWidth { get; set; }
        public double ChannelBottomWidth { get; set; }
        public double ChannelDepth { get; set; }
        public double ChannelPipeDiameter { get; set; }
        public double ChannelPipeWidth { get; set; }
        public double ChannelPipeHeight { get; set; }
        /// <summary>
        /// Kept in order; SaveToStructure writes at most the first 8 to the device.
        /// </summary>
        public AreaEquation[] AreaEquations { get; set; }
        public IqOrientation IqOrientation { get; set; }
        public int NumberOfCells { get; set; }
        public double BlankingDistance { get; set; }
        public double CellSize { get; set; }
        public int NumberOfCellsSkew { get; set; }
        public double BlankingDistanceSkew { get; set; }
        public double CellSizeSkew { get; set; }
        /// <summary>
        /// The device structure does not carry this value; the device constructor sets it to 5, and
        /// only the PropertyBag stores other values.
        /// </summary>
        public double MaxRange { get; set; }
        /// <summary>
        /// Stored under the key "UseSmartPulse" in the PropertyBag and read from
        /// flowSetup.useSmartPulse on the device, not under its own name.
        /// </summary>
        public IqVelocityCells IqVelocityCells { get; set; }

        /// <summary>
        /// Keys from ChannelType to AreaEquations are read without a fallback. The fields from
        /// IqOrientation onward pass fallbacks (UpLooking, 1 cell, 0.04 for distances and sizes,
        /// SmartPulse, range 5), the same values the device constructor uses below firmware 201.
        /// </summary>
        public ChannelShapeConfiguration(PropertyBag serializationInfo)
        {
            ChannelType = serializationInfo.GetEnum<ChannelType>("ChannelType");
            SurveyOrigin = serializationInfo.GetEnum<SurveyOrigin>("SurveyOrigin");
            ChannelInstrumentPosition = serializationInfo.GetPositionYzz2("ChannelInstrumentPosition");
            ChannelCustomShape = serializationInfo.GetPositionYzz2List("ChannelCustomShape").ToArray();
            ChannelTopWidth = serializationInfo.GetDouble("ChannelTopWidth");
            ChannelBottomWidth = serializationInfo.GetDouble("ChannelBottomWidth");
            ChannelDepth = serializationInfo.GetDouble("ChannelDepth");
            ChannelPipeDiameter = serializationInfo.GetDouble("ChannelPipeDiameter");
            ChannelPipeWidth = serializationInfo.GetDouble("ChannelPipeWidth");
            ChannelPipeHeight = serializationInfo.GetDouble("ChannelPipeHeight");
            // Each nested bag becomes one AreaEquation, in stored order.
            AreaEquations = serializationInfo.GetPropertyBagList("AreaEquations").Select(pb => new AreaEquation(pb)).ToArray();
            IqOrientation = serializationInfo.GetEnum<IqOrientation>("IqOrientation", Talrarel.BusinessLogic.Devices.IqOrientation.UpLooking);
            NumberOfCells = serializationInfo.GetInt32("NumberOfCells", 1);
            BlankingDistance = serializationInfo.GetDouble("BlankingDistance", 0.04);
            CellSize = serializationInfo.GetDouble("CellSize", 0.04);
            NumberOfCellsSkew = serializationInfo.GetInt32("NumberOfCellsSkew", 1);
            BlankingDistanceSkew = serializationInfo.GetDouble("BlankingDistanceSkew", 0.04);
            CellSizeSkew = serializationInfo.GetDouble("CellSizeSkew", 0.04);
            // The key name differs from the property name and must match the one Serialize writes.
            IqVelocityCells = serializationInfo.GetEnum<IqVelocityCells>("UseSmartPulse", Talrarel.BusinessLogic.Devices.IqVelocityCells.SmartPulse);
            MaxRange = serializationInfo.GetDouble("MaxRange", 5);
        }

        /// <summary>
        /// Builds the configuration from the device setup structure. firmwareVersion decides which
        /// optional groups are read and which are set to fixed values.
        /// </summary>
        public ChannelShapeConfiguration(PeldetroFixedValue iqSetup, UInt16 firmwareVersion)
        {
            // Enum values come through an int cast with no range check, so any integer the device
            // holds becomes an enum value, whether listed or not.
            ChannelType = (ChannelType)(int)iqSetup.Get("flowSetup.channelType", "", (byte)7);
            SurveyOrigin = (SurveyOrigin)(int)iqSetup.Get("flowSetup.surveyOrigin", "", (byte)7);
            ChannelInstrumentPosition = new PositionYzz2(
                DeviceConfiguration.InvalidMetersToNaN((double)iqSetup.Get("flowSetup.instrument_Y", BaseUnits.Length.IqUnitName, (byte)12)),
                DeviceConfiguration.InvalidMetersToNaN((double)iqSetup.Get("flowSetup.instrument_Z", BaseUnits.Length.IqUnitName, (byte)12)));
            // Reads only as many points as the smaller of the device's stored count and the limit
            // for this channel type: the pipe limit for IrregularPipe, the general limit
            // otherwise. A stored count of zero or less gives an empty shape.
            int surveyPointCount = Math.Min(ChannelType == ChannelType.IrregularPipe ? DeviceConfiguration.MaxNumberOfIrregularPipePoints : DeviceConfiguration.MaxNumberOfIrregularPoints, (int)iqSetup.Get("flowSetup.surveyPointCount", "", (byte)7));
            var customChannelShape = new List<PositionYzz2>();
            for (int i = 0; i < surveyPointCount; i++)
            {
                // For IrregularPipe, Z2 of point i is read from channel_Z at index i + 100; e.g.
                // point 3 uses channel_Z[103]. Other types get Z2 = 0. This matches the slot
                // layout SaveToStructure writes.
                customChannelShape.Add(new PositionYzz2(
                    DeviceConfiguration.InvalidMetersToNaN((double)iqSetup.Get("flowSetup.channel_Y[" + i.ToString(CultureInfo.InvariantCulture) + "]", BaseUnits.Length.IqUnitName, (byte)12)),
                    DeviceConfiguration.InvalidMetersToNaN((double)iqSetup.Get("flowSetup.channel_Z[" + i.ToString(CultureInfo.InvariantCulture) + "]", BaseUnits.Length.IqUnitName, (byte)12)),
                    ChannelType != ChannelType.IrregularPipe ? 0 : DeviceConfiguration.InvalidMetersToNaN((double)iqSetup.Get("flowSetup.channel_Z[" + (i + 100).ToString(CultureInfo.InvariantCulture) + "]", BaseUnits.Length.IqUnitName, (byte)12))));
            }
            ChannelCustomShape = customChannelShape.ToArray();
            ChannelTopWidth = DeviceConfiguration.InvalidMetersToNaN((double)iqSetup.Get("flowSetup.topWidth", BaseUnits.Length.IqUnitName, (byte)12));
            ChannelBottomWidth = DeviceConfiguration.InvalidMetersToNaN((double)iqSetup.Get("flowSetup.bottomWidth", BaseUnits.Length.IqUnitName, (byte)12));
            ChannelDepth = DeviceConfiguration.InvalidMetersToNaN((double)iqSetup.Get("flowSetup.channelDepth", BaseUnits.Length.IqUnitName, (byte)12));
            ChannelPipeDiameter = DeviceConfiguration.InvalidMetersToNaN((double)iqSetup.Get("flowSetup.pipeDiameter", BaseUnits.Length.IqUnitName, (byte)12));
            ChannelPipeWidth = DeviceConfiguration.InvalidMetersToNaN((double)iqSetup.Get("flowSetup.pipeWidth", BaseUnits.Length.IqUnitName, (byte)12));
            ChannelPipeHeight = DeviceConfiguration.InvalidMetersToNaN((double)iqSetup.Get("flowSetup.pipeHeight", BaseUnits.Length.IqUnitName, (byte)12));
            var areaEquations = new List<AreaEquation>();
            // Reads equation slots in order, up to DeviceConfiguration.MaxNumberOfAreaEquations.
            for (int i = 0; i < DeviceConfiguration.MaxNumberOfAreaEquations; i++)
            {
                int equationType = (int)iqSetup.Get("flowSetup.areaEquation.equationType[" + i.ToString(CultureInfo.InvariantCulture) + "]", "", (byte)7);
                double minStage = (double)iqSetup.Get("flowSetup.areaEquation.minStage[" + i.ToString(CultureInfo.InvariantCulture) + "]", BaseUnits.Length.IqUnitName, (byte)12);
                double maxStage = (double)iqSetup.Get("flowSetup.areaEquation.maxStage[" + i.ToString(CultureInfo.InvariantCulture) + "]", BaseUnits.Length.IqUnitName, (byte)12);
                double constantA = (double)iqSetup.Get("flowSetup.areaEquation.constantA[" + i.ToString(CultureInfo.InvariantCulture) + "]", "", (byte)12);
                double constantB = (double)iqSetup.Get("flowSetup.areaEquation.constantB[" + i.ToString(CultureInfo.InvariantCulture) + "]", "", (byte)12);
                double constantC = (double)iqSetup.Get("flowSetup.areaEquation.constantC[" + i.ToString(CultureInfo.InvariantCulture) + "]", "", (byte)12);
                // Because && binds tighter than ||, the loop stops at the first slot whose type is
                // neither 0 nor 1, whose min and max stage are both 0, or whose three constants
                // are all 0. Filled slots after such a slot are not read. SaveToStructure writes
                // zero stages into unused slots, which ends the list here.
                if (equationType != 0 && equationType != 1 || (minStage == 0 && maxStage == 0) || (constantA == 0 && constantB == 0 && constantC == 0))
                {
                    break;
                }
                areaEquations.Add(new AreaEquation((AreaEquationType)equationType, minStage, maxStage, constantA, constantB, constantC));
            }
            AreaEquations = areaEquations.ToArray();
            // Below firmware 130 the orientation is not read and is set to UpLooking.
            if (firmwareVersion >= 130)
                IqOrientation = (IqOrientation)(int)iqSetup.Get("flowSetup.iqOrientation", "", (byte)7);
            else
                IqOrientation = IqOrientation.UpLooking;

            // MaxRange is never read from the device; it always starts at 5 here.
            MaxRange = 5;
            // From firmware 201 the cell counts, blanking distances, cell sizes and velocity-cell
            // mode are read from the device. Below 201 they get the same values the PropertyBag
            // constructor uses as fallbacks.
            if (firmwareVersion >= 201)
            {
                NumberOfCells = (int)iqSetup.Get("advancedSetup.cellCount", "", (byte)7);
                BlankingDistance = DeviceConfiguration.InvalidMetersToNaN((double)iqSetup.Get("advancedSetup.blankingDistance", BaseUnits.Length.IqUnitName, (byte)12));
                CellSize = DeviceConfiguration.InvalidMetersToNaN((double)iqSetup.Get("advancedSetup.cellSize", BaseUnits.Length.IqUnitName, (byte)12));
                NumberOfCellsSkew = (int)iqSetup.Get("advancedSetup.cellCountSkew", "", (byte)7);
                BlankingDistanceSkew = DeviceConfiguration.InvalidMetersToNaN((double)iqSetup.Get("advancedSetup.blankingDistanceSkew", BaseUnits.Length.IqUnitName, (byte)12));
                CellSizeSkew = DeviceConfiguration.InvalidMetersToNaN((double)iqSetup.Get("advancedSetup.cellSizeSkew", BaseUnits.Length.IqUnitName, (byte)12));
                IqVelocityCells = (IqVelocityCells)(int)iqSetup.Get("flowSetup.useSmartPulse", "", (byte)7);
            }
            else
            {
                NumberOfCells = 1;
                BlankingDistance = 0.04;
                CellSize = 0.04;
                NumberOfCellsSkew = 1;
                BlankingDistanceSkew = 0.04;
                CellSizeSkew = 0.04;
                IqVelocityCells = Talrarel.BusinessLogic.Devices.IqVelocityCells.SmartPulse;
            }
        }

        /// <summary>
        /// Writes every property under the key the PropertyBag constructor reads, including
        /// MaxRange, which the device structure does not carry.
        /// </summary>
        public PropertyBag Serialize()
        {
            var serializationInfo = new PropertyBag();
            serializationInfo.AddValue("ChannelType", ChannelType);
            serializationInfo.AddValue("SurveyOrigin", SurveyOrigin);
            serializationInfo.AddValue("ChannelInstrumentPosition", ChannelInstrumentPosition);
            serializationInfo.AddValue("ChannelCustomShape", ChannelCustomShape);
            serializationInfo.AddValue("ChannelTopWidth", ChannelTopWidth);
            serializationInfo.AddValue("ChannelBottomWidth", ChannelBottomWidth);
            serializationInfo.AddValue("ChannelDepth", ChannelDepth);
            serializationInfo.AddValue("ChannelPipeDiameter", ChannelPipeDiameter);
            serializationInfo.AddValue("ChannelPipeWidth", ChannelPipeWidth);
            serializationInfo.AddValue("ChannelPipeHeight", ChannelPipeHeight);
            // Each equation becomes a nested bag, kept in array order so that loading rebuilds the
            // same list.
            serializationInfo.AddValue("AreaEquations", AreaEquations.Select(ae => ae.Serialize()).ToList());
            serializationInfo.AddValue("IqOrientation", IqOrientation);
            serializationInfo.AddValue("NumberOfCells", NumberOfCells);
            serializationInfo.AddValue("BlankingDistance", BlankingDistance);
            serializationInfo.AddValue("CellSize", CellSize);
            serializationInfo.AddValue("NumberOfCellsSkew", NumberOfCellsSkew);
            serializationInfo.AddValue("BlankingDistanceSkew", BlankingDistanceSkew);
            serializationInfo.AddValue("CellSizeSkew", CellSizeSkew);
            serializationInfo.AddValue("UseSmartPulse", IqVelocityCells);
            serializationInfo.AddValue("MaxRange", MaxRange);
            return serializationInfo;
        }

        /// <summary>
        /// Reverse of the device constructor. Lengths go through NaNToInvalidMeters, the shape and
        /// equation tables are written in full with unused slots filled, and the advanced fields
        /// are written only from firmware 201.
        /// </summary>
        public void SaveToStructure(PeldetroFixedValue iqSetup, ushort firmwareVersion)
        {
            iqSetup.Set("flowSetup.channelType", "", (int)ChannelType);
            iqSetup.Set("flowSetup.surveyOrigin", "", (int)SurveyOrigin);
            iqSetup.Set("flowSetup.instrument_Y", BaseUnits.Length.IqUnitName, DeviceConfiguration.NaNToInvalidMeters(ChannelInstrumentPosition.Y));
            iqSetup.Set("flowSetup.instrument_Z", BaseUnits.Length.IqUnitName, DeviceConfiguration.NaNToInvalidMeters(ChannelInstrumentPosition.Z));
            // These limits are checked after channel type, survey origin and instrument position
            // have already been set. On an IOException those four fields are changed while the
            // rest of the structure keeps its previous values.
            if (ChannelCustomShape.Length > DeviceConfiguration.MaxNumberOfIrregularPoints)
                throw new IOException(Lang.Exceptions_IrregularPoints);
            // Irregular pipes must also stay within their own separate point limit, on top of the
            // general one.
            if (ChannelType == ChannelType.IrregularPipe && ChannelCustomShape.Length > DeviceConfiguration.MaxNumberOfIrregularPipePoints)
                throw new IOException(Lang.Exceptions_IrregularPipePoints);
            iqSetup.Set("flowSetup.surveyPointCount", "", ChannelCustomShape.Length);
            // All 200 slots are written, so points left over from an earlier, longer shape do not
            // survive.
            const int irregularCount = 200;
            const int pipeOffset = 100;
            for (int i = 0; i < irregularCount; i++)
            {
                // Slots 0 to Length-1 take Y and Z. Slots 100 to 100+Length-1, when not already
                // taken by this branch, take Y and Z2 of the same points. All other slots get the
                // invalid marker. E.g. 5 points fill slots 0–4 and 100–104. The pipe slots are
                // written for every channel type, but the device constructor reads them back only
                // for IrregularPipe.
                if (i < ChannelCustomShape.Length)
                {
                    iqSetup.Set("flowSetup.channel_Y[" + i.ToString(CultureInfo.InvariantCulture) + "]", BaseUnits.Length.IqUnitName, DeviceConfiguration.NaNToInvalidMeters(ChannelCustomShape[i].Y));
                    iqSetup.Set("flowSetup.channel_Z[" + i.ToString(CultureInfo.InvariantCulture) + "]", BaseUnits.Length.IqUnitName, DeviceConfiguration.NaNToInvalidMeters(ChannelCustomShape[i].Z));
                }
                else if (i >= pipeOffset && i < pipeOffset + ChannelCustomShape.Length)
                {
                    iqSetup.Set("flowSetup.channel_Y[" + i.ToString(CultureInfo.InvariantCulture) + "]", BaseUnits.Length.IqUnitName, DeviceConfiguration.NaNToInvalidMeters(ChannelCustomShape[i - pipeOffset].Y));
                    iqSetup.Set("flowSetup.channel_Z[" + i.ToString(CultureInfo.InvariantCulture) + "]", BaseUnits.Length.IqUnitName, DeviceConfiguration.NaNToInvalidMeters(ChannelCustomShape[i - pipeOffset].Z2));
                }
                else
                {
                    iqSetup.Set("flowSetup.channel_Y[" + i.ToString(CultureInfo.InvariantCulture) + "]", BaseUnits.Length.IqUnitName, DeviceConfiguration.InvalidValueMetersOnSubmit);
                    iqSetup.Set("flowSetup.channel_Z[" + i.ToString(CultureInfo.InvariantCulture) + "]", BaseUnits.Length.IqUnitName, DeviceConfiguration.InvalidValueMetersOnSubmit);
                }
            }
            iqSetup.Set("flowSetup.topWidth", BaseUnits.Length.IqUnitName, DeviceConfiguration.NaNToInvalidMeters(ChannelTopWidth));
            iqSetup.Set("flowSetup.bottomWidth", BaseUnits.Length.IqUnitName, DeviceConfiguration.NaNToInvalidMeters(ChannelBottomWidth));
            iqSetup.Set("flowSetup.channelDepth", BaseUnits.Length.IqUnitName, DeviceConfiguration.NaNToInvalidMeters(ChannelDepth));
            iqSetup.Set("flowSetup.pipeDiameter", BaseUnits.Length.IqUnitName, DeviceConfiguration.NaNToInvalidMeters(ChannelPipeDiameter));
            iqSetup.Set("flowSetup.pipeWidth", BaseUnits.Length.IqUnitName, DeviceConfiguration.NaNToInvalidMeters(ChannelPipeWidth));
            iqSetup.Set("flowSetup.pipeHeight", BaseUnits.Length.IqUnitName, DeviceConfiguration.NaNToInvalidMeters(ChannelPipeHeight));
            // Exactly 8 equation slots are written, so equations past the eighth are dropped.
            // Slots after the last equation get the undefined type and zero stages and constants,
            // which the device constructor treats as the end of the list.
            const int equations = 8;
            for (int i = 0; i < equations; i++)
            {
                if (i < AreaEquations.Length)
                {
                    AreaEquation areaEquation = AreaEquations[i];
                    iqSetup.Set("flowSetup.areaEquation.equationType[" + i.ToString(CultureInfo.InvariantCulture) + "]", "", (int)areaEquation.EquationType);
                    // Stages and constants are written as they are, without NaNToInvalidMeters,
                    // mirroring the reading side, which also skips InvalidMetersToNaN for them.
                    iqSetup.Set("flowSetup.areaEquation.minStage[" + i.ToString(CultureInfo.InvariantCulture) + "]", BaseUnits.Length.IqUnitName, areaEquation.MinStage);
                    iqSetup.Set("flowSetup.areaEquation.maxStage[" + i.ToString(CultureInfo.InvariantCulture) + "]", BaseUnits.Length.IqUnitName, areaEquation.MaxStage);
                    iqSetup.Set("flowSetup.areaEquation.constantA[" + i.ToString(CultureInfo.InvariantCulture) + "]", "", areaEquation.ConstantA);
                    iqSetup.Set("flowSetup.areaEquation.constantB[" + i.ToString(CultureInfo.InvariantCulture) + "]", "", areaEquation.ConstantB);
                    iqSetup.Set("flowSetup.areaEquation.constantC[" + i.ToString(CultureInfo.InvariantCulture) + "]", "", areaEquation.ConstantC);
                }
                else
                {
                    iqSetup.Set("flowSetup.areaEquation.equationType[" + i.ToString(CultureInfo.InvariantCulture) + "]", "", DeviceConfiguration.UndefinedAreaEquationType);
                    iqSetup.Set("flowSetup.areaEquation.minStage[" + i.ToString(CultureInfo.InvariantCulture) + "]", BaseUnits.Length.IqUnitName, 0);
                    iqSetup.Set("flowSetup.areaEquation.maxStage[" + i.ToString(CultureInfo.InvariantCulture) + "]", BaseUnits.Length.IqUnitName, 0);
                    iqSetup.Set("flowSetup.areaEquation.constantA[" + i.ToString(CultureInfo.InvariantCulture) + "]", "", 0);
                    iqSetup.Set("flowSetup.areaEquation.constantB[" + i.ToString(CultureInfo.InvariantCulture) + "]", "", 0);
                    iqSetup.Set("flowSetup.areaEquation.constantC[" + i.ToString(CultureInfo.InvariantCulture) + "]", "", 0);
                }
            }
            // Orientation is written for every firmware version, although the device constructor
            // reads it only from firmware 130.
            iqSetup.Set("flowSetup.iqOrientation", "", (int)IqOrientation);

            // Below firmware 201 the advanced cell and velocity fields in the structure are left
            // as they were.
            if (firmwareVersion >= 201)
            {
                iqSetup.Set("advancedSetup.cellCount", "", NumberOfCells);
                iqSetup.Set("advancedSetup.blankingDistance", BaseUnits.Length.IqUnitName, DeviceConfiguration.NaNToInvalidMeters(BlankingDistance));
                iqSetup.Set("advancedSetup.cellSize", BaseUnits.Length.IqUnitName, DeviceConfiguration.NaNToInvalidMeters(CellSize));
                iqSetup.Set("advancedSetup.cellCountSkew", "", NumberOfCellsSkew);
                iqSetup.Set("advancedSetup.blankingDistanceSkew", BaseUnits.Length.IqUnitName, DeviceConfiguration.NaNToInvalidMeters(BlankingDistanceSkew));
                iqSetup.Set("advancedSetup.cellSizeSkew", BaseUnits.Length.IqUnitName, DeviceConfiguration.NaNToInvalidMeters(CellSizeSkew));
                iqSetup.Set("flowSetup.useSmartPulse", "", (int)IqVelocityCells);
            }
        }
    }
}
