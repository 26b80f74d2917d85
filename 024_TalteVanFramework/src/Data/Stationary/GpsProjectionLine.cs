/*
 * An immutable line given by a start and an end latitude/longitude, where NaN marks the line as
 * undefined. It serializes to a property bag under four keys. The property-bag constructor passes
 * the same four values through the main constructor, so the all-or-nothing NaN rule also applies
 * to loaded data. The static Blank instance holds NaN in every coordinate.
 */
namespace TalteVan.Framework.Data.Stationary
{
    #region    Using Directives

    using Globals.Persistence;
    using Globals.Tools;
    using Tools.SerializationAttributes;

    #endregion

    [Immutable]
    public class GpsProjectionLine : IPropertyBagSerializable
    {
        #region    Fields and Properties

        public double StartLatitude { get; }

        public double StartLongitude { get; }

        public double EndLatitude { get; }

        public double EndLongitude { get; }

        /// <summary>
        /// The value is computed from the four coordinates instead of being stored, which is why it
        /// is excluded from persistence. It is true when any coordinate is NaN.
        /// </summary>
        [PropertyBagSerialization(PropertyPersistence.NotPersisted)]
        public bool IsUndefined
        {
            get
            {
                bool isUndefined = double.IsNaN(StartLatitude) ||
                                   double.IsNaN(StartLongitude) ||
                                   double.IsNaN(EndLatitude) ||
                                   double.IsNaN(EndLongitude);
                return isUndefined;
            }
        }

        #endregion

        #region    Constructors

        public GpsProjectionLine(double startLatitude, double startLongitude, double endLatitude, double endLongitude)
        {
            StartLatitude = startLatitude;
            StartLongitude = startLongitude;
            EndLatitude = endLatitude;
            EndLongitude = endLongitude;

            // Normalizes a partly defined line. If even one coordinate is NaN, all four are set to
            // NaN, so (10, 20, NaN, 30) is stored as four NaNs and a half-defined line is never
            // kept.
            if (IsUndefined)
            {
                StartLatitude = double.NaN;
                StartLongitude = double.NaN;
                EndLatitude = double.NaN;
                EndLongitude = double.NaN;
            }
        }

        #endregion


        #region    Public Methods

        #region    IPropertyBagSerializable

        public PropertyBag Serialize()
        {
            var propertyBag = new PropertyBag();
            propertyBag.SetDouble("StartLatitude", StartLatitude);
            propertyBag.SetDouble("StartLongitude", StartLongitude);
            propertyBag.SetDouble("EndLatitude", EndLatitude);
            propertyBag.SetDouble("EndLongitude", EndLongitude);

            return propertyBag;
        }

        #endregion

        #endregion

        #region    Deserialization

        /// <summary>
        /// Reads the four keys that Serialize writes and routes them through the main constructor,
        /// so loaded values get the same NaN normalization.
        /// </summary>
        public GpsProjectionLine(PropertyBag propertyBag)
            : this(
                propertyBag.GetDouble("StartLatitude"), propertyBag.GetDouble("StartLongitude"),
                propertyBag.GetDouble("EndLatitude"), propertyBag.GetDouble("EndLongitude"))
        {
        }


        public static GpsProjectionLine Deserialize(PropertyBag propertyBag)
        {
            return new GpsProjectionLine(propertyBag);
        }

        #endregion

        #region    Static Blank

        /// <summary>
        /// A shared instance with every coordinate NaN, so IsUndefined is true for it.
        /// </summary>
        public static GpsProjectionLine Blank = new GpsProjectionLine(double.NaN, double.NaN, double.NaN, double.NaN);

        #endregion
    }
}
