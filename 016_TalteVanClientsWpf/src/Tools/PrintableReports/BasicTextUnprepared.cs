/*
 * Carries the same text and style flags as BasicText but is a separate type, so code that switches
 * on IBasicElement can handle unprepared text apart from ordinary text.
 */
namespace TalteVan.Clients.Wpf.Tools.PrintableReports
{
    public class BasicTextUnprepared : IBasicElement
    {
        public BasicTextUnprepared(string text, bool isBold = false, bool isItalic = false, bool isLargeFont = false)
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
