/*
 * Holds an immutable choice of which part of a profile to use: a ProfilePartType (whole profile, a
 * fraction, or a number of cells) together with a fraction and a cell count. Instances are never
 * changed, so CloneWithChanges builds any modified copy. Serialize and the PropertyBag constructor
 * exchange the three values under keys taken from the property names. The extension class turns
 * the type into display text, maps it to and from the calculation enums ProfileRangeType and
 * DiscardCellType, and decodes the byte codes that FromDisFile, FromRivFile and FromStaFile
 * accept.
 */
using System;
using static TalteVan.Framework.Calculations.ProfileExtrapolation;
using TalteVan.Framework.Tools.SerializationAttributes;
using TalteVan.Globals;
using TalteVan.Globals.Persistence;
using TalteVan.Globals.Tools;
using TalteVan.Localization;

namespace TalteVan.Framework.Data
{
    [Immutable]
    public class ProfilePart : IPropertyBagSerializable
    {
        /// <summary>
        /// Stores the three values as given and does no range checking, so the fraction and cell
        /// count are kept even when the type makes one of them irrelevant.
        /// </summary>
        public ProfilePart(ProfilePartType profilePartType, double profileFraction, int numberOfCells)
        {
            ProfilePartType = profilePartType;
            ProfileFraction = profileFraction;
            NumberOfCells = numberOfCells;
        }

        public ProfilePartType ProfilePartType { get; }
        public double ProfileFraction { get; }
        public int NumberOfCells { get; }

        /// <summary>
        /// Whole-profile part with a NaN fraction and one cell. Because NaN never compares equal to
        /// anything, code that checks this fraction must use double.IsNaN rather than ==.
        /// </summary>
        public static ProfilePart Blank = new ProfilePart(ProfilePartType.Full, double.NaN, 1);

        #region Serialization

        /// <summary>
        /// Keys come from nameof, so renaming a property changes its key and bags written before
        /// the rename no longer match it.
        /// </summary>
        public PropertyBag Serialize()
        {
            PropertyBag propertyBag = new PropertyBag();
            propertyBag.SetEnum(nameof(ProfilePartType), ProfilePartType);
            propertyBag.SetDouble(nameof(ProfileFraction), ProfileFraction);
            propertyBag.SetInt(nameof(NumberOfCells), NumberOfCells);
            return propertyBag;
        }

        /// <summary>
        /// Reads the same three keys that Serialize writes and passes them through the main
        /// constructor.
        /// </summary>
        public ProfilePart(PropertyBag propertyBag)
            : this(propertyBag.GetEnum<ProfilePartType>(nameof(ProfilePartType)),
                propertyBag.GetDouble(nameof(ProfileFraction)),
                propertyBag.GetInt(nameof(NumberOfCells)))
        {
        }

        public static ProfilePart Deserialize(PropertyBag propertyBag)
        {
            return new ProfilePart(propertyBag);
        }

        #endregion

        #region Change Handling

        /// <summary>
        /// A null argument keeps the current value. For example, (Fraction, 0.1,
        /// 5).CloneWithChanges(numberOfCells: 3) gives (Fraction, 0.1, 3).
        /// </summary>
        public ProfilePart CloneWithChanges(
            ProfilePartType? profilePartType = null,
            double? profileFraction = null,
            int? numberOfCells = null
        )
        {
            return new ProfilePart(
                profilePartType ?? ProfilePartType,
                profileFraction ?? ProfileFraction,
                numberOfCells ?? NumberOfCells
            );
        }

        #endregion
    }

    public static class ProfilePartTypeExtensions
    {
        /// <summary>
        /// Types without a case of their own fall back to DefaultTranslate rather than throwing.
        /// </summary>
        public static string Translate(this ProfilePartType enumValue)
        {
            switch (enumValue)
            {
                case ProfilePartType.Full:
                    return Lang.Enum_ProfilePartType_EntireProfile;
                case ProfilePartType.Fraction:
                    return Lang.Enum_ProfilePartType_Fraction;
                case ProfilePartType.NumberOfCells:
                    return Lang.Enum_ProfilePartType_NumberOfCells;
                default:
                    return enumValue.DefaultTranslate();
            }
        }

        /// <summary>
        /// Maps one to one onto the ProfileRangeType member of the same name, and throws
        /// NotImplementedException for any other value.
        /// </summary>
        public static ProfileRangeType ToProfileRangeType(this ProfilePartType enumValue)
        {
            switch (enumValue)
            {
                case ProfilePartType.Full:
                    return ProfileRangeType.Full;
                case ProfilePartType.Fraction:
                    return ProfileRangeType.Fraction;
                case ProfilePartType.NumberOfCells:
                    return ProfileRangeType.NumberOfCells;
                default:
                    throw new NotImplementedException();
            }
        }

        /// <summary>
        /// Only Fraction and NumberOfCells have a discard counterpart. Full, like any other value,
        /// throws NotImplementedException, so callers must handle the whole-profile case before
        /// calling this.
        /// </summary>
        public static DiscardCellType ToDiscardCellType(this ProfilePartType enumValue)
        {
            switch (enumValue)
            {
                case ProfilePartType.Fraction:
                    return DiscardCellType.DiscardPercent;
                case ProfilePartType.NumberOfCells:
                    return DiscardCellType.DiscardCells;
                default:
                    throw new NotImplementedException();
            }
        }

        /// <summary>
        /// Inverse of ToDiscardCellType: it can never yield Full, and unknown discard types throw.
        /// </summary>
        public static ProfilePartType FromDiscardCellType(DiscardCellType enumValue)
        {
            switch (enumValue)
            {
                case DiscardCellType.DiscardCells:
                    return ProfilePartType.NumberOfCells;
                case DiscardCellType.DiscardPercent:
                    return ProfilePartType.Fraction;
                default:
                    throw new NotImplementedException();
            }
        }

        /// <summary>
        /// Byte codes 0, 1 and 2 decode to Full, NumberOfCells and Fraction. Note that 1 means
        /// cells and 2 means fraction, which is not the order of the switch cases above. Any other
        /// byte throws.
        /// </summary>
        public static ProfilePartType FromDisFile(byte value)
        {
            switch (value)
            {
                case 0:
                    return ProfilePartType.Full;
                case 1:
                    return ProfilePartType.NumberOfCells;
                case 2:
                    return ProfilePartType.Fraction;
                default:
                    throw new NotImplementedException();
            }
        }

        /// <summary>
        /// Uses the same code table as FromDisFile: 0 is Full, 1 is NumberOfCells, 2 is Fraction,
        /// and other bytes throw.
        /// </summary>
        public static ProfilePartType FromRivFile(byte value)
        {
            switch (value)
            {
                case 0:
                    return ProfilePartType.Full;
                case 1:
                    return ProfilePartType.NumberOfCells;
                case 2:
                    return ProfilePartType.Fraction;
                default:
                    throw new NotImplementedException();
            }
        }

        /// <summary>
        /// Matches the other decoders for codes 0 to 2 and also accepts code 20, which is stored as
        /// Full, so that distinction is lost after decoding.
        /// </summary>
        public static ProfilePartType FromStaFile(byte value)
        {
            switch (value)
            {
                case 0:
                    return ProfilePartType.Full;
                case 1:
                    return ProfilePartType.NumberOfCells;
                case 2:
                    return ProfilePartType.Fraction;
                case 20: //Thalweg
                    return ProfilePartType.Full;
                default:
                    throw new NotImplementedException();
            }
        }
    }
}
