namespace Talrarel.BusinessLogic.Devices
{
    using Talrarel.Framework.Units;
    using System.Collections.ObjectModel;
    using System.Collections.Generic;
    using System.Linq;


    /// <summary>
    /// Encapsulates knowledge about the set of fields available for a velocity profile.
    /// </summary>
    public static class ProfileFields
    {
        /// <summary>
        /// Returns an array of booleans to be used in LoadVelocityProfilesFromFile that results in only the specified field being loaded.
        /// </summary>
        /// <param name="profileField">The profile field to load.</param>
        /// <returns>An array of booleans, indicating only the specified field to load.</returns>
        public static bool[] GetSingleFieldToLoad(ProfileField profileField)
        {
            // Fields are matched by reference, not by value, which works because new instances
            // can't be created outside this assembly. An argument that is not one of the shared
            // instances gives an all-false array.
            return AllProfileFields.Select(f => ReferenceEquals(f, profileField)).ToArray();
        }

        /// <summary>
        /// Velocity component. Specifically, this is the "across beam" component, 
        /// meaning radial to the center of the orthogonal beam array. This is a 
        /// signed field indicating velocity towards/away from the 
        /// center/boresight of the beam array.
        /// </summary>
        public static readonly ProfileField VelocityBeam = new ProfileField(0, "Vel", VelocityMeasurementType.Instance.BaseUnit.IqUnitName);

        /// <summary>
        /// Velocity standard deviation. Specifically, this is the "across beam" component of the standard deviation field.
        /// </summary>
        public static readonly ProfileField VelocityStandardDeviation = new ProfileField(1, "VelStd", VelocityMeasurementType.Instance.BaseUnit.IqUnitName);

        /// <summary>
        /// Correlation score.
        /// </summary>
        public static readonly ProfileField Correlation = new ProfileField(2, "CorScore", "");

        /// <summary>
        /// Signal strength/amplitude.
        /// </summary>
        public static readonly ProfileField SignalStrength = new ProfileField(3, "Amp", "");

        /// <summary>
        /// Collection of all ProfileFields.
        /// <para>This should always match the order of FieldIndex.</para>
        /// </summary>
        public static readonly ReadOnlyCollection<ProfileField> AllProfileFields = new ReadOnlyCollection<ProfileField>(
            new List<ProfileField>
            {
                VelocityBeam,
                VelocityStandardDeviation,
                Correlation,
                SignalStrength
            });
    }

    /// <summary>
    /// Encapsulates a single profile field.
    /// </summary>
    public class ProfileField
    {		
		 /// <summary>
        /// Constructor
        /// </summary>
        /// <remarks>
        /// This object needs to be public so WPF (data trigger, etc) can use it for a Converter ParameterBinding.
        /// However its constructor is internal to prevent anyone from creating new instances..
        /// </remarks>
        internal ProfileField(int fieldIndex, string nativeName, string unitsNativeName)
        {
            // Instances are shared singletons from ProfileFields, and their properties can't be
            // changed from outside the class.
            FieldIndex = fieldIndex;
            NativeName = nativeName;
            UnitsNativeName = unitsNativeName;
        }

        /// <summary>
        /// The field index within the YDF.
        /// </summary>
        public int FieldIndex { get; private set; }

        /// <summary>
        /// The native YDF field name.
        /// </summary>
        public string NativeName { get; private set; }

        /// <summary>
        /// Gets the units code for the YDF fields.
        /// </summary>
        public string UnitsNativeName { get; private set; }
    }
}
