// Stand-in for PDFsharp's XPS support (PdfSharp.Xps.XpsModel.XpsDocument): an XPS package opened
// from a stream, giving the fixed pages its converter draws.
using System;
using System.Collections.Generic;
using System.IO;
using System.IO.Packaging;
using System.Linq;
using System.Xml.Linq;

namespace PdfSharp.Xps.XpsModel
{
    public sealed class XpsDocument : IDisposable
    {
        private readonly Package _package;

        private XpsDocument(Package package)
        {
            _package = package;
        }

        public static XpsDocument Open(Stream stream)
        {
            stream.Position = 0;
            return new XpsDocument(Package.Open(stream, FileMode.Open, FileAccess.Read));
        }

        /// <summary>The fixed pages of each fixed document, in order.</summary>
        internal IList<IList<FixedPagePart>> GetDocuments()
        {
            var startRelationship = _package.GetRelationshipsByType("http://schemas.microsoft.com/xps/2005/06/fixedrepresentation").First();
            var sequenceUri = PackUriHelper.ResolvePartUri(new Uri("/", UriKind.Relative), startRelationship.TargetUri);
            var documents = new List<IList<FixedPagePart>>();
            foreach (var documentUri in References(sequenceUri, "DocumentReference"))
                documents.Add(References(documentUri, "PageContent").Select(pageUri => new FixedPagePart(this, pageUri)).ToList());
            return documents;
        }

        private IEnumerable<Uri> References(Uri partUri, string elementName)
        {
            var root = Load(partUri).Root;
            foreach (var reference in root.Elements().Where(e => e.Name.LocalName == elementName))
                yield return PackUriHelper.ResolvePartUri(partUri, new Uri((string)reference.Attribute("Source"), UriKind.RelativeOrAbsolute));
        }

        internal XDocument Load(Uri partUri)
        {
            using (var stream = _package.GetPart(partUri).GetStream(FileMode.Open, FileAccess.Read))
                return XDocument.Load(stream);
        }

        internal byte[] ReadPart(Uri partUri)
        {
            using (var stream = _package.GetPart(partUri).GetStream(FileMode.Open, FileAccess.Read))
            using (var memory = new MemoryStream())
            {
                stream.CopyTo(memory);
                return memory.ToArray();
            }
        }

        public void Close() => _package.Close();

        public void Dispose() => Close();
    }

    internal sealed class FixedPagePart
    {
        public FixedPagePart(XpsDocument document, Uri uri)
        {
            Document = document;
            Uri = uri;
        }

        public XpsDocument Document { get; }
        public Uri Uri { get; }
    }
}
