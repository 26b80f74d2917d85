namespace TalteVan.UI.Tools
{
    /// <summary>
    /// First row and row spacing of each kind of container; scroll box rows are relative to the
    /// scroll box, the others to the screen.
    /// </summary>
    public static class ControlPositionIncrementerTypeExtensions
    {
        public static int GetFirstControlY(this ControlPositionIncrementerType type)
        {
            switch (type)
            {
                case ControlPositionIncrementerType.ScrollBox:
                    return 25;
                case ControlPositionIncrementerType.Menu:
                    return UIConstants.DefaultScrollArea.Top + 22;
                default:
                    return UIConstants.DefaultScrollArea.Top + 25;
            }
        }

        public static int GetSpacing(this ControlPositionIncrementerType type)
        {
            return type == ControlPositionIncrementerType.Menu ? 34 : 40;
        }
    }
}
