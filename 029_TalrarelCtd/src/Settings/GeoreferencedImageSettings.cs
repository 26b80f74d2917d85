/*
 * Reads and writes the map's georeferenced image list as numbered registry values: a Count, and
 * for each index n a Path, Projection, IsVisible and Transparency value under the prefix
 * Map\Images\In_. Both methods use AppSettings' raw registry helpers directly, so loading and
 * saving raise no SettingsUpdated. The order of the saved list is the order it is read back in.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using Talrarel.Ctd.GeoreferencedImages;
using Talrarel.Ctd.SharedModels.GeoreferencedImages;

namespace Talrarel.Ctd.Settings
{
    /// <summary>The georeferenced images shown on the map, kept in the settings in drawing order.</summary>
    public static class GeoreferencedImageSettings
    {
        public static List<GeoreferencedImageModel> GetAllImages()
        {
            var images = new List<GeoreferencedImageModel>();
            int count;
            // A missing count reads as "0", and unparsable text also gives an empty list.
            if (!int.TryParse(AppSettings.GetRegistrySetting("Map\\Images\\Count", "0"), NumberStyles.Integer, CultureInfo.InvariantCulture, out count))
                count = 0;
            for (int n = 0; n < count; n++)
            {
                string baseKey = "Map\\Images\\I" + n.ToString(CultureInfo.InvariantCulture) + "_";
                string path = AppSettings.GetRegistrySetting(baseKey + "Path", "");
                GeoreferencedImageProjection projection;
                int transparency;
                // An entry with no path, a projection text that Enum.TryParse rejects, or a
                // non-integer transparency is skipped without shifting the others. The returned
                // list can therefore be shorter than Count.
                if (string.IsNullOrEmpty(path)
                    || !Enum.TryParse(AppSettings.GetRegistrySetting(baseKey + "Projection", ""), out projection)
                    || !int.TryParse(AppSettings.GetRegistrySetting(baseKey + "Transparency", "0"), NumberStyles.Integer, CultureInfo.InvariantCulture, out transparency))
                    continue;
                // Compared exactly with "True", which is what SaveAllImages writes. A missing
                // value counts as visible, and any other text counts as hidden.
                images.Add(new GeoreferencedImageModel(path, projection, AppSettings.GetRegistrySetting(baseKey + "IsVisible", "True") == "True", transparency));
            }
            return images;
        }

        public static void SaveAllImages(IList<GeoreferencedImageModel> images)
        {
            // Entries above the new Count stay in the registry, but GetAllImages never reads them
            // because it stops at Count.
            AppSettings.SetRegistrySetting("Map\\Images\\Count", images.Count.ToString(CultureInfo.InvariantCulture));
            for (int n = 0; n < images.Count; n++)
            {
                string baseKey = "Map\\Images\\I" + n.ToString(CultureInfo.InvariantCulture) + "_";
                AppSettings.SetRegistrySetting(baseKey + "Path", images[n].FilePath);
                // Stored as the member name, which Enum.TryParse reads back in GetAllImages.
                AppSettings.SetRegistrySetting(baseKey + "Projection", images[n].Projection.ToString());
                AppSettings.SetRegistrySetting(baseKey + "IsVisible", images[n].IsVisible.ToString(CultureInfo.InvariantCulture));
                AppSettings.SetRegistrySetting(baseKey + "Transparency", images[n].Transparency.ToString(CultureInfo.InvariantCulture));
            }
        }
    }
}
