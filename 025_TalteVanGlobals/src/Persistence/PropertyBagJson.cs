using Newtonsoft.Json.Linq;

namespace TalteVan.Globals.Persistence
{
	public partial class PropertyBag
	{
		/// <summary>
		/// True when nothing has been stored in the bag.
		/// </summary>
		public bool IsEmpty
		{
			get { return !_json.HasValues; }
		}

		/// <summary>
		/// The bag as JSON on one line, without indentation.
		/// </summary>
		public string ToCompactString()
		{
			return _json.ToString(Newtonsoft.Json.Formatting.None);
		}

		/// <summary>
		/// JSON has no NaN or infinity, so both are stored as null, which reads back as NaN.
		/// </summary>
		private static JToken DoubleWithNaNOrInfinityToJTokenWithNull(double value)
		{
			if (double.IsNaN(value) || double.IsInfinity(value)) return JValue.CreateNull();
			return new JValue(value);
		}
	}
}
