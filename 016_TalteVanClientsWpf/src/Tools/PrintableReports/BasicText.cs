/*
 * An immutable paragraph of report text with bold, italic and large-font flags, which the XAML
 * generator maps to a TextBlock's weight, style and size.
 */
namespace TalteVan.Clients.Wpf.Tools.PrintableReports
{
    public class BasicText : IBasicElement
    {
        public BasicText(string text, bool isBold = false, bool isItalic = false, bool isLargeFont = false)
        {
            Text = text;
            IsBold = isBold;
            IsItalic = isItalic;
            IsLargeFont = isLargeFont;
        }

        public string Text { get; }
        public bool IsBold { get; }
        public bool IsItalic { get; }
        public bool IsLargeFont { get; }
    }
}
