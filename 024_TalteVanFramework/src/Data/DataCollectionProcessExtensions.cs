/*
 * Extension methods for DataCollectionProcess that give a localized name and the file extensions
 * used for packed files and site templates. Only MovingBoat and Stationary have extensions.
 */
using TalteVan.Globals;
using TalteVan.Localization;

namespace TalteVan.Framework.Data
{
	public static class DataCollectionProcessExtensions
    {
		public static string Translate(this DataCollectionProcess enumValue)
        {
            switch (enumValue)
            {
                case DataCollectionProcess.MovingBoat:
                    return Lang.Enum_DataCollectionProcess_MovingBoat;

                case DataCollectionProcess.Stationary:
                    return Lang.Enum_DataCollectionProcess_Stationary;

                default:
                    return ((System.Enum)enumValue).DefaultTranslate();
            }
        }

		/// <summary>
		/// Other values throw NotImplementedException, and the message names the value.
		/// </summary>
		public static string GetPackedFileExtension(this DataCollectionProcess enumValue)
        {
            switch (enumValue)
            {
                case DataCollectionProcess.MovingBoat:
                    return ".rsqmb";

                case DataCollectionProcess.Stationary:
                    return ".rsqst";

                default:
                    throw new System.NotImplementedException("GetPackedFileExtension not implemented for " + enumValue.ToString());
            }
	    }

		/// <summary>
		/// Appends "_template" to the packed extension, for example MovingBoat gives
		/// ".rsqmb_template". Values without a packed extension throw from that call.
		/// </summary>
		public static string GetSiteTemplateFileExtension(this DataCollectionProcess enumValue)
		{
			return enumValue.GetPackedFileExtension() + "_template";
		}
    }
}
