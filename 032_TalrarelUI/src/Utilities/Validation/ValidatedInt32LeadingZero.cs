using System.Globalization;

namespace Talrarel.UI.Utilities.Validation
{
	/// <summary>
	/// An integer shown with at least two digits, as clock fields are (e.g. "05").
	/// </summary>
	public class ValidatedInt32LeadingZero : ValidatedInt32
	{
		public ValidatedInt32LeadingZero(int? minValue, int? maxValue)
			: base(minValue, maxValue)
		{
		}

		protected override string FormatValue(int value)
		{
			return value.ToString("00", NumberFormatInfo.CurrentInfo);
		}
	}
}
