// Stand-in for the SharpKml library (SharpKml.Engine): a KML file around a root element, saved as
// KML 2.2 XML.
using System;
using System.IO;
using System.Linq;
using System.Xml;
using System.Xml.Linq;
using SharpKml.Dom;

namespace SharpKml.Engine
{
    public sealed class KmlFile
    {
        private readonly Element _root;

        private KmlFile(Element root)
        {
            _root = root;
        }

        /// <summary>
        /// Wraps the root element. Unless duplicates are allowed, two objects with the same id fail.
        /// </summary>
        public static KmlFile Create(Element root, bool duplicates)
        {
            if (root == null)
                throw new ArgumentNullException(nameof(root));
            if (!duplicates)
            {
                var duplicate = root.Self().Where(e => e.Id != null).GroupBy(e => e.Id).FirstOrDefault(g => g.Count() > 1);
                if (duplicate != null)
                    throw new InvalidOperationException("Duplicate Id found: " + duplicate.Key);
            }
            return new KmlFile(root);
        }

        public void Save(Stream stream)
        {
            var root = _root as Kml != null ? _root.ToXml() : new XElement(Element.KmlNamespace + "kml", _root.ToXml());
            using (var writer = XmlWriter.Create(stream, new XmlWriterSettings { Indent = true, CloseOutput = false }))
                new XDocument(new XDeclaration("1.0", "utf-8", null), root).Save(writer);
        }
    }
}
