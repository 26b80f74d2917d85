using System.Drawing;

namespace TalteVan.UI.Tools
{
    /// <summary>
    /// Shared fonts and strings of the chart controls.
    /// </summary>
    public static class UIResources
    {
        public static class Fonts
        {
            public static readonly Font TinyArial = new Font("Arial", 7, FontStyle.Regular);
        }

        public static class Strings
        {
            public static readonly string Empty = "";
        }
    }
}
