// Part of the stand-in for PDFsharp's XPS-to-PDF converter: draws one XPS fixed page on a PDF page
// through PdfSharpCore.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Text.RegularExpressions;
using System.Xml.Linq;
using PdfSharpCore.Drawing;
using PdfSharpCore.Pdf;
using PdfSharp.Xps.XpsModel;

namespace PdfSharp.Xps
{
    internal sealed class FixedPageRenderer
    {
        // XPS units are 1/96 inch, PDF points 1/72 inch.
        private const double PointsPerUnit = 72.0 / 96.0;
        /// <summary>
        /// Every text run is drawn in this one family, at the run's FontRenderingEmSize and with
        /// only bold and italic taken from StyleSimulations; the run's FontUri and Indices are
        /// never read. PDFsharp's converter instead draws text with the fonts embedded in the XPS
        /// package.
        /// </summary>
        private const string FontFamily = "Arial";

        private readonly FixedPagePart _page;
        private XGraphics _graphics;

        public FixedPageRenderer(FixedPagePart page)
        {
            _page = page;
        }

        public void Render(PdfPage pdfPage)
        {
            var root = _page.Document.Load(_page.Uri).Root;
            pdfPage.Width = XUnit.FromPoint(Number(root, "Width") * PointsPerUnit);
            pdfPage.Height = XUnit.FromPoint(Number(root, "Height") * PointsPerUnit);
            using (_graphics = XGraphics.FromPdfPage(pdfPage))
            {
                _graphics.ScaleTransform(PointsPerUnit);
                DrawChildren(root);
            }
        }

        private void DrawChildren(XElement element)
        {
            foreach (var child in element.Elements())
            {
                switch (child.Name.LocalName)
                {
                    case "Canvas":
                        WithTransformAndClip(child, () => DrawChildren(child));
                        break;
                    case "Path":
                        WithTransformAndClip(child, () => DrawPath(child));
                        break;
                    case "Glyphs":
                        WithTransformAndClip(child, () => DrawGlyphs(child));
                        break;
                }
            }
        }

        private void WithTransformAndClip(XElement element, Action draw)
        {
            var state = _graphics.Save();
            var transform = Property(element, "RenderTransform", "MatrixTransform", "Matrix");
            if (transform != null)
                _graphics.MultiplyTransform(ParseMatrix(transform));
            var clip = Property(element, "Clip", "PathGeometry", "Figures");
            if (clip != null)
                _graphics.IntersectClip(ParseGeometry(clip));
            draw();
            _graphics.Restore(state);
        }

        private void DrawPath(XElement path)
        {
            var data = Property(path, "Data", "PathGeometry", "Figures");
            if (data == null)
                return;
            var geometry = ParseGeometry(data);

            // Only a SolidColorBrush fill, an ImageBrush fill and a SolidColorBrush stroke are
            // drawn here, so a path filled or stroked with a gradient brush draws nothing for that
            // brush. PDFsharp's converter renders gradient brushes.
            var fill = Property(path, "Fill", "SolidColorBrush", "Color");
            if (fill != null)
                _graphics.DrawPath(new XSolidBrush(ParseColor(fill)), geometry);

            var imageBrush = path.Elements().Where(e => e.Name.LocalName == "Path.Fill").Elements()
                .FirstOrDefault(e => e.Name.LocalName == "ImageBrush");
            if (imageBrush != null)
                DrawImage(imageBrush, geometry);

            var stroke = Property(path, "Stroke", "SolidColorBrush", "Color");
            if (stroke != null)
            {
                var thickness = (string)path.Attribute("StrokeThickness");
                var width = thickness == null ? 1 : double.Parse(thickness, CultureInfo.InvariantCulture);
                _graphics.DrawPath(new XPen(ParseColor(stroke), width), geometry);
            }
        }

        private void DrawImage(XElement imageBrush, XGraphicsPath area)
        {
            var source = (string)imageBrush.Attribute("ImageSource");
            var viewport = ((string)imageBrush.Attribute("Viewport")).Split(',').Select(v => double.Parse(v, CultureInfo.InvariantCulture)).ToArray();
            var bytes = _page.Document.ReadPart(System.IO.Packaging.PackUriHelper.ResolvePartUri(_page.Uri, new Uri(source, UriKind.RelativeOrAbsolute)));
            var state = _graphics.Save();
            _graphics.IntersectClip(area);
            using (var image = XImage.FromStream(() => new MemoryStream(bytes)))
                _graphics.DrawImage(image, viewport[0], viewport[1], viewport[2], viewport[3]);
            _graphics.Restore(state);
        }

        private void DrawGlyphs(XElement glyphs)
        {
            var text = (string)glyphs.Attribute("UnicodeString");
            if (string.IsNullOrEmpty(text))
                return;
            // "{" starts an escape that puts a literal "{" first.
            if (text.StartsWith("{}"))
                text = text.Substring(2);
            var fill = Property(glyphs, "Fill", "SolidColorBrush", "Color") ?? "#FF000000";
            var simulations = (string)glyphs.Attribute("StyleSimulations") ?? "";
            var style = simulations.Contains("Bold") ? XFontStyle.Bold : XFontStyle.Regular;
            if (simulations.Contains("Italic"))
                style |= XFontStyle.Italic;
            var font = new XFont(FontFamily, Number(glyphs, "FontRenderingEmSize"), style);
            _graphics.DrawString(text, font, new XSolidBrush(ParseColor(fill)),
                Number(glyphs, "OriginX"), Number(glyphs, "OriginY"), XStringFormats.BaseLineLeft);
        }

        /// <summary>
        /// A property given as an attribute, or as a child element holding one object (for example
        /// Path.Fill holding a SolidColorBrush) whose named attribute gives the value.
        /// </summary>
        private static string Property(XElement element, string name, string objectName, string objectAttribute)
        {
            var attribute = (string)element.Attribute(name);
            if (attribute != null)
                return attribute;
            return element.Elements().Where(e => e.Name.LocalName == element.Name.LocalName + "." + name).Elements()
                .Where(e => e.Name.LocalName == objectName).Select(e => (string)e.Attribute(objectAttribute)).FirstOrDefault();
        }

        private static double Number(XElement element, string name) =>
            double.Parse((string)element.Attribute(name), CultureInfo.InvariantCulture);

        private static XMatrix ParseMatrix(string value)
        {
            var m = value.Split(',').Select(v => double.Parse(v, CultureInfo.InvariantCulture)).ToArray();
            return new XMatrix(m[0], m[1], m[2], m[3], m[4], m[5]);
        }

        /// <summary>"#AARRGGBB" or "#RRGGBB"; an XPS colour with a colour profile keeps its sRGB fallback.</summary>
        private static XColor ParseColor(string value)
        {
            var hex = value.Trim().TrimStart('#');
            var argb = uint.Parse(hex, NumberStyles.HexNumber);
            if (hex.Length == 6)
                argb |= 0xFF000000;
            return XColor.FromArgb((int)(argb >> 24), (int)((argb >> 16) & 0xFF), (int)((argb >> 8) & 0xFF), (int)(argb & 0xFF));
        }

        /// <summary>The abbreviated geometry syntax: F, M, L, H, V, C, Q, Z (upper case absolute, lower case relative).</summary>
        private static XGraphicsPath ParseGeometry(string data)
        {
            var path = new XGraphicsPath();
            var tokens = Regex.Matches(data, @"[A-Za-z]|[-+]?(\d+\.?\d*|\.\d+)([eE][-+]?\d+)?").Cast<Match>().Select(m => m.Value).ToList();
            int index = 0;
            char command = 'M';
            XPoint current = new XPoint(), start = new XPoint();
            double Next() => double.Parse(tokens[index++], CultureInfo.InvariantCulture);
            XPoint NextPoint(bool relative) { var x = Next(); var y = Next(); return relative ? new XPoint(current.X + x, current.Y + y) : new XPoint(x, y); }

            while (index < tokens.Count)
            {
                if (char.IsLetter(tokens[index][0]))
                    command = tokens[index++][0];
                bool relative = char.IsLower(command);
                switch (char.ToUpperInvariant(command))
                {
                    case 'F':
                        path.FillMode = Next() == 1 ? XFillMode.Winding : XFillMode.Alternate;
                        break;
                    case 'M':
                        current = start = NextPoint(relative);
                        path.StartFigure();
                        // Further pairs after a move are lines.
                        command = relative ? 'l' : 'L';
                        break;
                    case 'L':
                    {
                        var to = NextPoint(relative);
                        path.AddLine(current, to);
                        current = to;
                        break;
                    }
                    case 'H':
                    {
                        var x = Next();
                        var to = new XPoint(relative ? current.X + x : x, current.Y);
                        path.AddLine(current, to);
                        current = to;
                        break;
                    }
                    case 'V':
                    {
                        var y = Next();
                        var to = new XPoint(current.X, relative ? current.Y + y : y);
                        path.AddLine(current, to);
                        current = to;
                        break;
                    }
                    case 'C':
                    {
                        var c1 = NextPoint(relative);
                        var c2 = NextPoint(relative);
                        var to = NextPoint(relative);
                        path.AddBezier(current, c1, c2, to);
                        current = to;
                        break;
                    }
                    case 'Q':
                    {
                        var c = NextPoint(relative);
                        var to = NextPoint(relative);
                        // A quadratic curve as the cubic with the same shape.
                        path.AddBezier(current, current + (c - current) * (2.0 / 3), to + (c - to) * (2.0 / 3), to);
                        current = to;
                        break;
                    }
                    case 'Z':
                        path.CloseFigure();
                        current = start;
                        break;
                    default:
                        // Arcs and smooth curves are not written for the program's reports: skip the command.
                        while (index < tokens.Count && !char.IsLetter(tokens[index][0]))
                            index++;
                        break;
                }
            }
            return path;
        }
    }
}
