/*
 * Holds one stage-area equation: its type, the stage range it covers and three constants, and
 * round-trips them through a PropertyBag. The setters are private, so an instance is fixed once
 * either constructor has built it. AreaEquationExtensions evaluates and compares these objects.
 */
using Talrarel.Framework.Units;
using Talrarel.Globals.Persistence;

namespace Talrarel.BusinessLogic.Devices
{
    public class AreaEquation : IPropertyBagSerializable
    {
        public AreaEquationType EquationType { get; private set; }
        public double MinStage { get; private set; }
        public double MaxStage { get; private set; }
        public double ConstantA { get; private set; }
        public double ConstantB { get; private set; }
        public double ConstantC { get; private set; }

        /// <summary>
        /// The key strings read here must stay identical to those Serialize writes, or a saved
        /// equation will not load back into the same fields.
        /// </summary>
        public AreaEquation(PropertyBag serializationInfo)
        {
            EquationType = serializationInfo.GetEnum<AreaEquationType>("EquationType");
            MinStage = serializationInfo.GetDouble("MinStage");
            MaxStage = serializationInfo.GetDouble("MaxStage");
            ConstantA = serializationInfo.GetDouble("ConstantA");
            ConstantB = serializationInfo.GetDouble("ConstantB");
            ConstantC = serializationInfo.GetDouble("ConstantC");
        }

        /// <summary>
        /// No check is made here that minStage is below maxStage or that the constants are usable;
        /// values are stored as given.
        /// </summary>
        public AreaEquation(AreaEquationType equationType, double minStage, double maxStage, double constantA, double constantB, double constantC)
        {
            EquationType = equationType;
            MinStage = minStage;
            MaxStage = maxStage;
            ConstantA = constantA;
            ConstantB = constantB;
            ConstantC = constantC;
        }

        public PropertyBag Serialize()
        {
            var serializationInfo = new PropertyBag();
            serializationInfo.AddValue("EquationType", EquationType);
            serializationInfo.AddValue("MinStage", MinStage);
            serializationInfo.AddValue("MaxStage", MaxStage);
            serializationInfo.AddValue("ConstantA", ConstantA);
            serializationInfo.AddValue("ConstantB", ConstantB);
            serializationInfo.AddValue("ConstantC", ConstantC);
            return serializationInfo;
        }
    }
}
