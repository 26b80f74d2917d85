namespace Talrarel.Ctd
{
    public static class UiUtilities
    {
        /// <summary>Set once the user has confirmed closing the main window.</summary>
        public static bool IsMainFormClosedByTheUser { get; set; }

        /// <summary>
        /// Ribbon drop-down labels take two lines, the second beside the drop-down arrow: the last
        /// space of the label becomes a line break.
        /// </summary>
        public static string RibbonDropDownLabelAdjuster(string label)
        {
            int index = label.LastIndexOf(' ');
            return index < 0 ? label : label.Substring(0, index) + "\n" + label.Substring(index + 1);
        }
    }
}
