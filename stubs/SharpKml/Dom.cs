// Stand-in for the SharpKml library (SharpKml.Dom): the KML elements the RSQ program's KML export
// builds. Each element writes itself as KML 2.2 XML.
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Xml.Linq;
using SharpKml.Base;

namespace SharpKml.Dom
{
    public abstract class Element
    {
        internal static readonly XNamespace KmlNamespace = "http://www.opengis.net/kml/2.2";

        public string Id { get; set; }

        internal abstract XElement ToXml();

        internal XElement NewXml(string name, params object[] content)
        {
            var element = new XElement(KmlNamespace + name);
            if (Id != null)
                element.SetAttributeValue("id", Id);
            element.Add(content.Where(c => c != null).ToArray());
            return element;
        }

        internal static XElement Value(string name, object value) =>
            value == null ? null : new XElement(KmlNamespace + name, value.ToString());

        internal IEnumerable<Element> Self()
        {
            yield return this;
            foreach (var child in Children().Where(c => c != null))
                foreach (var e in child.Self())
                    yield return e;
        }

        internal virtual IEnumerable<Element> Children() => Enumerable.Empty<Element>();
    }

    public sealed class Kml : Element
    {
        public Feature Feature { get; set; }

        internal override XElement ToXml() => NewXml("kml", Feature?.ToXml());

        internal override IEnumerable<Element> Children() => new[] { Feature };
    }

    public sealed class Description
    {
        public string Text { get; set; }
    }

    public abstract class Feature : Element
    {
        public string Name { get; set; }
        public Description Description { get; set; }
        public Uri StyleUrl { get; set; }

        internal object[] FeatureXml() => new object[]
        {
            Value("name", Name),
            Description?.Text == null ? null : new XElement(KmlNamespace + "description", new XCData(Description.Text)),
            Value("styleUrl", StyleUrl?.OriginalString)
        };
    }

    public abstract class Container : Feature
    {
        private readonly List<Feature> _features = new List<Feature>();

        public IEnumerable<Feature> Features => new ReadOnlyCollection<Feature>(_features);

        /// <summary>
        /// Accepts a feature that already belongs to another container, which SharpKml rejects
        /// because each element has a single parent.
        /// </summary>
        public void AddFeature(Feature feature)
        {
            if (feature == null)
                throw new ArgumentNullException(nameof(feature));
            _features.Add(feature);
        }

        internal override IEnumerable<Element> Children() => _features;
    }

    public sealed class Document : Container
    {
        private readonly List<StyleSelector> _styles = new List<StyleSelector>();

        public void AddStyle(StyleSelector style)
        {
            if (style == null)
                throw new ArgumentNullException(nameof(style));
            _styles.Add(style);
        }

        internal override XElement ToXml() =>
            NewXml("Document", FeatureXml(), _styles.Select(s => s.ToXml()), Features.Select(f => f.ToXml()));

        internal override IEnumerable<Element> Children() => _styles.Cast<Element>().Concat(base.Children());
    }

    public sealed class Folder : Container
    {
        internal override XElement ToXml() => NewXml("Folder", FeatureXml(), Features.Select(f => f.ToXml()));
    }

    public sealed class Placemark : Feature
    {
        public Geometry Geometry { get; set; }

        internal override XElement ToXml() => NewXml("Placemark", FeatureXml(), Geometry?.ToXml());

        internal override IEnumerable<Element> Children() => new Element[] { Geometry };
    }

    public abstract class Geometry : Element
    {
    }

    public sealed class CoordinateCollection : Collection<Vector>
    {
    }

    public sealed class LineString : Geometry
    {
        public CoordinateCollection Coordinates { get; set; }

        internal override XElement ToXml() =>
            NewXml("LineString", Coordinates == null ? null : Value("coordinates", string.Join(" ", Coordinates)));
    }

    public abstract class StyleSelector : Element
    {
    }

    public sealed class Style : StyleSelector
    {
        /// <summary>
        /// Only the line style is held; SharpKml's Style also carries icon, label, polygon, balloon
        /// and list styles.
        /// </summary>
        public LineStyle Line { get; set; }

        internal override XElement ToXml() => NewXml("Style", Line?.ToXml());

        internal override IEnumerable<Element> Children() => new Element[] { Line };
    }

    public sealed class LineStyle : Element
    {
        /// <summary>
        /// Only the colour is held; SharpKml's LineStyle also has a width, which this stub never
        /// writes.
        /// </summary>
        public Color32? Color { get; set; }

        internal override XElement ToXml() => NewXml("LineStyle", Value("color", Color));
    }
}
